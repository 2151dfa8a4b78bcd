/*
 * Reads note styles from an XML file and turns each node's attributes into a NoteProfile, either
 * for every node a query selects or for the first node matched by a query built around a given
 * name. Both methods load the whole file on every call and parse the attributes the same way.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Windows.Media;

public sealed class NoteProfileLoader
{
    /// <summary>
    /// 读取全部便签样式
    /// </summary>
    public static List<NoteProfile> LoadAllProfiles()
    {
        XmlDocument document = new XmlDocument();
        // Setting XmlResolver to null stops the document from resolving external entities or DTDs
        // while loading.
        document.XmlResolver = null;
        using (StreamReader reader = new StreamReader(StringDecoder.DecodeString(-1921282865), Encoding.UTF8))
        {
            document.Load(reader);
        }
        XmlNodeList nodes = document.SelectNodes(StringDecoder.DecodeString(-1921282845));
        List<NoteProfile> profiles = new List<NoteProfile>();
        // Each node must carry all eight attributes; a missing one makes the indexer return null
        // and .Value throw NullReferenceException, which aborts the whole load.
        foreach (XmlNode node in nodes)
        {
            NoteProfile profile = new NoteProfile();
            profile.SetStyle(node.Attributes[StringDecoder.DecodeString(-1921282822)].Value);
            profile.SetName(node.Attributes[StringDecoder.DecodeString(-1921282931)].Value);
            profile.SetImagePath(node.Attributes[StringDecoder.DecodeString(-1921282926)].Value);
            // Alignment and theme are stored as integers and cast to the enums without range
            // checks, so "1" becomes the enum member with value 1; non-numeric text throws
            // FormatException.
            profile.SetVerticalAlignment((AlignmentY)int.Parse(node.Attributes[StringDecoder.DecodeString(-1921282906)].Value));
            profile.SetHorizontalAlignment((AlignmentX)int.Parse(node.Attributes[StringDecoder.DecodeString(-1921282882)].Value));
            profile.SetTheme((NoteTheme)int.Parse(node.Attributes[StringDecoder.DecodeString(-1921282992)].Value));
            profile.SetColor((Color)new ColorConverter().ConvertFrom(node.Attributes[StringDecoder.DecodeString(-1921282971)].Value));
            // Convert.ToBoolean accepts "True" or "False" in any letter case, and other text
            // throws FormatException.
            profile.SetIsDefault(Convert.ToBoolean(node.Attributes[StringDecoder.DecodeString(-1921282954)].Value));
            profiles.Add(profile);
        }
        return profiles;
    }

    /// <summary>
    /// 按名称读取便签样式
    /// </summary>
    public static NoteProfile LoadProfile(string name)
    {
        XmlDocument document = new XmlDocument();
        document.XmlResolver = null;
        using (StreamReader reader = new StreamReader(StringDecoder.DecodeString(-1921282865), Encoding.UTF8))
        {
            document.Load(reader);
        }
        XmlNode node = document.SelectSingleNode(StringDecoder.DecodeString(-1921283063) + name + StringDecoder.DecodeString(-1921283032));
        // No match returns null; otherwise only the first matching node is used.
        if (node == null)
        {
            return null;
        }
        NoteProfile profile = new NoteProfile();
        profile.SetStyle(node.Attributes[StringDecoder.DecodeString(-1921282822)].Value);
        profile.SetName(node.Attributes[StringDecoder.DecodeString(-1921282931)].Value);
        profile.SetImagePath(node.Attributes[StringDecoder.DecodeString(-1921282926)].Value);
        profile.SetVerticalAlignment((AlignmentY)int.Parse(node.Attributes[StringDecoder.DecodeString(-1921282906)].Value));
        profile.SetHorizontalAlignment((AlignmentX)int.Parse(node.Attributes[StringDecoder.DecodeString(-1921282882)].Value));
        profile.SetTheme((NoteTheme)int.Parse(node.Attributes[StringDecoder.DecodeString(-1921282992)].Value));
        profile.SetColor((Color)new ColorConverter().ConvertFrom(node.Attributes[StringDecoder.DecodeString(-1921282971)].Value));
        profile.SetIsDefault(Convert.ToBoolean(node.Attributes[StringDecoder.DecodeString(-1921282954)].Value));
        return profile;
    }
}
