/*
 * Maps each mission id to the asset bundle names it needs. The rows are read from a table whose
 * source name ends in the current language.
 */
using Cyterix;
using static Cyterix.TableService;

/// <summary>
/// mission assetbundle table
/// </summary>
public class mission_assetbundles : Table
{
    public mission_assetbundles()
    {
        // Set once at construction, so the source follows the language in effect at that moment.
        // With Language "en" the source is "mission_assetbundles_en".
        TableSource = "mission_assetbundles_" + FontService.Language;
    }
    /// <summary>
    /// TableRow是该表格中行的基类型。<p>
    /// 该类型由外部调用以实现独立于数据库结构的TableService逻辑框架。
    /// </summary>
    override public TableRow CreateTableRow() { return new row(); }

    /// <summary>
    /// 该table里的行类型。
    /// </summary>
    public class row : TableRow
    {
        #region db field
        public int mission_id;
        public string assetbundles;
        private string[] mAssetbundles;

        #endregion db field

        public override object GetKey()
        {
            return mission_id;
        }

        public string[] Assetbundles
        {
            get{
                // Splits the comma-separated assetbundles column on first read and caches the
                // array.
                return mAssetbundles ?? (mAssetbundles = CyterixConvert.ToStringArray(assetbundles , ','));
            }
        }

    }
}
