/*
 * Unlike the other tables, rows are parsed from text passed in through SetTableData. SetTableData
 * stores the text and then calls Load, and Load parses whatever mData holds at that moment.
 */
using System;

public class game_world_data : Cyterix.TableService.Table {

    private string mData; 

    public class row : Cyterix.TableService.TableRow {

        public int id;
        public string ip;
        public int port;
        public int group_id;
        public int text;
        public int state;
        public int max_user;
        public string title;

        private string _id = String.Empty;

        public override object GetKey() {
            return id;
        }

        /// <summary>
        /// Builds the id followed by an underscore once and caches it, so id 12 gives "12_".
        /// </summary>
        public string GetSVIdForOption() {
            if (string.IsNullOrEmpty(this._id)) {
                this._id = this.id + "_";
            }
            return _id;
        }
    }



    public override void Load() {
        base.ParserData(mData);
    }

    public void SetTableData(string text) {
        this.mData = text;
        this.Load();
    }

    public override Cyterix.TableService.TableRow CreateTableRow() {
        return new row();
    }

    protected override int GetBatchLimit() {
        return 1;
    }
}
