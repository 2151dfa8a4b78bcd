/*
 * Checks the configuration a fresh database starts with, and that preferences saved by
 * ConfigServer.UpdatePreferences read back field by field. It also checks that the toolbar
 * position and the six hotkey rows are stored, along with the default language and the date and
 * time formats.
 */
using System.Linq;
using com.Drareno.Model;
using com.Drareno.SqliteServer;
using com.Drareno.Utility;
using Xunit;

namespace Drareno.Tests
{
    public class DataConfigTests
    {
        [Fact]
        public void NewDatabaseHasAConfigRow()
        {
            TestDb.Fresh();
            ConfigModel config = new ConfigServer().GConfigModel();
            Assert.Equal("en-US", config.Language);
            Assert.Equal(1, config.NoteColorType);
            // Transparency holds its value as text; parsing with the invariant culture keeps the
            // decimal point from depending on the machine's locale.
            Assert.Equal(0.3, double.Parse(config.Transparency.Value, System.Globalization.CultureInfo.InvariantCulture));
            // A new database has no toolbar position yet, which reads back as an empty string.
            Assert.Equal(string.Empty, config.ToolsPosition.ToString());
            Assert.True(new ConfigServer().GetIsShowDesktopNotes());
        }

        [Fact]
        public void PreferencesRoundTrip()
        {
            TestDb.Fresh();
            ConfigServer server = new ConfigServer();
            ConfigModel config = server.GConfigModel();
            config.AutoRun = true;
            config.ReminderSound = "bell.wav";
            config.SoundRepeatTimes = 3;
            config.NoteColorType = 2;
            config.NoteColor = new NoteColor("#FF112233");
            // Transparency is a picklist entry; only its index is compared after the read.
            config.Transparency = PicklistServer.GPicklistModel(4, "NoteTransparency", "Value");
            config.TitleType = 2;
            config.Title = "Today";
            config.BodyFormat = new TextboxStyle("Arial|12|Bold|Italic|#FF000000");
            config.NotepadDisplay = "right";
            // UpdatePreferences returns the number of rows changed, 1 for the single config row.
            Assert.Equal(1, server.UpdatePreferences(config));

            ConfigModel read = server.GConfigModel();
            Assert.True(read.AutoRun);
            Assert.Equal("bell.wav", read.ReminderSound);
            Assert.Equal(3, read.SoundRepeatTimes);
            Assert.Equal(2, read.NoteColorType);
            Assert.Equal("#FF112233", read.NoteColor.ToString());
            Assert.Equal(4, read.Transparency.Index);
            Assert.Equal("Today", read.Title);
            Assert.Equal("Arial|12|Bold|Italic|#FF000000", read.BodyFormat.ToString());
            Assert.Equal("right", read.NotepadDisplay);
        }

        [Fact]
        public void ToolbarPositionIsKept()
        {
            TestDb.Fresh();
            // The toolbar position is written through the NoteTable singleton but read through
            // ConfigServer; the fractional X checks that it is not rounded.
            NoteTable.Instance().UpdateToolbarPostion(new Position(30.5, 40));
            Position read = new ConfigServer().GConfigModel().ToolsPosition;
            Assert.Equal(30.5, read.X);
            Assert.Equal(40, read.Y);
        }

        [Fact]
        public void HotkeyRowsOneToSixAndTheirTextRoundTrip()
        {
            TestDb.Fresh();
            var hotkeys = HotkeyServer.GHotkeyModelList();
            // IDs are sorted first, so only the set 1 to 6 matters, not the order they are
            // returned in.
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, hotkeys.Select(h => h.Id).OrderBy(i => i));
            // Each stored key code has at least two parts separated by '+'.
            Assert.All(hotkeys, h => Assert.True(h.HotkeyCodeText.Split('+').Length >= 2));

            HotkeyModel two = HotkeyServer.GHotkeyModel(2);
            // Row 2 keeps its type and action; only the display text and key code change, and
            // Update reports one row.
            Assert.Equal(1, HotkeyServer.Update(new HotkeyModel(2, two.HotkeyTypeId, two.Action, "Ctrl + Shift + Q", "LeftCtrl+LeftShift+Q")));
            Assert.Equal("LeftCtrl+LeftShift+Q", HotkeyServer.GHotkeyModel(2).HotkeyCodeText);
            Assert.Equal("Ctrl + Shift + Q", HotkeyServer.GHotkeyModel(2).Hotkey);
        }

        [Fact]
        public void DefaultLanguageAndFormats()
        {
            TestDb.Fresh();
            Assert.Equal("en-US", new LanguageServer().GetDefaultLanguage().Language);
            Assert.Equal("yyyy-MM-dd", new DateTimeFormatServer().GetDefaultDateFormat().Format);
            Assert.Equal("HH:mm:ss", new DateTimeFormatServer().GetDefaultTimeFormat().Format);
        }
    }
}
