/*
 * Wraps one entry of a list box. It holds the entry's index, its UI and its owning list box, and
 * forwards refresh and execute requests to delegates that the owner or caller assigns. A refresh
 * runs the data handler first and the after-refresh hook second.
 */
namespace Cyterix
{
    using UnityEngine;

    public class ListItem : CyterixComponent
    {
        public int Index
        {
            get { return mIndex; }
            set { mIndex = value; }
        }

        public BaseUI ItemUI
        {
            get { return mItemUI; }
            set { mItemUI = value; }
        }

        /// <summary>
        /// 리스트를 새로 갱신할때 호출됨.
        /// </summary>
        public OnRefreshDataFunPtr OnRefreshData;
        public delegate void OnRefreshDataFunPtr(System.Object userData);

        /// <summary>
        /// Runs OnRefreshData with the caller's data, or logs an info message if no handler is set.
        /// It then calls AfterRefreshData in either case, so the after hook fires even when no data
        /// handler exists.
        /// </summary>
        public void RefreshData(System.Object userData)
        {
            if (OnRefreshData != null)
            {
                OnRefreshData(userData);
            }
            else
            {
                CyterixDebug.Log(CyterixDebug.Type.Info, CyterixDebug.Level.Normal, "OnRefreshData is null");
            }

            if (AfterRefreshData != null)
            {
                AfterRefreshData(this);
            }
        }

        public AfterRefreshDataFunPtr AfterRefreshData;
        public delegate void AfterRefreshDataFunPtr(ListItem item);

        public OnItemExecuteFunPtr OnItemExecute;
        public delegate void OnItemExecuteFunPtr(ListItem item, System.Object userData);

        public void ItemExecute(System.Object userData)
        {
            if (OnItemExecute != null)
            {
                OnItemExecute(this, userData);
            }
        }

        public ListBox ParentListBox
        {
            get { return mListBox; }
            set { mListBox = value; }
        }

        private int mIndex = -1;
        private BaseUI mItemUI;
        private ListBox mListBox; //리스트를 오너
    }
} // namespace Cyterix
