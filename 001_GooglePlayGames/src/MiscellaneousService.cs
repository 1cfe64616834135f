/*
 * Reads typed configuration values from the miscellaneous table. The table is fetched lazily from
 * TableService and cached; each row is found by the integer value of the MiscellaneousConfig key,
 * and its my_value is converted to T. A missing table or row is logged and yields default(T).
 */
using UnityEngine;
using Cyterix;
using CyterixJson;

public class MiscellaneousService : Singleton<MiscellaneousService>
{
    private TableService.Table mMiscellaneousTable;


    public T GetValue<T>(MiscellaneousConfig config)
    {
        // If TableService is not ready yet, the field stays null and the lookup is tried again on
        // the next call.
        if (null == mMiscellaneousTable && !TableService.IsNull())
        {
            mMiscellaneousTable = TableService.Instance.GetTable(typeof(miscellaneous));
        }

        if (null != mMiscellaneousTable)
        {
            TableService.TableRow row = mMiscellaneousTable.Find((int)config);

            if (null != row)
            {
                miscellaneous.row miscRow = (miscellaneous.row)row;
                return (T)CyterixConvert.ToProperty(typeof(T), miscRow.my_value);
            }
            else { CyterixDebug.Log(CyterixDebug.Type.Miscellaneous, CyterixDebug.Level.Fail, "MiscellaneousService::GetValue() can not get " + config.ToString() + " row"); }
        }
        else { CyterixDebug.Log(CyterixDebug.Type.Miscellaneous, CyterixDebug.Level.Error, "MiscellaneousService::GetValue() can not get the table"); }

        // Reached only on failure, so callers cannot tell a missing row from a stored default
        // value such as 0.
        return default(T);
    }

}
