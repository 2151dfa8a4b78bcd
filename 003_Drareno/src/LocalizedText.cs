/*
 * Picks the string for the current UI culture from a set of per-language strings, such as a font's
 * family names. An exact language match wins. Otherwise each entry is scored by MatchLanguage, and
 * the first entry with the highest score is returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

internal static class LocalizedText
{
    #region FindBestLanguageMatch

    public static String SelectLocalizedString(LanguageSpecificStringDictionary dict)
    {
        // try with current UI Language
        XmlLanguage language = XmlLanguage.GetLanguage(CultureInfo.CurrentUICulture.IetfLanguageTag);
        String match;
        if (dict.TryGetValue(language, out match))
        {
            return match;
        }
        // try closest match
        int foundMatchScore = -1;
        // The score starts at -1, so even a score of 0 beats it and a non-empty dictionary always
        // yields an entry; an empty one yields String.Empty.
        String foundMatchText = String.Empty;
        foreach (KeyValuePair<XmlLanguage, String> pair in dict)
        {
            int matchScore = MatchLanguage(pair.Key, language);
            if (matchScore > foundMatchScore)
            {
                foundMatchScore = matchScore;
                foundMatchText = pair.Value;
            }
        }
        return foundMatchText;
    }

    public static String SelectByCulture(IDictionary<CultureInfo, String> Names)
    {
        // first try exact match
        string name;
        if (Names.TryGetValue(CultureInfo.CurrentUICulture, out name))
        {
            return name;
        }
        // try closest match
        int foundMatchScore = -1;
        String foundMatchText = String.Empty;
        XmlLanguage language = XmlLanguage.GetLanguage(CultureInfo.CurrentUICulture.IetfLanguageTag);
        foreach (KeyValuePair<CultureInfo, String> pair in Names)
        {
            int matchScore = MatchLanguage(XmlLanguage.GetLanguage(pair.Key.IetfLanguageTag), language);
            if (matchScore > foundMatchScore)
            {
                foundMatchScore = matchScore;
                foundMatchText = pair.Value;
            }
        }
        return foundMatchText;
    }
    /// <summary>
    /// Returns 2 when check is a whole-subtag prefix of language or equals its neutral culture
    /// (check "zh" for language "zh-CN"). Returns 1 when check shares language's parent (check
    /// "zh-TW" for "zh-CN"). Returns 0 otherwise, or when a tag has no known culture.
    /// </summary>
    private static int MatchLanguage(XmlLanguage check, XmlLanguage language)
    {
        try
        {
            CultureInfo checkInfo = CultureInfo.GetCultureInfoByIetfLanguageTag(check.IetfLanguageTag);
            CultureInfo languageInfo = CultureInfo.GetCultureInfoByIetfLanguageTag(language.IetfLanguageTag);
            if (!languageInfo.IsNeutralCulture) languageInfo = languageInfo.Parent;
            if (IsBetterMatch(check.IetfLanguageTag, language.IetfLanguageTag) || languageInfo.Equals(checkInfo)) return 2;
            if (IsBetterMatch(Truncate(language.IetfLanguageTag), check.IetfLanguageTag) || languageInfo.Equals(checkInfo.Parent)) return 1;
        }
        catch (ArgumentException) { }
        return 0;
    }
    /// <summary>
    /// Cuts off the last subtag: "zh-Hans-CN" becomes "zh-Hans", while "en" has no hyphen and comes
    /// back unchanged.
    /// </summary>
    private static String Truncate(String language)
    {
        int lastHyphen = language.LastIndexOf('-');
        if (lastHyphen > 0) return language.Substring(0, lastHyphen);
        return language;
    }
    /// <summary>
    /// True when first is a whole-subtag prefix of second: "en" against "en-US" is true, but
    /// against "eng" it is false because the next character is not a hyphen.
    /// </summary>
    private static Boolean IsBetterMatch(String first, String second)
    {
        return first.Length < second.Length
            && second[first.Length] == '-'
            && String.CompareOrdinal(first, 0, second, 0, first.Length) == 0;
    }

    #endregion
}
