/*
 * Checks fixed lookup rules: how the search history removes duplicates and orders entries, the IDs
 * of the special boards, and picklist lookups by index and name.
 */
using System;
using System.Globalization;
using System.Linq;
using com.Drareno.Model;
using com.Drareno.SqliteServer;
using Xunit;

namespace Drareno.Tests
{
    public class DataRuleTests
    {
        [Fact]
        public void SearchHistoryKeepsEachKeywordOnceNewestFirst()
        {
            TestDb.Fresh();
            FindinfoServer server = new FindinfoServer();
            server.Insert(new FindinfoModel(0, "alpha"));
            server.Insert(new FindinfoModel(0, "beta"));
            // Inserting "alpha" again adds no second row and moves it ahead of "beta".
            server.Insert(new FindinfoModel(0, "alpha"));
            Assert.Equal(new[] { "alpha", "beta" }, server.GetEntityList().Select(f => f.Info));
        }

        [Fact]
        public void SpecialBoardsHaveFixedDistinctIds()
        {
            var types = Enum.GetValues(typeof(SpecialMemoType)).Cast<SpecialMemoType>().ToList();
            Assert.All(types, t => Assert.True(PicklistServer.IsSpecialMemoId(PicklistServer.GetSpecialMemoID(t))));
            // Each distinct enum value maps to its own ID. The names that share an ID below must
            // therefore share an enum value, which Distinct folds together.
            Assert.Equal(types.Distinct().Count(), types.Select(PicklistServer.GetSpecialMemoID).Distinct().Count());
            Assert.Equal(PicklistServer.GetSpecialMemoID(SpecialMemoType.TopLevel), PicklistServer.GetSpecialMemoID(SpecialMemoType.Folder));
            Assert.Equal(PicklistServer.GetSpecialMemoID(SpecialMemoType.Trash), PicklistServer.GetSpecialMemoID(SpecialMemoType.GarbageBox));
            Assert.False(PicklistServer.IsSpecialMemoId(Guid.NewGuid()));
        }

        [Fact]
        public void PicklistsResolveIndexesAndRefuseUnknownOnes()
        {
            for (int i = 1; i <= 4; i++)
            {
                Picklist note = PicklistServer.GPicklistModel(i, "Type", "Tansparency");
                Assert.Equal(note.Value, PicklistServer.GPicklistModel(i, "NoteTransparency", "Value").Value);
                // Each transparency value parses to a fraction between 0.1 and 0.7.
                Assert.InRange(double.Parse(note.Value, CultureInfo.InvariantCulture), 0.1, 0.7);
                Assert.Equal(i, PicklistServer.GPicklistModel(i, "Reminder", "RepeatType").Index);
            }
            Assert.Equal(2, PicklistServer.GPicklistModel(2, "Type", "Type").Index);
            // Type/Type has an entry at index 2 but not at 3; an unknown index or name gives null
            // rather than throwing.
            Assert.Null(PicklistServer.GPicklistModel(3, "Type", "Type"));
            Assert.Null(PicklistServer.GPicklistModel(1, "Type", "Unknown"));
        }
    }
}
