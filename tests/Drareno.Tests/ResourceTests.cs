using System.Globalization;
using System.Reflection;
using System.Resources;
using com.Drareno.Resource;
using Xunit;

namespace Drareno.Tests
{
    // libLan.I18N looks keys up in a ResourceManager over "com.Drareno.Resource.Notes" in libLan's
    // assembly, for the stored culture. libLan.Instance() also builds a WPF FontFamily, so these
    // tests make the same ResourceManager the constructor makes and look up the way I18N does.
    public class ResourceTests
    {
        private static string I18N(string key)
        {
            ResourceManager res = new ResourceManager("com.Drareno.Resource.Notes", typeof(libLan).Assembly);
            return res.GetString(key, new CultureInfo("en-US"));
        }

        [Fact]
        public void KeyFromControlNameAndFormatKeyComeBack()
        {
            // As libLan.I18N(control, "Tansparency", string.Empty) builds it for the menu item MenuLow.
            Assert.Equal("Low", I18N("Tansparency" + "MenuLow" + string.Empty));
            Assert.Contains("12", string.Format(I18N(libLan.RegisterTip_LeftTime), 12));
        }

        [Fact]
        public void EveryKeyNameInLibLanHasItsText()
        {
            foreach (FieldInfo field in typeof(libLan).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (field.IsLiteral)
                {
                    Assert.False(string.IsNullOrEmpty(I18N((string)field.GetValue(null))), field.Name);
                }
            }
        }
    }
}
