using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using com.Drareno.Model;

namespace com.Drareno.SqliteServer
{
    /// <summary>
    /// The tags in use: the comma-separated names in Note.Tag of notes not in the trash,
    /// sorted, numbered from 1.
    /// </summary>
    public static class TagServer
    {
        public static List<TagModel> GTagModelList()
        {
            DataTable dt = SQLiteHelper.ExecuteDataset("SELECT Tag FROM Note WHERE IsTrash <> 1").Tables[0];
            List<string> names = dt.Rows.Cast<DataRow>()
                .SelectMany(dr => dr["Tag"].ToString().Split(','))
                .Select(t => t.Trim()).Where(t => t.Length > 0).Distinct().OrderBy(t => t).ToList();
            return names.Select((t, i) => new TagModel { ID = i + 1, Tag = t }).ToList();
        }
    }
}
