/*
 * Builds a container that loads the same named layout several times as its children and keeps the
 * copies in a list for lookup by position. Each copy is named after the container plus a numeric
 * suffix. Changing the count loads only the missing copies, while changing the layout name loads
 * again from index zero. Nothing loads until both a nonzero count and a nonempty layout name are
 * set.
 */
namespace Cyterix
{
    using System.Collections.Generic;

    /// <summary>
    /// 내부에 동일 레이아웃을 반복 생성하는 레이아웃
    /// </summary>
    public class Repetitive : BaseUI
    {
        protected override void OnConstructor()
        {
            mRepetitiveList = new CyterixSTL.List<BaseUI>();

            base.OnConstructor();
        }

        public int RepetCount
        {
            get { return mRepetCount; }
            set
            {
                if (mRepetCount != value)
                {
                    // Only items beyond those already loaded are loaded, so going from 3 to 5 loads
                    // items _3 and _4. Lowering the count loads nothing.
                    int startIdx = mRepetitiveList.Count;

                    mRepetCount = value;
                    StartRepetLayout(startIdx);
                }
            }
        }

        public string RepetLayout
        {
            get { return mRepetLayout; }
            set
            {
                if (mRepetLayout != value)
                {
                    mRepetLayout = value;

                    StartRepetLayout(0);
                }
            }
        }

        /// <summary>
        /// Loads copies from startIdx up to the count and appends each one to the list. For a
        /// container named Panel with count 3 starting at 0, this gives Panel_0, Panel_1 and
        /// Panel_2. UI depth is resorted only once the component has been initialized.
        /// </summary>
        private void StartRepetLayout(int startIdx)
        {
            if (mRepetCount == 0 || mRepetLayout == "")
            {
                return;
            }

            for (int i = startIdx; i < mRepetCount; ++i)
            {
                var repetLayout = InstanceService<LayoutService>.Instance.LoadLayout(mRepetLayout, this, name + "_" + i, false, true, _GuiLayer);
                mRepetitiveList.Add(repetLayout);
            }

            if (mIsInited)
            {
                InstanceService<GuiService>.Instance.SortUiDepth();
            }
        }

        public BaseUI GetRepetitiveItem(int index)
        {
            if (index < mRepetitiveList.Count)
            {
                return mRepetitiveList[index];
            }
            else
                return null;
        }

        public IEnumerable<BaseUI> RepetitiveList
        {
            get { return mRepetitiveList; }
        }

        private CyterixSTL.List<BaseUI> mRepetitiveList; //반복 레이아웃 리스트
        private int mRepetCount = 0; //반복할 개수
        private string mRepetLayout = ""; //반복할 레이아웃 명
    }
}
