/*
 * Keeps a registry of table objects keyed by name and routes server table messages to them through
 * the SmartFox service. Tables are created by reflection at registration. Download responses split
 * into several packages are merged by table name and load type, then dispatched to load, select or
 * refresh handling. Each Table holds rows keyed by the row's GetKey, an optional sub-key index,
 * pending insert, update and delete logs that Save sends in batches, and a queue of refresh
 * requests handled one at a time. TableRow maps its public instance fields to and from network
 * objects and JSON by reflection, while loading and waiting run as coroutines that stop on lost
 * login or after SFSConfig.TIME_OUT.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace Cyterix
{
    ///<sumemary>Table服務</sumemary>
    public class TableService : InstanceService<TableService>
    {
        /// <summary>
        /// Binding flags for most reflection on rows, so only public instance fields act as columns
        /// in parsing, serializing, refresh filtering and JSON output; private fields such as the
        /// GuKey and UserData backing stores are never touched.
        /// </summary>
        public static BindingFlags PublicFlag = BindingFlags.Instance | BindingFlags.Public;

        public delegate void OnLoadTableTimeOutFunPrt();
        /// <summary>
        /// Raised by LoadTables when a table's wait ends without the table being loaded; null means
        /// no listener and the load just stops.
        /// </summary>
        public OnLoadTableTimeOutFunPrt OnLoadTableTimeOutEvent;

        /// <summary>
        /// Count of tables already loaded in the current LoadTables run; the numerator of
        /// GetLoadProgressForTables.
        /// </summary>
        private int mTableLoadedCount;

        /// <summary>
        /// Number of tables the current LoadTables run must load; the denominator of
        /// GetLoadProgressForTables.
        /// </summary>
        private int mStaticTableCount;

        /// <summary>
        /// Partially received multi-package download responses, keyed "tableName:loadType". The
        /// first package is stored here and later packages append their rows to it until the count
        /// reaches zero.
        /// </summary>
        private CyterixSTL.Dictionary<string, TableDownloadResponse> mTableDownloadResponsePackage = new CyterixSTL.Dictionary<string, TableDownloadResponse>();

        /// <summary>
        /// Registered tables keyed by Table.Name, which is the class name unless a subclass
        /// overrides Name.
        /// </summary>
        private CyterixSTL.Dictionary<string, Table> mTables = new CyterixSTL.Dictionary<string, Table>();

        /// <summary>
        /// Looked up on every access, so a SmartFox service created or destroyed later is seen;
        /// null when none exists. Virtual so a subclass can supply a different service.
        /// </summary>
        protected virtual SmartFoxService SFS_Instance
        {
            get
            {
                if (InstanceService<SmartFoxService>.IsNull() == false)
                {
                    return InstanceService<SmartFoxService>.Instance;
                }
                return null;
            }
        }

        /// <summary>
        /// Handlers are hooked only if a SmartFox service exists at init time; otherwise table
        /// responses never reach this service.
        /// </summary>
        protected override void OnInit()
        {
            if (SFS_Instance != null)
            {
                SFS_Instance.RegisterMessageHandler(MessageType.TABLE_ACTION, new SmartFoxService.OnReceiveFunPtr(OnTableAction));
                SFS_Instance.RegisterMessageHandler(MessageType.TABLE_DOWNLOAD, new SmartFoxService.OnReceiveFunPtr(OnTableDownload));
                SFS_Instance.RegisterMessageHandler(MessageType.EVENT_ON_CONNECTION_LOST, new SmartFoxService.OnReceiveFunPtr(OnConncetionLost));
                SFS_Instance.RegisterMessageHandler(MessageType.EVENT_ACCESS_ERROR, new SmartFoxService.OnReceiveFunPtr(OnAccessError));
            }
        }

        /// <summary>
        /// The delegates built here compare equal to those from OnInit, because C# delegate
        /// equality goes by target and method, so these calls can identify the registered handlers.
        /// </summary>
        protected override void OnCompDestroy()
        {
            if (SFS_Instance != null)
            {
                SFS_Instance.UnRegisterMessageHandler(MessageType.TABLE_ACTION, new SmartFoxService.OnReceiveFunPtr(OnTableAction));
                SFS_Instance.UnRegisterMessageHandler(MessageType.TABLE_DOWNLOAD, new SmartFoxService.OnReceiveFunPtr(OnTableDownload));
                SFS_Instance.UnRegisterMessageHandler(MessageType.EVENT_ON_CONNECTION_LOST, new SmartFoxService.OnReceiveFunPtr(OnConncetionLost));
                SFS_Instance.UnRegisterMessageHandler(MessageType.EVENT_ACCESS_ERROR, new SmartFoxService.OnReceiveFunPtr(OnAccessError));
            }
        }

        private void OnAccessError(CyterixMessageObject mo)
        {
            try
            {
                // Stops every coroutine started on this service, including LoadTables and table
                // waits started through mTableService, so those waits end without finishing.
                StopAllCoroutines();
                // A direct cast: a message of another type throws here and is logged by the catch
                // below.
                AccessErrorResponse response = (AccessErrorResponse)mo;
                // An empty error text still gets logged under a fixed tag, so the error is never
                // silent.
                if (String.IsNullOrEmpty(response.error))
                {
                    CyterixDebug.Log(CyterixDebug.Type.Table, CyterixDebug.Level.Error, "TableAccessError");
                }
                else
                {
                    CyterixDebug.Log(CyterixDebug.Type.Table, CyterixDebug.Level.Error, response.error);
                }
            }
            catch (Exception e)
            {
                CyterixDebug.Log(CyterixDebug.Type.System, CyterixDebug.Level.Error, e.Message);
            }
        }

        protected void OnConncetionLost(CyterixMessageObject mo)
        {
            try
            {
                // Waits also check IsLogin themselves; stopping them here ends them right away
                // instead of on their next poll.
                StopAllCoroutines();
            }
            catch (Exception e)
            {
                CyterixDebug.Log(CyterixDebug.Type.System, CyterixDebug.Level.Error, e.Message);
            }
        }

        /// <summary>
        /// Merges split downloads before dispatch. Trace with three packages that each carry
        /// package_count 3: the first is stored with its count lowered to 2; the second appends its
        /// rows and lowers the count to 1, then returns; the third appends, the count reaches 0,
        /// and the merged response is dispatched once with all rows in arrival order.
        /// Single-package responses skip straight to the switch.
        /// </summary>
        private void OnTableDownload(CyterixMessageObject mo)
        {
            TableDownloadResponse response = mo as TableDownloadResponse;

            if (response.package_count > 1)
            {
                // Table name and load type together form the key, so a load and a select of the
                // same table in flight are merged separately.
                string packageKey = response.table_info.table_name + ":" + response.load_type;
                if (mTableDownloadResponsePackage.ContainsKey(packageKey))
                {
                    TableDownloadResponse package = mTableDownloadResponsePackage[packageKey];
                    // The stored rows go first and this package's rows after them, keeping the
                    // rows in arrival order.
                    NetworkObject[] rowList = new NetworkObject[package.table_info.table_row_list.Length + response.table_info.table_row_list.Length];
                    package.table_info.table_row_list.CopyTo(rowList, 0);
                    response.table_info.table_row_list.CopyTo(rowList, package.table_info.table_row_list.Length);
                    package.table_info.table_row_list = rowList;
                    package.package_count = package.package_count - 1;
                    if (package.package_count != 0)
                    {
                        return;
                    }
                    // The stored response that holds all merged rows replaces the current package,
                    // so handlers see the whole table.
                    response = package;
                    mTableDownloadResponsePackage.Remove(packageKey);
                }
                else
                {
                    // The first package counts itself by lowering the total before it is stored.
                    response.package_count--;
                    mTableDownloadResponsePackage.Add(packageKey, response);
                    return;
                }
            }

            // Load types other than load, select and refresh are dropped without a handler.
            switch (response.load_type)
            {
                case MessageType.TABLE_LOAD:
                    OnTableLoad(response);
                    break;
                case MessageType.TABLE_SELECT:
                    OnTableSelect(response);
                    break;
                case MessageType.TABLE_REFRESH:
                    OnTableRefresh(response);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Routes by table_class when set and by table_name otherwise. Load sets table_class to the
        /// table's Name when a TableSource is in use, so a table read from another source name is
        /// still found under its own key.
        /// </summary>
        private void OnTableLoad(CyterixMessageObject mo)
        {
            TableDownloadResponse response = mo as TableDownloadResponse;
            Table table;
            if (String.IsNullOrEmpty(response.table_info.table_class))
            {
                table = mTables[response.table_info.table_name];
            }
            else
            {
                table = mTables[response.table_info.table_class];
            }
            if (table != null)
            {
                table.OnLoadResponse(response);
            }
        }

        private void OnTableSelect(CyterixMessageObject mo)
        {
            TableDownloadResponse response = mo as TableDownloadResponse;
            // A select response without table_info is ignored, and the waiting select keeps
            // waiting until it times out or login drops.
            if (response.table_info != null)
            {
                Table table;
                if (String.IsNullOrEmpty(response.table_info.table_class))
                {
                    table = mTables[response.table_info.table_name];
                }
                else
                {
                    table = mTables[response.table_info.table_class];
                }
                if (table != null)
                {
                    table.OnSelectResponse(response);
                }
            }
        }

        private void OnTableAction(CyterixMessageObject mo)
        {
            TableActionResponse response = mo as TableActionResponse;
            // TableName is the class name that ProgressSave puts on each save request.
            Table table = GetTable(response.TableName);
            if (table != null)
            {
                table.OnTableAction(response);
            }
        }

        /// <summary>
        /// Each returned row first goes through AfterRefresh, which updates or adds it.
        /// RefreshComplele then deletes rows the server did not return and starts the next queued
        /// refresh. Lookup uses table_name only, matching the class name Refresh sends.
        /// </summary>
        private void OnTableRefresh(CyterixMessageObject mo)
        {
            TableDownloadResponse response = mo as TableDownloadResponse;
            Table table = GetTable(response.table_info.table_name);
            if (table != null)
            {
                foreach (NetworkObject no in response.table_info.table_row_list)
                {
                    table.AfterRefresh(no);
                }
                table.RefreshComplele(response.GetGuid());
            }
        }

        public Table GetTable(Type tableType)
        {
            Table table;
            // Keyed by the type's simple name, so this finds the table only while its Name is not
            // overridden.
            mTables.TryGetValue(tableType.Name, out table);
            return table;
        }

        public Table GetTable(string tableType)
        {
            Table table;
            // Gives null when no table is registered under this name, which the callers here check
            // before use.
            mTables.TryGetValue(tableType, out table);
            return table;
        }

        /// <summary>
        /// Lazy enumeration over the registry in the dictionary's own order.
        /// </summary>
        public IEnumerable<Table> GetTable()
        {
            foreach (Table table in mTables.Values)
            {
                yield return table;
            }
        }

        public void RegisterTable(Type tableType, Table.DownloadAction isAuto, Table.AssetType assetType)
        {
            // The enum values none 0, auto 1, half_auto 2 and dynamic 3 line up with the integer
            // tests in IsAuto and IsHalfAuto.
            RegisterTable(tableType, (int)isAuto, assetType);
        }

        public void RegisterTable(Type tableType, int isAuto, Table.AssetType assetType)
        {
            // The type needs a public parameterless constructor; a type that is not a Table yields
            // null from the as cast.
            Table table = Activator.CreateInstance(tableType) as Table;
            // Service references are injected before any use, since Load and every wait call
            // through the SmartFox service; the reference is null if no service exists yet.
            table.SetInstanceService(SFS_Instance, this);
            table.SetIsAuto(isAuto);
            table.TableAssetType = assetType;
            mTables.Add(table.Name, table);
        }

        /// <summary>
        /// A subclass returning true makes LoadTables request tables again even when they are
        /// already loaded.
        /// </summary>
        protected virtual bool ForceReLoad
        {
            get { return false; }
        }

        public int TableLoadedCount
        {
            get { return mTableLoadedCount; }
        }

        public int StaticTableCount
        {
            get { return mStaticTableCount; }
        }

        /// <summary>
        /// Runs in two passes: the first counts the tables to load, and the second loads them one
        /// after another. Example with three auto tables, one already loaded: StaticTableCount
        /// becomes 3, the loaded one counts at once (1/3), then each remaining table raises
        /// progress to 2/3 and 3/3 as its load completes. Half-auto tables join only when
        /// loadHalfAutoToo is true.
        /// </summary>
        public IEnumerator LoadTables(bool loadHalfAutoToo = false)
        {
            // Both counters reset each call, so progress always refers to the latest run.
            mTableLoadedCount = 0;
            mStaticTableCount = 0;
            foreach (Table table in mTables.Values)
            {
                if (table.IsAuto)
                {
                    mStaticTableCount++;
                }
                else if (loadHalfAutoToo && table.IsHalfAuto)
                {
                    mStaticTableCount++;
                }
            }
            // Tables load one at a time; each wait finishes before the next table's request is
            // sent.
            foreach (Table table in mTables.Values)
            {
                if (table.IsAuto || (loadHalfAutoToo && table.IsHalfAuto))
                {
                    // A table already loaded is counted without a new request unless ForceReLoad
                    // says otherwise.
                    if (table.IsLoaded && ForceReLoad == false)
                    {
                        mTableLoadedCount++;
                    }
                    else
                    {
                        yield return StartCoroutine(ToLoadStaticTable(table));
                        // A table that timed out or lost login is never counted: the loading ends
                        // here and tells OnLoadTableTimeOutEvent.
                        if (!table.IsLoaded)
                        {
                            if (OnLoadTableTimeOutEvent != null)
                            {
                                OnLoadTableTimeOutEvent();
                            }
                            yield break;
                        }
                    }
                }
            }
            // Every table above is counted by now, so this loop does not wait.
            while (mTableLoadedCount < mStaticTableCount)
            {
                yield return false;
            }
        }

        /// <summary>
        /// Counts the table only when its wait ended with the table loaded; a timeout or login loss
        /// leaves the count unchanged for LoadTables to detect.
        /// </summary>
        private IEnumerator ToLoadStaticTable(Table table)
        {
            yield return StartCoroutine(table.WaitForLoad());
            if (table.IsLoaded)
            {
                mTableLoadedCount++;
            }
        }

        /// <summary>
        /// Returns 0 when there are no static tables rather than dividing by zero; otherwise the
        /// loaded fraction, e.g. 2 of 4 gives 0.5.
        /// </summary>
        public float GetLoadProgressForTables()
        {
            if (mStaticTableCount == 0)
            {
                return 0f;
            }
            return mTableLoadedCount / (float)mStaticTableCount;
        }

        /// <summary>
        /// An unregistered type gives a null table, and the inner LoadTable then does nothing.
        /// </summary>
        public IEnumerator LoadTable(Type tableType, string source = null)
        {
            Table table = GetTable(tableType);
            yield return StartCoroutine(LoadTable(table, source));
        }

        /// <summary>
        /// The source is stored on the table before loading and stays for later Load, Select and
        /// text-asset calls; passing null returns the table to using its own Name.
        /// </summary>
        public IEnumerator LoadTable(Table table, string source = null)
        {
            if (table != null)
            {
                table.TableSource = source;
                yield return StartCoroutine(table.WaitForLoad());
            }
        }

        /// <summary>
        /// An unregistered type passes null on, which the overload below ignores.
        /// </summary>
        public void RefreshTable(Type tableType)
        {
            Table table = GetTable(tableType);
            RefreshTable(table);
        }

        public void RefreshTable(Table table)
        {
            if (table != null)
            {
                // Queues a refresh of the whole table, which runs once earlier refreshes have
                // completed.
                table.Refresh();
            }
        }

        /// <summary>
        /// Table payload carried by download responses: rows arrive either as network objects or as
        /// a JSON string, and ParseTableInfo prefers the row list when it is non-empty.
        /// </summary>
        public class TableInfo
        {
            public string table_name = "";

            public string table_class = "";

            public NetworkObject[] table_row_list = null;

            public string table_row_list_json;

            public delegate void OnRefreshRowFunPtr(TableRow row);
            public OnRefreshRowFunPtr OnRefreshRow = null;

            /// <summary>
            /// Looks up by table_name only, even when table_class is set.
            /// </summary>
            public Table GetTable()
            {
                return TableService.Instance.GetTable(table_name);
            }

            /// <summary>
            /// An unknown table gives a new empty list instead of null.
            /// </summary>
            public CyterixSTL.List<TableRow> GetTableRows()
            {
                Table tableRows = GetTable();

                if (tableRows == null)
                {
                    return new CyterixSTL.List<TableRow>();
                }

                return tableRows.ParseTableInfo(this);
            }

            /// <summary>
            /// Each row goes through Table.RefreshRow, which updates the stored row in place or
            /// adds it, and OnRefreshRow receives the instance now held by the table. A null row
            /// list or unknown table does nothing.
            /// </summary>
            public void RefreshTableRows()
            {
                //refresh
                if (table_row_list != null)
                {
                    Table table = GetTable();
                    if (table == null)
                    {
                        return;
                    }

                    TableRow tableRow;

                    foreach (NetworkObject no in table_row_list)
                    {
                        tableRow = table.RefreshRow(no);

                        if (OnRefreshRow != null)
                        {
                            OnRefreshRow(tableRow);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Base for row types: a subclass declares its columns as public instance fields and
        /// returns from GetKey the value that identifies the row within its table.
        /// </summary>
        public abstract class TableRow
        {
            public static readonly int EmptyIndex = -1;

            /// <summary>
            /// Network key that carries the client-generated GuKey. OnParse skips it so a server
            /// value never lands in a field named Guid.
            /// </summary>
            public static readonly string GuidFieldName = "Guid";

            /// <summary>
            /// Empty until assigned; InsertTableRow uses empty to mean a new row.
            /// </summary>
            private string mGuKey = "";

            private object mUserData;

            public abstract object GetKey();

            public string GuKey
            {
                get
                {
                    return mGuKey;
                }
                // Write-once: after a non-empty value is set, later sets are ignored, e.g. setting
                // "a" then "b" leaves "a". This keeps the key that matches a pending insert stable
                // until the server answers.
                set
                {
                    if (mGuKey == "")
                    {
                        mGuKey = value;
                    }
                }
            }

            /// <summary>
            /// Each key other than Guid is converted with the Decrypt transform, and a public
            /// instance field of that name receives the value; keys without a matching field are
            /// ignored. AfterParse runs once at the end. A null object returns early without
            /// calling AfterParse.
            /// </summary>
            public void OnParse(NetworkObject no)
            {
                if (no==null)
                {
                     return;
                }
                foreach (string relateName in no.Keys())
                {
                    //為了不和serverGuid衝突
                    if (relateName == GuidFieldName)
                    {
                        continue;
                    }

                    String decodeName = CyterixMessageObject.TransformMessageValue(relateName, CyterixMessageObject.TransformType.Decrypt);

                    FieldInfo fi = this.GetType().GetField(decodeName, PublicFlag);

                    if (fi != null)
                    {
                        OnParseElement(ref fi, no.Get(relateName));
                    }
                }
                AfterParse();
            }

            /// <summary>
            /// Hook run after OnParse and UpdateValue, where a subclass can derive values from the
            /// freshly set fields.
            /// </summary>
            protected virtual void AfterParse()
            {
                //插入要執行的動作
            }

            /// <summary>
            /// Builds a Hashtable with the raw GuKey under Guid, plus each non-null public field
            /// whose name and ToString value both pass through the Encrypt transform. Null fields
            /// are left out entirely.
            /// </summary>
            public System.Collections.ICollection ToMap()
            {
                Hashtable table = new Hashtable();

                FieldInfo[] fi = this.GetType().GetFields(PublicFlag);

                table.Add(GuidFieldName, mGuKey);
                foreach (FieldInfo f in fi)
                {
                    if (f.GetValue(this) == null)
                    {
                        continue;
                    }

                    String key = CyterixMessageObject.TransformMessageValue(f.Name, CyterixMessageObject.TransformType.Encrypt);
                    String value = CyterixMessageObject.TransformMessageValue(f.GetValue(this).ToString(), CyterixMessageObject.TransformType.Encrypt);

                    table.Add(key, value);
                }
                return table;
            }

            /// <summary>
            /// Same content as ToMap but written into a NetworkObject in the service's message
            /// format. Guid is written untransformed while the other names are transformed, which
            /// is why OnParse matches the raw Guid key before decoding names.
            /// </summary>
            public NetworkObject ToNetworkObject()
            {
                NetworkObject no = new NetworkObject(SmartFoxService.MessageFormat);

                FieldInfo[] fi = this.GetType().GetFields(PublicFlag);

                no.Put(GuidFieldName, mGuKey);
                foreach (FieldInfo f in fi)
                {
                    if (f.GetValue(this) == null || f.GetValue(this) == null)
                    {
                        continue;
                    }

                    String key = CyterixMessageObject.TransformMessageValue(f.Name, CyterixMessageObject.TransformType.Encrypt);
                    String value = CyterixMessageObject.TransformMessageValue(f.GetValue(this).ToString(), CyterixMessageObject.TransformType.Encrypt);

                    no.Put(key, value);
                }
                return no;
            }

            /// <summary>
            /// Override to convert a column specially; the default hands the field and raw value to
            /// SimpleParseNetworkValue.
            /// </summary>
            protected virtual void OnParseElement(ref FieldInfo field, object val)
            {
                CyterixMessageObject.SimpleParseNetworkValue(this, ref field, val);
            }

            /// <summary>
            /// Null means the row is not categorized; a table builds its sub-key index only once
            /// some row returns a non-null value here.
            /// </summary>
            public virtual object GetSubKey()
            {
                return null;
            }

            /// <summary>
            /// Copies every public field from another row of exactly the same type into this
            /// instance, so references to this row held by the index, callers or UserData stay
            /// valid. A row of a different type is ignored and AfterParse does not run. Private
            /// state such as GuKey and UserData is not copied.
            /// </summary>
            public void UpdateValue(TableRow row)
            {
                if (this.GetType() != row.GetType())
                {
                    return;
                }

                FieldInfo[] fis = this.GetType().GetFields(PublicFlag);

                FieldInfo fi;

                foreach (FieldInfo f in fis)
                {
                    // Both rows have the same type, so the field found by name always exists on
                    // the source row.
                    fi = row.GetType().GetField(f.Name);
                    f.SetValue(this, fi.GetValue(row));
                }

                AfterParse();
            }

            /// <summary>
            /// Caller-owned slot; it is not serialized, and UpdateValue does not overwrite it.
            /// </summary>
            public object UserData
            {
                get
                {
                    return mUserData;
                }
                set
                {
                    mUserData = value;
                }
            }

            public virtual void OnBeforeSave(MessageType type)
            { }

            /// <summary>
            /// Called by Table.OnTableAction with the acknowledged action, and by
            /// RefreshRow(TableRow) with TABLE_REFRESH.
            /// </summary>
            public virtual void OnAfterSave(MessageType type)
            { }

            /// <summary>
            /// Called when a row enters the table through LoadFinish or through
            /// RefreshRow(TableRow) adding it.
            /// </summary>
            public virtual void OnLoad()
            { }

            /// <summary>
            /// Comma-separated quoted field names with no brackets, e.g. "Id","Name". It uses the
            /// same GetFields call as ToJsonString so column names and values line up by position.
            /// </summary>
            public string GetColumnJsonString()
            {
                string json = "";

                FieldInfo[] fiArr = this.GetType().GetFields(PublicFlag);
                foreach (FieldInfo fi in fiArr)
                {
                    if (json == "")
                    {
                        json = "\"" + fi.Name + "\"";
                    }
                    else
                    {
                        json = json + ",\"" + fi.Name + "\"";
                    }
                }
                return json;
            }

            /// <summary>
            /// Each field becomes a quoted JSON string: arrays are joined with commas, null fields
            /// become "", and quotes, CR and LF are escaped. Example: an int[] {1,2} field and a
            /// string a"b give ["1,2","a\"b"].
            /// </summary>
            public string ToJsonString()
            {
                string json = "";
                FieldInfo[] fiArr = this.GetType().GetFields(PublicFlag);
                foreach (FieldInfo fi in fiArr)
                {
                    string val = "";
                    object fo = fi.GetValue(this);
                    if (fo != null)
                    {
                        if (fo.GetType().IsArray)
                        {
                            foreach (object obj in (System.Array)fo)
                            {
                                if (String.IsNullOrEmpty(val))
                                {
                                    val = obj.ToString();
                                }
                                else
                                {
                                    val = val + "," + obj;
                                }
                            }
                        }
                        else
                        {
                            val = fo.ToString();
                        }

                        // Escaping happens after joining, so quotes inside array elements are
                        // escaped too.
                        val = val.Replace("\"", "\\\"");
                        val = val.Replace("\r", "\\r");
                        val = val.Replace("\n", "\\n");
                    }

                    if (json == "")
                    {
                        json = "\"" + val + "\"";
                    }
                    else
                    {
                        json = json + ",\"" + val + "\"";
                    }
                }
                return "[" + json + "]";
            }
        }

        /// <summary>
        /// Abstract table: a subclass supplies CreateTableRow, and the base class handles loading,
        /// selecting, refreshing, local edits, batched saves and the optional sub-key index.
        /// </summary>
        public abstract class Table
        {
            protected TableService mTableService;

            protected SmartFoxService mSmartFoxService;

            //wait for select setting
            private bool mIsWaitForSelect = false;

            //Categories
            protected Categories mCategories = null;

            /// <summary>
            /// Sub-key index: GetKey computes a row's sub-key, and CategoriesMap groups rows under
            /// it.
            /// </summary>
            protected class Categories
            {
                public delegate object GetKeyFunPtr(TableRow row);

                public GetKeyFunPtr GetKey = null;

                public CyterixSTL.MultiMap<object, TableRow> CategoriesMap = null;

                /// <summary>
                /// Shared instance returned by GetCategory when nothing matches, so callers must
                /// not add to it.
                /// </summary>
                public static readonly CyterixSTL.List<TableRow> EmptyList = new CyterixSTL.List<TableRow>();

                public Categories() { }
            }

            public enum DownloadAction
            {
                none = 0,
                auto = 1,
                half_auto = 2,
                dynamic = 3,
                // Static tables are read by LoadTables at login; player tables get their rows
                // from the login data; the others are loaded when they are needed.
                REALTIME_GET_CLIENT = auto,
                SET_DATA_WHEN_LOGIN = half_auto,
                REALTIME_GET_SERVER = dynamic
            }

            /// <summary>
            /// NetworkObject loads from the server and TextAsset from a Unity text resource; the
            /// USE_ aliases share those values, and Url follows as 2.
            /// </summary>
            public enum AssetType
            {
                NetworkObject = 0,
                TextAsset = 1,
                USE_TABLE_FILE_NAME = NetworkObject,
                USE_UNITY_ASSETS = TextAsset,
                Url
            }

            /// <summary>
            /// Chosen per table at registration; Load, WaitForLoad and WaitSelectLoad branch on it.
            /// </summary>
            private AssetType mAssetType;

            /// <summary>
            /// Factory used by every parse path, including temporary rows built only to read a key.
            /// </summary>
            public abstract TableRow CreateTableRow();

            public void SetInstanceService(SmartFoxService sfs, TableService tableService)
            {
                mSmartFoxService = sfs;
                mTableService = tableService;
            }

            /// <summary>
            /// Set by WaitForSelect and cleared by OnSelectResponse; setting it false from outside
            /// ends a waiting select early.
            /// </summary>
            public bool IsWaitForSelect
            {
                get { return mIsWaitForSelect; }
                set { mIsWaitForSelect = value; }
            }

            /// <summary>
            /// Creates the single default index the first time a row has a non-null sub-key. It
            /// yields mCategories even while it is null, and callers skip null. Virtual so a
            /// subclass can yield several indexes.
            /// </summary>
            protected virtual IEnumerable<Categories> GetCategories(TableRow row)
            {
                if (mCategories == null && GetCategoriesSubKey(row) != null)
                {
                    mCategories = new Categories();
                    mCategories.GetKey = new Categories.GetKeyFunPtr(GetCategoriesSubKey);
                    mCategories.CategoriesMap = new CyterixSTL.MultiMap<object, TableRow>();
                }
                yield return mCategories;
            }

            /// <summary>
            /// Yields nothing until the default index exists, so a clear before any categorized row
            /// does nothing.
            /// </summary>
            protected virtual IEnumerable<Categories> GetAllCategories()
            {
                if (mCategories != null)
                {
                    yield return mCategories;
                }
            }

            protected virtual bool IsCategories
            {
                get { return mCategories != null; }
            }

            protected object GetCategoriesSubKey(TableRow row)
            {
                if (row == null)
                {
                    return null;
                }
                return row.GetSubKey();
            }

            /// <summary>
            /// TABLE_CLEAR empties every index; the other types compute the row's sub-key and skip
            /// rows whose sub-key is null. An insert adds the row under its sub-key, a delete
            /// removes it from the list under its current sub-key, and an update moves it from
            /// whatever key holds it to the current one. An update for a row not yet indexed
            /// changes nothing.
            /// </summary>
            protected void OnCategoriesTableChanged(MessageType type, TableRow row)
            {
                if (type == MessageType.TABLE_CLEAR)
                {
                    foreach (Categories ct in GetAllCategories())
                    {
                        if (ct != null)
                        {
                            ct.CategoriesMap.Clear();
                        }
                    }
                    return;
                }
                object subKey;
                foreach (Categories ct in GetCategories(row))
                {
                    if (ct == null)
                    {
                        continue;
                    }
                    subKey = ct.GetKey(row);
                    if (subKey == null)
                    {
                        continue;
                    }
                    if (type == MessageType.TABLE_INSERT)
                    {
                        ct.CategoriesMap.Add(subKey, row);
                    }
                    else if (type == MessageType.TABLE_DELETE)
                    {
                        CyterixSTL.List<TableRow> curValues;
                        if (ct.CategoriesMap.TryGetValue(subKey, out curValues))
                        {
                            if (curValues.Contains(row))
                            {
                                curValues.Remove(row);
                            }
                        }
                    }
                    else if (type == MessageType.TABLE_UPDATE)
                    {
                        // Scans every key because the row's old sub-key is unknown; its fields
                        // have already been overwritten.
                        foreach (object key in ct.CategoriesMap.Keys)
                        {
                            if (ct.CategoriesMap[key].Contains(row))
                            {
                                if (key.Equals(subKey) == false)
                                {
                                    ct.CategoriesMap.Remove(key, row);
                                    ct.CategoriesMap.Add(subKey, row);
                                    // Leaves the scan right after changing the map, so enumeration
                                    // does not continue over a map that was just modified.
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            //0 none 1 auto 2 half auto 3 dynmaic
            private int mIsAuto = 3;

            public bool IsAuto
            {
                get
                {
                    return mIsAuto == 1;
                }
            }

            public bool IsHalfAuto
            {
                get
                {
                    return mIsAuto == 2;
                }
            }

            /// <summary>
            /// Any integer is accepted; values other than 1 and 2 make LoadTables skip the table.
            /// </summary>
            public void SetIsAuto(int value)
            {
                mIsAuto = value;
            }

            public AssetType TableAssetType
            {
                get
                {
                    return mAssetType;
                }
                set
                {
                    mAssetType = value;
                }
            }

            /// <summary>
            /// Null means requests and resource lookups use the table's own Name.
            /// </summary>
            private String mSource = null;

            public String TableSource
            {
                get
                {
                    return mSource;
                }
                set
                {
                    mSource = value;
                }
            }

            /// <summary>
            /// Registry key and default request and resource name; overriding it means
            /// GetTable(Type) no longer finds the table.
            /// </summary>
            public virtual String Name
            {
                get { return this.GetType().Name; }
            }

            /// <summary>
            /// Rows keyed by GetKey; SortedKey gives the positional order used by GetRow,
            /// RemoveRow(int) and GetAllTableRow.
            /// </summary>
            private CyterixSTL.Dictionary<object, TableRow> mTableRows = new CyterixSTL.Dictionary<object, TableRow>();

            public int Count
            {
                get
                {
                    return mTableRows.Count;
                }
            }

            /// <summary>
            /// Latest select result; ParserData also fills it for text-asset loads.
            /// OnSelectResponse replaces it with a new list, so a list obtained earlier from
            /// SelectRows is not updated.
            /// </summary>
            private CyterixSTL.List<TableRow> mLastSelectRows = new CyterixSTL.List<TableRow>();

            public CyterixSTL.List<TableRow> SelectRows
            {
                get { return mLastSelectRows; }
            }

            /// <summary>
            /// Cleared by a network Load and by WaitSelectLoad; set by LoadFinish.
            /// </summary>
            private bool mIsLoaded = false;

            public bool IsLoaded
            {
                get { return mIsLoaded; }
            }

            public IEnumerable<TableRow> GetAllTableRow()
            {
                foreach (object key in mTableRows.SortedKey)
                {
                    yield return mTableRows[key];
                }
            }

            /// <summary>
            /// An index outside 0..Count-1 gives null.
            /// </summary>
            public TableRow GetRow(int index)
            {
                if (index >= 0 && index < Count)
                {
                    return mTableRows[(mTableRows.SortedKey[index])];
                }
                return null;
            }

            /// <summary>
            /// Exposes the live values of the row dictionary, not a copy built here.
            /// </summary>
            public System.Collections.Generic.ICollection<TableRow> GetCollection()
            {
                return mTableRows.Values;
            }

            public delegate void TableRowsFunPtr(CyterixSTL.List<TableRow> rows);
            /// <summary>
            /// Fired after a select response or a text-asset select, with the selected rows.
            /// </summary>
            public TableRowsFunPtr OnSelectComplete = null;
            /// <summary>
            /// Fired after a load response or a text-asset load, with the loaded rows.
            /// </summary>
            public TableRowsFunPtr OnLoadComplete = null;

            public delegate void OnAfterSaveFunPtr(MessageType type, TableRow row);
            /// <summary>
            /// Fired once per acknowledged log entry; the row is null when the table found no
            /// matching row.
            /// </summary>
            public OnAfterSaveFunPtr OnAfterSave = null;

            /// <summary>
            /// Zero means no limit, so all pending logs go in one request; a subclass returns a
            /// positive size to split saves.
            /// </summary>
            protected virtual int GetBatchLimit()
            {
                return 0;
            }
            
            /// <summary>
            /// For network tables, marks the table unloaded and sends a TABLE_LOAD request; the
            /// answer arrives later through OnTableLoad and OnLoadResponse. For text assets,
            /// loading is synchronous: LoadFromTextAsset parses and calls LoadFinish, then
            /// OnLoadComplete receives SelectRows. Other asset types do nothing.
            /// </summary>
            public virtual void Load()
            {
                switch (mAssetType)
                {
                    case AssetType.NetworkObject:
                        {
                            mIsLoaded = false;
                            TableDownloadRequest request = new TableDownloadRequest();
                            request.load_type = MessageType.TABLE_LOAD;
                            // table_class is sent only with a custom source, so the response can
                            // be routed back to this table by its Name.
                            if (TableSource == null)
                            {
                                request.table_name = Name;
                            }
                            else
                            {
                                request.table_name = TableSource;
                                request.table_class = Name;
                            }
                            mSmartFoxService.SendServerMessage(request);
                        }
                        break;
                    case AssetType.TextAsset:
                        {
                            LoadFromTextAsset();
                            if (OnLoadComplete != null)
                            {
                                OnLoadComplete(SelectRows);
                            }
                        }
                        break;
                    default:
                        break;
                }
            }

            /// <summary>
            /// For text assets the whole resource is loaded, the query is ignored and
            /// OnSelectComplete fires with no yield. Otherwise the select result becomes the
            /// table's contents through LoadFinish, which replaces existing rows while IsAutoClear
            /// is true.
            /// </summary>
            public IEnumerator WaitSelectLoad(string query)
            {
                if (mAssetType == AssetType.TextAsset)
                {
                    LoadFromTextAsset();
                    if (OnSelectComplete != null)
                    {
                        OnSelectComplete(SelectRows);
                    }
                }
                else
                {
                    mIsLoaded = false;

                    yield return mTableService.StartCoroutine(WaitForSelect(query));
                    // Runs even when the select wait ended through lost login, with whatever
                    // SelectRows then holds.
                    LoadFinish(SelectRows);
                }
            }

            /// <summary>
            /// Waits for login unless the table is a text asset, calls Load, then polls until
            /// loaded, login is lost, or the accumulated wait exceeds SFSConfig.TIME_OUT. A text
            /// asset found in resources is loaded before the first poll, so the loop does not run.
            /// </summary>
            public IEnumerator WaitForLoad()
            {
                while (mSmartFoxService.IsLogin == false && mAssetType != AssetType.TextAsset)
                {
                    yield return false;
                }
                float waitTime = 0f;
                this.Load();
                while (!IsLoaded && waitTime <= SFSConfig.TIME_OUT)
                {
                    if (mSmartFoxService.IsLogin == false)
                    {
                        // Lost login ends the wait without a log; the table stays unloaded, which
                        // LoadTables reports through its timeout event.
                        yield break;
                    }
                    //unity timeout warring
                    float dt = Time.deltaTime;
                    // Each frame adds at most 0.1 seconds, so a 2-second frame stall counts as 0.1
                    // and a single hitch cannot use up the timeout.
                    if (dt > 0.1f)
                    {
                        dt = 0.1f;
                    }
                    waitTime = waitTime + dt;
                    yield return false;
                }
                if (waitTime > SFSConfig.TIME_OUT)
                {
                    CyterixDebug.Log(CyterixDebug.Type.Network, CyterixDebug.Level.Error,"wait for loading in table<" + this.GetType() + "> has been time out");
                }
            }

            /// <summary>
            /// Parses the payload, stores the rows through LoadFinish, then passes the same new
            /// rows to OnLoadComplete.
            /// </summary>
            public void OnLoadResponse(TableDownloadResponse mo)
            {
                CyterixSTL.List<TableRow> tableRowList = null;

                tableRowList = ParseTableInfo(mo.table_info);

                LoadFinish(tableRowList);
                if (OnLoadComplete != null)
                {
                    OnLoadComplete(tableRowList);
                }
            }

            /// <summary>
            /// True makes each LoadFinish replace the table's rows and index; false adds the new
            /// rows to those already stored.
            /// </summary>
            private bool mIsAutoClear = true;

            public bool IsAutoClear
            {
                get
                {
                    return mIsAutoClear;
                }
                set
                {
                    mIsAutoClear = value;
                }
            }

            /// <summary>
            /// Marks the table loaded first, optionally clears rows and index, then stores, indexes
            /// and calls OnLoad on each row in order.
            /// </summary>
            public void LoadFinish(IEnumerable<TableRow> tableRowList)
            {
                mIsLoaded = true;
                if (mIsAutoClear)
                {
                    mTableRows.Clear();
                    OnCategoriesTableChanged(MessageType.TABLE_CLEAR, null);
                }
                foreach (TableRow row in tableRowList)
                {
                    mTableRows.Add(row.GetKey(), row);
                    OnCategoriesTableChanged(MessageType.TABLE_INSERT, row);
                    row.OnLoad();
                }
            }

            /// <summary>
            /// Server acknowledgement of an insert. With a Guid, the pending row from
            /// InsertTableRow is filled with the server's values and stored, so the caller's
            /// instance is the one kept; an unknown Guid gives null. Without a Guid, the insert
            /// came from the server and a new row is built.
            /// </summary>
            public TableRow AfterInsert(NetworkObject no)
            {
                String guKey = no.GetString(TableRow.GuidFieldName);

                if (guKey != null && guKey != "")
                {
                    if (mInsertMap.ContainsKey(guKey) == false)
                    {
                        return null;
                    }
                    TableRow row = mInsertMap[guKey];
                    if (row != null)
                    {
                        row.OnParse(no);
                        // Add ignores a row whose key is already stored, so a repeated
                        // acknowledgement does not create a duplicate.
                        Add(row);
                    }
                    mInsertMap.Remove(guKey);
                    return row;
                }
                else//非Client要求產生
                {
                    TableRow row = CreateTableRow();
                    row.OnParse(no);
                    Add(row);
                    return row;
                }
            }

            /// <summary>
            /// A temporary row is parsed only to compute the key; the stored instance is then
            /// overwritten in place, so existing references see the new values. An unknown key
            /// gives null.
            /// </summary>
            public TableRow AfterUpdate(NetworkObject no)
            {
                TableRow row = CreateTableRow();
                row.OnParse(no);

                if (mTableRows.ContainsKey(row.GetKey()) == false)
                {
                    return null;
                }
                TableRow actRow = mTableRows[row.GetKey()];
                actRow.OnParse(no);

                // With no index yet, the row goes through the insert path, which can create the
                // index if its sub-key is non-null.
                if (IsCategories)
                {
                    OnCategoriesTableChanged(MessageType.TABLE_UPDATE, actRow);
                }
                else
                {
                    OnCategoriesTableChanged(MessageType.TABLE_INSERT, actRow);
                }
                return actRow;
            }

            /// <summary>
            /// A temporary row supplies the key; the stored row is removed and returned, or null
            /// when it is not present. The index is updated only if it already exists.
            /// </summary>
            public TableRow AfterDelete(NetworkObject no)
            {
                TableRow row = CreateTableRow();
                row.OnParse(no);

                if (mTableRows.ContainsKey(row.GetKey()) == false)
                {
                    return null;
                }

                row = mTableRows[row.GetKey()];
                if (row != null)
                {
                    mTableRows.Remove(row.GetKey());
                }

                if (IsCategories)
                {
                    OnCategoriesTableChanged(MessageType.TABLE_DELETE, row);
                }
                return row;
            }

            /// <summary>
            /// During a refresh, mRefreshMap holds rows still expected from the server. A returned
            /// row that matches one is copied into it and unmarked; any other row is added.
            /// Example: keys 1, 2 and 3 marked, server returns 1 and 4: row 1 is updated, row 4 is
            /// added, and RefreshComplele removes 2 and 3.
            /// </summary>
            public void AfterRefresh(NetworkObject no)
            {
                object key = null;
                TableRow row = CreateTableRow();
                row.OnParse(no);
                key = row.GetKey();

                if (key != null && mRefreshMap.ContainsKey(key))
                {
                    TableRow refreshRow = mRefreshMap[key];

                    refreshRow.UpdateValue(row);

                    mRefreshMap.Remove(key);

                    OnCategoriesTableChanged(MessageType.TABLE_UPDATE, refreshRow);
                }
                else
                {
                    // A row whose key is null is dropped.
                    if (key != null)
                    {
                        Add(row);
                    }
                }
            }

            /// <summary>
            /// An existing key has its values copied into the stored instance and its index entry
            /// moved; otherwise the given row is stored and gets OnLoad. Returns the instance now
            /// held by the table.
            /// </summary>
            public virtual TableRow RefreshRow(TableRow row)
            {
                if (mTableRows.ContainsKey(row.GetKey()))
                {
                    TableRow temp = mTableRows[row.GetKey()];
                    temp.UpdateValue(row);
                    OnCategoriesTableChanged(MessageType.TABLE_UPDATE, temp);
                    row.OnAfterSave(MessageType.TABLE_REFRESH);
                    return temp;
                }
                else
                {
                    Add(row);
                    row.OnLoad();
                    return row;
                }
            }

            /// <summary>
            /// Removes every row still marked because the server did not return it, resets the
            /// refresh state, starts the next queued refresh if there is one, and records the
            /// response Guid so a matching WaitForRefresh can finish.
            /// </summary>
            public void RefreshComplele(string sGuid)
            {
                foreach (TableRow row in mRefreshMap.Values)
                {
                    mTableRows.Remove(row.GetKey());
                    OnCategoriesTableChanged(MessageType.TABLE_DELETE, row);
                }
                mRefreshMap.Clear();
                mCurRefreshLog = null;
                mIsRefreshing = false;
                // The next refresh is started here, so queued refreshes run in order with one
                // request in flight.
                if (mRefreshLogQueue.Count != 0)
                {
                    RefreshLog refreshLog = mRefreshLogQueue.Dequeue();
                    Refresh(refreshLog);
                    mIsRefreshing = true;
                }
                if (sGuid!=null && sGuid!="")
                {
                    mRefreshReceiptList.Add(sGuid);
                }
            }

            /// <summary>
            /// Same merge as RefreshRow(TableRow) but starting from a network object, and without
            /// the OnLoad or OnAfterSave hooks. Returns the stored instance, or the new row when it
            /// was added.
            /// </summary>
            public TableRow RefreshRow(NetworkObject no)
            {
                TableRow temp = CreateTableRow();

                temp.OnParse(no);
                TableRow row = Find(temp.GetKey());
                if (row == null)
                {
                    Add(temp);
                }
                else
                {
                    row.UpdateValue(temp);
                    OnCategoriesTableChanged(MessageType.TABLE_UPDATE, row);
                }
                if (row == null)
                {
                    return temp;
                }
                else
                {
                    return row;
                }
            }

            /// <summary>
            /// One queued refresh: an optional column filter and value, a wait flag, and the
            /// request Guid a waiter uses to match its receipt.
            /// </summary>
            private class RefreshLog
            {
                private String mRefreshColumName;
                public String RefreshColumName
                {
                    get { return mRefreshColumName; }
                    set { mRefreshColumName = value; }
                }

                private object mRefreshColumValue;
                public object RefreshColumValue
                {
                    get { return mRefreshColumValue; }
                    set { mRefreshColumValue = value; }
                }

                String mGuKey;
                public string GUkey
                {
                    get { return mGuKey; }
                    set { mGuKey = value; }
                }

                private bool mIsWait;
                public bool IsWait
                {
                    get { return mIsWait; }
                }
                public void EnableWait()
                {
                    mIsWait = true;
                }
            }

            /// <summary>
            /// Rows expected back from the in-flight refresh; entries left at completion are
            /// deleted from the table.
            /// </summary>
            private CyterixSTL.Dictionary<object, TableRow> mRefreshMap = new CyterixSTL.Dictionary<object, TableRow>();
            /// <summary>
            /// The refresh now in flight; WaitForRefresh compares it by reference to learn when its
            /// own request has been sent.
            /// </summary>
            private RefreshLog mCurRefreshLog;
            private Queue<RefreshLog> mRefreshLogQueue = new Queue<RefreshLog>();
            /// <summary>
            /// True while a refresh request is in flight; new refreshes then stay queued.
            /// </summary>
            private bool mIsRefreshing = false;
            /// <summary>
            /// Guids of finished refresh responses, consumed by WaitForRefresh.
            /// </summary>
            private CyterixSTL.List<string> mRefreshReceiptList = new CyterixSTL.List<string>();

            /// <summary>
            /// Marks the rows the response will replace, then sends the request. With a column
            /// name, rows whose field Equals the value are marked; the comparison uses boxed
            /// Equals, so an int 5 does not match a long 5. With no column name, a null value marks
            /// every row, and otherwise only the row whose key equals the value.
            /// </summary>
            private void Refresh(RefreshLog refreshLog)
            {
                if (refreshLog.RefreshColumName != "")
                {
                    FieldInfo fi;
                    object fieldValue;

                    foreach (TableRow row in mTableRows.Values)
                    {
                        fi = row.GetType().GetField(refreshLog.RefreshColumName, PublicFlag);
                        if (fi == null)
                        {
                            CyterixDebug.Log(CyterixDebug.Type.Network, CyterixDebug.Level.Error,"can not find field in table row at Refresh field named: " + refreshLog.RefreshColumName);
                            // A missing column stops marking; the request still goes out, and its
                            // answer ends the refresh so the queued ones follow.
                            break;
                        }

                        // The field is found on the first row, and rows of the same type share it.
                        fieldValue = fi.GetValue(row);
                        if (fieldValue.Equals(refreshLog.RefreshColumValue))
                        {
                            mRefreshMap.Add(row.GetKey(), row);
                        }
                    }
                }
                else
                {
                    foreach (TableRow row in mTableRows.Values)
                    {
                        if (refreshLog.RefreshColumValue == null || row.GetKey().Equals(refreshLog.RefreshColumValue))
                        {
                            mRefreshMap.Add(row.GetKey(), row);
                        }
                    }
                }

                mCurRefreshLog = refreshLog;

                TableDownloadRequest request = new TableDownloadRequest();

                request.load_type = MessageType.TABLE_REFRESH;

                // Uses the class name, matching how OnTableRefresh looks the table up.
                request.table_name = this.GetType().Name;

                // A filter is sent only with both a column and a value, e.g. "Level = 3;". A
                // key-only refresh sends no filter, so the whole table comes back; rows not marked
                // are already stored and Add ignores them, so only the marked row is updated.
                if (!String.IsNullOrEmpty(refreshLog.RefreshColumName) &&
                    refreshLog.RefreshColumValue != null)
                {
                    request.query_string = CyterixConvert.StringFormat("{0} = {1};",
                                                              refreshLog.RefreshColumName,
                                                              refreshLog.RefreshColumValue.ToString());
                }

                // Only waiting refreshes record the request Guid, which WaitForRefresh then looks
                // for in the receipt list.
                if (refreshLog.IsWait)
                {
                    request.IsWaitForResponse = true;
                    refreshLog.GUkey = request.GetGuid();
                }

                mSmartFoxService.SendServerMessage(request);
            }

            /// <summary>
            /// Queues the refresh and sends it at once only if nothing is in flight; otherwise
            /// RefreshComplele starts it later.
            /// </summary>
            public void Refresh(String colName, object colValue)
            {
                RefreshLog refreshLog = new RefreshLog();
                refreshLog.RefreshColumName = colName;
                refreshLog.RefreshColumValue = colValue;
                mRefreshLogQueue.Enqueue(refreshLog);
                if (mIsRefreshing == false)
                {
                    refreshLog = mRefreshLogQueue.Dequeue();
                    Refresh(refreshLog);
                    mIsRefreshing = true;
                }
            }

            /// <summary>
            /// Forwards each step of a whole-table wait and stops driving it as soon as login is
            /// lost.
            /// </summary>
            public IEnumerator WaitForRefresh()
            {
                IEnumerator itr = WaitForRefresh("", null);
                while (itr.MoveNext())
                {
                    if (mSmartFoxService.IsLogin == false)
                    {
                        break;
                    }
                    yield return itr.Current;
                }
            }

            /// <summary>
            /// Waits for login, queues a waiting refresh, waits until that refresh becomes the
            /// current one (it has been sent), then waits up to SFSConfig.TIME_OUT for its receipt.
            /// Unlike WaitForLoad, frame time is not clamped here. A found receipt is removed so
            /// the list does not keep finished entries.
            /// </summary>
            public IEnumerator WaitForRefresh(string colName, object colValue)
            {
                while (mSmartFoxService.IsLogin == false)
                {
                    yield return false;
                }
                RefreshLog refreshLog = new RefreshLog();
                refreshLog.RefreshColumName = colName;
                refreshLog.RefreshColumValue = colValue;
                refreshLog.EnableWait();
                mRefreshLogQueue.Enqueue(refreshLog);
                if (mIsRefreshing == false)
                {
                    refreshLog = mRefreshLogQueue.Dequeue();
                    Refresh(refreshLog);
                    mIsRefreshing = true;
                }
                // Compared by reference because a refresh queued behind others is sent only once
                // earlier ones complete.
                while (mCurRefreshLog != refreshLog)
                {
                    if (mSmartFoxService.IsLogin == false)
                    {
                        yield break;
                    }
                    yield return false;
                }
                float totalTime = 0f;
                while (mRefreshReceiptList.Contains(refreshLog.GUkey) == false)
                {
                    if (mSmartFoxService.IsLogin == false)
                    {
                        yield break;
                    }
                    if (totalTime >= SFSConfig.TIME_OUT)
                    {
                        break;
                    }
                    totalTime = totalTime + Time.deltaTime;
                    yield return false;
                }

                if (mRefreshReceiptList.Contains(refreshLog.GUkey))
                {
                    mRefreshReceiptList.Remove(refreshLog.GUkey);
                }
            }

            /// <summary>
            /// Marks every row, so rows the server no longer returns are deleted.
            /// </summary>
            public void Refresh()
            {
                Refresh("", null);
            }

            /// <summary>
            /// 在不觸發異動的情況下插入一筆Row。
            /// </summary>
            public void Add(TableRow row, int index = -1)
            {
                // A row whose key is already stored is ignored, keeping the existing instance. The
                // index argument is passed through to the dictionary's positional Add.
                if (mTableRows.ContainsKey(row.GetKey()) == false)
                {
                    mTableRows.Add(row.GetKey(), row, index);

                    OnCategoriesTableChanged(MessageType.TABLE_INSERT, row);
                }
            }

            /// <summary>
            /// Client inserts waiting for server acknowledgement, keyed by GuKey; AfterInsert takes
            /// them out.
            /// </summary>
            private CyterixSTL.Dictionary<string, TableRow> mInsertMap = new CyterixSTL.Dictionary<string, TableRow>();

            /// <summary>
            /// Guids of acknowledged save requests; WaitForSave consumes them.
            /// </summary>
            private CyterixSTL.List<String> mResponseList = new CyterixSTL.List<string>();
            /// <summary>
            /// Save requests built but not yet sent; SendSaveMessage sends them one at a time.
            /// </summary>
            private Queue<TableActionRequest> mActionQueue = new Queue<TableActionRequest>();
            /// <summary>
            /// Unsaved edits in the order made; each log holds the row instance, so later field
            /// changes go out with it at save time.
            /// </summary>
            private CyterixSTL.List<ActionRequestLog> mTableLogs = new CyterixSTL.List<ActionRequestLog>();

            /// <summary>
            /// Queues a new row for insertion; the row is not added to the table until the server
            /// acknowledges it. A row with no GuKey, or one equal to its key's string, counts as
            /// new; any other GuKey is ignored. Example: a fresh row passes verification, gets a
            /// new GUID as GuKey, and is logged as TABLE_INSERT.
            /// </summary>
            public void InsertTableRow(TableRow row)
            {
                if (row.GuKey == "" || row.GuKey == row.GetKey().ToString())
                {//除非GUKey有更動，否則為新的ROW 或是CLIENTE DISCONNECT
                    if (OnVerifyTableEdit != null &&
                        OnVerifyTableEdit(MessageType.TABLE_INSERT, row) == false)
                    {
                        CyterixDebug.Log(CyterixDebug.Type.Network, CyterixDebug.Level.Warning, "Table " + this.GetType() + " insert row verify fail.");
                        return;
                    }

                    // The GuKey setter is write-once, so a key equal to the row key is kept as is.
                    if (row.GuKey == "")
                    {
                        row.GuKey = System.Guid.NewGuid().ToString();
                    }

                    mInsertMap.Add(row.GuKey, row);
                    mTableLogs.Add(new ActionRequestLog(MessageType.TABLE_INSERT, row));
                }
            }

            public void DeleteTableRow(TableRow row, bool isWantToSave = true)
            {
                DeleteTableRowByKey(row.GetKey(), isWantToSave);
            }

            /// <summary>
            /// Only rows stored in the table are reached; a key that is not present does nothing.
            /// </summary>
            public void DeleteTableRowByKey(object key, bool isWantToSave = true)
            {
                if (mTableRows.ContainsKey(key))
                {
                    TableRow row = mTableRows[key];
                    DeleteRow(row, isWantToSave);
                }
            }

            /// <summary>
            /// Checks the veto, drops a pending insert, removes the row from the table and index,
            /// and logs a delete when isWantToSave is true. With false, the row is removed locally
            /// and no request is queued.
            /// </summary>
            private void DeleteRow(TableRow row, bool isWantToSave)
            {
                if (OnVerifyTableEdit != null &&
                    OnVerifyTableEdit(MessageType.TABLE_DELETE, row) == false)
                {
                    CyterixDebug.Log(CyterixDebug.Type.Network, CyterixDebug.Level.Warning, "Table " + this.GetType() + " delete row " + row.GetKey() + " verify faile.");
                    return;
                }

                bool isModified = false;
                int BATCH = GetBatchLimit();

                if (mInsertMap.ContainsValue(row))
                {
                    int index_i = IndexOfLogs(row, MessageType.TABLE_INSERT);
                    // With a batch limit, the pending insert is dropped only when (log count + 1)
                    // / BATCH equals the insert log's index / BATCH; e.g. BATCH 10, 3 logs, insert
                    // at index 0 gives 0 = 0.
                    if (BATCH == 0 && index_i != -1)
                    {
                        mInsertMap.Remove(row.GuKey);
                    }
                    else if (BATCH != 0 && (mTableLogs.Count + 1) / BATCH == index_i / BATCH)
                    {
                        mInsertMap.Remove(row.GuKey);
                    }
                    isModified = true;
                }

                if (mTableRows.ContainsValue(row))
                {
                    mTableRows.Remove(row.GetKey());
                    OnCategoriesTableChanged(MessageType.TABLE_DELETE, row);
                    isModified = true;
                }

                if (isModified)
                {
                    if (isWantToSave)
                    {
                        mTableLogs.Add(new ActionRequestLog(MessageType.TABLE_DELETE, row));
                    }
                }
            }

            private int IndexOfLogs(TableRow row)
            {
                foreach (ActionRequestLog log in mTableLogs)
                {
                    if (log.row == row)
                    {
                        return mTableLogs.IndexOf(log);
                    }
                }
                return -1;
            }

            /// <summary>
            /// Index of the first log for this exact instance and action, or -1 when there is none.
            /// </summary>
            private int IndexOfLogs(TableRow row, MessageType msgType)
            {
                foreach (ActionRequestLog log in mTableLogs)
                {
                    if (log.row == row && log.type == msgType)
                    {
                        return mTableLogs.IndexOf(log);
                    }
                }
                return -1;
            }

            public delegate bool OnIsRemoveDecideFunPtr(TableRow row);

            /// <summary>
            /// Matching rows are collected first and removed afterwards, so the dictionary is not
            /// changed while it is being enumerated. Removal is local only: no veto check and no
            /// log.
            /// </summary>
            public void RemoveRow(OnIsRemoveDecideFunPtr OnIsRemoveDecide)
            {
                if (OnIsRemoveDecide == null)
                {
                    return;
                }
                CyterixSTL.List<TableRow> deleteRowList = null;
                foreach (TableRow row in mTableRows.Values)
                {
                    if (OnIsRemoveDecide(row))
                    {
                        if (deleteRowList == null)
                        {
                            deleteRowList = new CyterixSTL.List<TableRow>();
                        }
                        deleteRowList.Add(row);
                    }
                }
                if (deleteRowList != null)
                {
                    foreach (TableRow row in deleteRowList)
                    {
                        RemoveRow(row);
                    }
                }
            }

            /// <summary>
            /// Local removal only: no log is queued and no server request follows. Null is ignored.
            /// </summary>
            public void RemoveRow(TableRow row)
            {
                if (row == null)
                {
                    return;
                }
                mTableRows.Remove(row.GetKey());
                OnCategoriesTableChanged(MessageType.TABLE_DELETE, row);
            }

            /// <summary>
            /// Position follows SortedKey, the same order as GetRow.
            /// </summary>
            public void RemoveRow(int index)
            {
                if (index >= 0 && index < Count)
                {
                    TableRow row = mTableRows[(mTableRows.SortedKey[index])];
                    mTableRows.Remove(row.GetKey());
                    OnCategoriesTableChanged(MessageType.TABLE_DELETE, row);
                }
            }

            /// <summary>
            /// Clears rows and index only; pending logs and inserts stay queued.
            /// </summary>
            public void RemoveAll()
            {
                if (mTableRows != null)
                {
                    mTableRows.Clear();
                }
                OnCategoriesTableChanged(MessageType.TABLE_CLEAR, null);
            }

            /// <summary>
            /// Queues an update for a stored row, unless any log of any type for the same key is
            /// already pending. That log holds the row instance, so the current values go out with
            /// it anyway.
            /// </summary>
            public void UpdateTableRow(object key)
            {
                if (mTableRows.ContainsKey(key))
                {
                    foreach (ActionRequestLog log in mTableLogs)
                    {
                        if (log.row.GetKey().Equals(key))
                        {
                            return;
                        }
                    }

                    TableRow row = mTableRows[key];
                    if (OnVerifyTableEdit != null &&
                        OnVerifyTableEdit(MessageType.TABLE_UPDATE, row) == false)
                    {
                        CyterixDebug.Log(CyterixDebug.Type.Network, CyterixDebug.Level.Warning, "Table " + this.GetType() + " update row " + row.GetKey() + " verify faile.");
                        return;
                    }
                    mTableLogs.Add(new ActionRequestLog(MessageType.TABLE_UPDATE, row));
                }
            }

            /// <summary>
            /// Removes the first pending log for the key, whatever its type; break is needed
            /// because the list has just changed during the foreach.
            /// </summary>
            public void RemoveUpdateRow(object key)
            {
                foreach (ActionRequestLog log in mTableLogs)
                {
                    if (log.row.GetKey().Equals(key))
                    {
                        mTableLogs.Remove(log);
                        break;
                    }
                }
            }

            /// <summary>
            /// Clears the previous result and sends the query; the rows arrive through
            /// OnSelectResponse, not through this call.
            /// </summary>
            public void Select(string queryString)
            {
                mLastSelectRows.Clear();

                TableDownloadRequest request = new TableDownloadRequest();
                request.load_type = MessageType.TABLE_SELECT;
                if (TableSource == null)
                {
                    request.table_name = this.GetType().Name;
                }
                else
                {
                    request.table_name = TableSource;
                    request.table_class = Name;
                }
                request.query_string = queryString;
                mSmartFoxService.SendServerMessage(request);
            }

            /// <summary>
            /// The flag is set before the request goes out, so a fast response that clears it is
            /// not missed. The loop logs every frame and ends early when login drops.
            /// </summary>
            public IEnumerator WaitForSelect(string queryString)
            {
                while (mSmartFoxService.IsLogin == false)
                {
                    yield return false;
                }

                mIsWaitForSelect = true;
                mLastSelectRows.Clear();
                Select(queryString);
                while (mIsWaitForSelect)
                {
                    DebugConsole.Log(this.GetType() + " IsWaitForSelect");
                    if (mSmartFoxService.IsLogin == false)
                    {
                        Debug.LogError(this.GetType() + " break WaitForSelect");
                        break;
                    }
                    yield return false;
                }
            }

            /// <summary>
            /// Replaces the select result with a new list and leaves the table's stored rows
            /// untouched.
            /// </summary>
            public void OnSelectResponse(TableDownloadResponse resp)
            {
                mIsWaitForSelect = false;

                mLastSelectRows = ParseTableInfo(resp.table_info);

                //loading完成後的callback
                if (OnSelectComplete != null)
                {
                    OnSelectComplete(mLastSelectRows);
                }
            }

            /// <summary>
            /// Reads either format. In JSON, each key is a column mapped to an array of values, and
            /// row i takes element i of every column, so the row count equals the longest array.
            /// Example: {"Id":[1,2],"Name":["a"]} gives two rows, the second with Name unset.
            /// Column names are used as is, without the Decrypt transform OnParse applies.
            /// Non-array columns are ignored.
            /// </summary>
            public CyterixSTL.List<TableRow> ParseTableInfo(TableInfo tableInfo)
            {
                CyterixSTL.List<TableRow> tableRowList = new CyterixSTL.List<TableRow>();

                if (tableInfo.table_row_list != null &&
                    tableInfo.table_row_list.Length > 0)
                {
                    for (int i = 0; i < tableInfo.table_row_list.Length; i++)
                    {
                        TableRow row = CreateTableRow();
                        row.OnParse(tableInfo.table_row_list[i]);
                        tableRowList.Add(row);
                    }
                }
                else if (!String.IsNullOrEmpty(tableInfo.table_row_list_json))
                {
                    LitJson.JsonData data = LitJson.JsonMapper.ToObject(tableInfo.table_row_list_json);

                    foreach (String column in data.Keys)
                    {
                        if (data[column].IsArray)
                        {
                            System.Collections.IList dataValueList = (System.Collections.IList)data[column].ToObject();

                            for (int i = 0; i < dataValueList.Count; i++)
                            {
                                TableRow row = null;

                                if (tableRowList.Count <= i)
                                {
                                    row = CreateTableRow();
                                    tableRowList.Add(row);
                                }
                                else
                                {
                                    row = tableRowList[i];
                                }

                                if (dataValueList[i] != null)
                                {
                                    object obj = ((LitJson.JsonData)dataValueList[i]).ToObject();
                                    // JSON nulls and the literal string "null" leave the field
                                    // unchanged.
                                    if (obj != null && obj.Equals("null")==false)
                                    {
                                        FieldInfo fi = row.GetType().GetField(column, PublicFlag);
                                        if (fi != null)
                                        {
                                            fi.SetValue(row,CyterixConvert.ToProperty(fi.FieldType,obj.ToString()));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return tableRowList;
            }

            public TableRow Find(object key)
            {
                if (mTableRows.ContainsKey(key) == false)
                {
                    return null;
                }
                return mTableRows[key];
            }

            /// <summary>
            /// Keys that are not stored are skipped; results follow the order of keys.
            /// </summary>
            public CyterixSTL.List<TableRow> FindAll(object[] keys)
            {
                CyterixSTL.List<TableRow> rows = new CyterixSTL.List<TableRow>();
                foreach (object key in keys)
                {
                    if (mTableRows.ContainsKey(key))
                    {
                        rows.Add(mTableRows[key]);
                    }
                }
                return rows;
            }

            public CyterixSTL.List<T> FindAll<T>(object[] keys) where T : class
            {
                CyterixSTL.List<T> rows = new CyterixSTL.List<T>();
                foreach (object key in keys)
                {
                    if (mTableRows.ContainsKey(key))
                    {
                        // A stored row that is not a T becomes a null entry, so the list still has
                        // one entry per found key.
                        rows.Add(mTableRows[key] as T);
                    }
                }
                return rows;
            }

            //Pair<Name,Value>
            public CyterixSTL.List<T> FindAll<T>(CyterixSTL.Pair<string, object> key) where T : class
            {
                // Linear scan comparing each row's named field with the value using boxed Equals,
                // so Pair("Level", 3) matches an int field holding 3 but not a long. Rows without
                // the field are skipped.
                CyterixSTL.List<T> rows = new CyterixSTL.List<T>();

                T actRow;

                FieldInfo fi;

                foreach (TableRow row in mTableRows.Values)
                {
                    actRow = row as T;

                    fi = actRow.GetType().GetField(key.First, PublicFlag);

                    if (fi != null)
                    {
                        if (fi.GetValue(actRow).Equals(key.Second))
                        {
                            rows.Add(actRow);
                        }
                    }
                }
                return rows;
            }

            /// <summary>
            /// Splits pending logs into requests of at most BATCH entries, e.g. five logs with
            /// BATCH 2 become requests of 2, 2 and 1. Every request goes into mActionQueue; when
            /// the caller passes a queue, requests are also added there and marked to wait for a
            /// response. Returns false when nothing is pending, and clears the logs otherwise.
            /// </summary>
            private bool ProgressSave(ref Queue<TableActionRequest> queue)
            {
                if (mTableLogs.Count == 0)
                {
                    return false;
                }

                // A limit of zero becomes int.MaxValue, so every log fits in one request.
                int BATCH = GetBatchLimit() == 0 ? (int.MaxValue) : (GetBatchLimit());

                TableActionRequest request = null;
                for (int i = 0; i < mTableLogs.Count; i++)
                {
                    int index_i = i % BATCH;
                    if (index_i == 0)
                    {
                        request = new TableActionRequest();
                        request.TableName = this.GetType().Name;
                        if (mTableLogs.Count - i > BATCH)
                        {
                            request.mLogs = new ActionRequestLog[BATCH];
                        }
                        else
                        {
                            request.mLogs = new ActionRequestLog[(mTableLogs.Count - i)];
                        }
                        mActionQueue.Enqueue(request);
                        if (queue != null)
                        {
                            request.IsWaitForResponse = true;
                            queue.Enqueue(request);
                        }
                    }
                    request.mLogs[index_i] = mTableLogs[i];
                }
                mTableLogs.Clear();
                return true;
            }

            private bool mIsWaitingForSave = false;

            /// <summary>
            /// Only one save is in flight at a time: when one is waiting, the request stays queued
            /// and OnTableAction sends it after the current answer arrives.
            /// </summary>
            private void SendSaveMessage()
            {
                if (mIsWaitingForSave == false)
                {
                    TableActionRequest request = mActionQueue.Dequeue();

                    request.BeforeSave();

                    mSmartFoxService.SendServerMessage(request);
                    mIsWaitingForSave = true;
                }
            }

            /// <summary>
            /// Fire and forget: queues and sends without waiting; acknowledgements arrive through
            /// OnTableAction.
            /// </summary>
            public void Save()
            {
                Queue<TableActionRequest> queue = null;
                if (ProgressSave(ref queue) == false)
                {
                    return;
                }
                SendSaveMessage();
            }

            /// <summary>
            /// Queues the pending logs, sends the first request unless one is already in flight,
            /// then waits for each of this call's requests' Guids in order. The timer resets after
            /// each acknowledgement, so SFSConfig.TIME_OUT applies per request; a timeout ends the
            /// wait without a log.
            /// </summary>
            public IEnumerator WaitForSave()
            {
                while (mSmartFoxService.IsLogin == false)
                {
                    yield return false;
                }
                Queue<TableActionRequest> actionQueue = new Queue<TableActionRequest>();
                if (ProgressSave(ref actionQueue))
                {
                    SendSaveMessage();
                    TableActionRequest tableAction = actionQueue.Dequeue();
                    float totalTime = 0f;
                    while (tableAction != null)
                    {
                        if (mSmartFoxService.IsLogin == false)
                        {
                            yield break;
                        }
                        if (totalTime >= SFSConfig.TIME_OUT)
                        {
                            break;
                        }
                        totalTime = totalTime + Time.deltaTime;
                        if (mResponseList.Contains(tableAction.GetGuid()))
                        {
                            totalTime = 0f;
                            mResponseList.Remove(tableAction.GetGuid());
                            if (actionQueue.Count != 0)
                            {
                                tableAction = actionQueue.Dequeue();
                            }
                            else
                            {
                                tableAction = null;
                            }
                        }
                        yield return false;
                    }
                }
            }

            /// <summary>
            /// Clears the in-flight flag first, applies each acknowledged log to the local table,
            /// calls the row's hook when a row was found, fires OnAfterSave for every log, records
            /// the request Guid, and sends the next queued request.
            /// </summary>
            public void OnTableAction(TableActionResponse tableAction)
            {
                mIsWaitingForSave = false;

                TableRow serverAck;
                foreach (ActionResponseLog log in tableAction.mLogs)
                {
                    serverAck = null;
                    switch (log.type)
                    {
                        case MessageType.TABLE_DELETE:
                            serverAck = AfterDelete(log.row);
                            break;
                        case MessageType.TABLE_INSERT:
                            serverAck = AfterInsert(log.row);
                            break;
                        case MessageType.TABLE_UPDATE:
                            serverAck = AfterUpdate(log.row);
                            break;
                        // The server's row is parsed into a new instance and merged, so an
                        // existing row is updated in place.
                        case MessageType.TABLE_REFRESH:
                            serverAck = CreateTableRow();
							serverAck.OnParse(log.row);
							serverAck = RefreshRow(serverAck);
                            break;
                        default:
                            break;
                    }
                    if (serverAck != null)
                    {
                        serverAck.OnAfterSave(log.type);
                    }

                    if (OnAfterSave != null)
                    {
                        OnAfterSave(log.type, serverAck);
                    }
                }
                if (tableAction.GetGuid() != "")
                {
                    mResponseList.Add(tableAction.GetGuid());
                }
                if (mActionQueue.Count != 0)
                {
                    SendSaveMessage();
                }
            }

            /// <summary>
            /// 搜尋Table內在SubKey的相同值的TableRow
            /// Table的相同SubKey的資料集不可發生變化
            /// </summary>
            public CyterixSTL.List<TableRow> GetCategory(object subKey)
            {
                // Returns the live list stored in the index, so later inserts and deletes change
                // it; when nothing matches, the shared empty list is returned.
                if (mCategories == null)
                {
                    return Categories.EmptyList;
                }
                if (mCategories.CategoriesMap.ContainsKey(subKey) == false)
                {
                    return Categories.EmptyList;
                }
                return mCategories.CategoriesMap[subKey];
            }

            public string ToJsonString()
            {
                // Serializes the rows in the dictionary's Values order.
                return ToJsonString(mTableRows.Values);
            }

            /// <summary>
            /// Writes {"Column":[names],"Value":[[cells],...]}, taking the column names from the
            /// first row; no rows gives {"Column":[],"Value":[]}. ParserData reads the same shape
            /// back, converting each string cell with ToProperty.
            /// </summary>
            public static string ToJsonString(IEnumerable<TableRow> tableRows)
            {
                string column = "";
                string json = "";

                foreach (TableRow table in tableRows)
                {
                    if (column == "")
                    {
                        column = table.GetColumnJsonString();
                    }
                    if (json == "")
                    {
                        json = table.ToJsonString();
                    }
                    else
                    {
                        json = json + "," + table.ToJsonString();
                    }
                }
                return "{\"Column\":[" + column + "],\"Value\":[" + json + "]}";
            }

            public delegate bool OnVerifyTableEditFunPtr(MessageType action, TableRow row);
            /// <summary>
            /// Veto hook for insert, update and delete before they are logged: false logs a warning
            /// and drops the edit, and null allows every edit.
            /// </summary>
            public OnVerifyTableEditFunPtr OnVerifyTableEdit = null;

            /// <summary>
            /// Looks up a Text resource named by TableSource or by Name. A missing resource or one
            /// that is not a TextAsset does nothing, leaving SelectRows and the loaded state
            /// unchanged.
            /// </summary>
            public void LoadFromTextAsset()
            {
                UnityEngine.Object asset;
                if (TableSource == null)
                {
                    asset = ResourceGroupService.Instance.LoadResource(
                    ResourceGroupService.ResourceGroup.Text, Name, null);
                }
                else
                {
                    asset = ResourceGroupService.Instance.LoadResource(
                   ResourceGroupService.ResourceGroup.Text, TableSource, null);
                }

                if (asset != null && asset.GetType() == typeof(TextAsset))
                {
                    TextAsset ta = (TextAsset)asset;
                    ParserData(ta.text);
                }
            }

            /// <summary>
            /// Decodes the text, builds one row per Value array and fills fields by position
            /// against the Column names, then stores the rows through LoadFinish. Example: columns
            /// ["Id","Name"] and row ["1","a"] set Id from "1" and Name from "a". Text without a
            /// Column entry still reaches LoadFinish with an empty list, which empties the table
            /// while IsAutoClear is true.
            /// </summary>
            public void ParserData(string text)
            {
                SelectRows.Clear();

                System.Collections.Hashtable json = (System.Collections.Hashtable)CyterixJson.JSON.JsonDecode(text);

                if (json != null && json.Contains("Column"))
                {
                    System.Collections.ArrayList columns = (System.Collections.ArrayList)json["Column"];
                    if (columns != null && columns.Count > 0)
                    {
                        System.Collections.ArrayList rows = (System.Collections.ArrayList)json["Value"];

                        foreach (System.Collections.ArrayList row in rows)
                        {
                            TableRow tableRow = CreateTableRow();

                            int cell = 0;

                            foreach (string eachCol in columns)
                            {
                                FieldInfo fi = tableRow.GetType().GetField(eachCol, PublicFlag);
                                if (fi != null)
                                {
                                    fi.SetValue(tableRow, CyterixConvert.ToProperty(fi.FieldType,row[cell].ToString()));
                                }
                                // The cell index moves on even for columns without a field, so the
                                // remaining cells stay aligned with their names.
                                cell = cell + 1;
                            }
                            SelectRows.Add(tableRow);
                        }
                    }
                }
                LoadFinish(SelectRows);
            }

        }
    }
}
