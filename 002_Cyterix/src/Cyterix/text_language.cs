/*
 * Describes a localized text table whose rows pair an integer id with a string; the source name is
 * "text_" plus FontService.Language as read when the table is constructed.
 */
using UnityEngine;

namespace Cyterix
{
    public class text_language : TableService.Table
    {
        public text_language()
        {
            TableSource = "text_" + FontService.Language;
        }
        public override TableService.TableRow CreateTableRow ()
        {
            return new row();
        }
        
        public static string TableName
        {
            get
            {
                return "text_language";
            }
        }
        
        /// <summary>
        /// Rows are keyed by id, which starts as EmptyIndex until the row is filled.
        /// </summary>
        public class row : TableService.TableRow
        {
            public override object GetKey ()
            {
                return id;
            }
            public int id = TableService.TableRow.EmptyIndex;
            public string text = "";
            public row ()
            {

            }
        }
    }
}
