/*
 * Shows a tooltip for one pet skill. PetSkillData must be set before SetTip; otherwise SetTip logs
 * an error and returns. SetTip writes the skill text, refreshes the tip, places it above the
 * pointer and shows it. IsVisible reads and writes the ProtoTip's visibility directly.
 */
using Cyterix;
using UnityEngine;

class SkillTipUIComp : CyterixComponent 
{
        /// <summary>
        /// Extra gap in pixels between the pointer and the tip's bottom edge.
        /// </summary>
        private const int mOffsetUpY = 5;

        private BaseUI mUI = null;
		private ProtoTip mProtoTip = null;
		EditText mTipContent_Text = null;
		private PetData mPetData;

		public bool IsVisible
		{
                set 
                { 
                		mProtoTip.IsVisible = value;
                }
                get 
                { 
                        return mProtoTip.IsVisible; 
                }
		}

		public PetData PetSkillData
		{
			set { mPetData = value; }
		}	
	
        protected override void OnConstructor( )
        {
			mProtoTip = GetComponent<ProtoTip>();	
			mTipContent_Text =  (EditText)mProtoTip.GetChild ( "TipContent_EditText");
        }
        protected override void OnCompDestroy()
        {
        }
        /// <summary>
		/// 設置技能Tip
        /// </summary>
        /// <param name="pos">滑鼠進入按鈕的座標</param>
		public void SetTip ( Vector2 pos , PetData.PetSkillType choseSkillType)
        {
        		if(mPetData == null)
				{
					CyterixDebug.Log (CyterixDebug.Type.Cyterix, CyterixDebug.Level.Error, "SkillTipUIComp => SetTip : PetData is null" );
					return;
				}
				
				mTipContent_Text.Text = mPetData.GetSkillInfo(choseSkillType);
				
				// Runs before SetTipPos, which reads the tip's size to place it.
				mProtoTip.RefreshProtoTip();
                SetTipPos(pos);
                mProtoTip.IsVisible = true;
        }
        /// <summary>
        /// 設置Tip座標
        /// </summary>
        /// <param name="pos">滑鼠進入按鈕的座標</param>
        private void SetTipPos(Vector2 pos)
        {
                // total is the tip's right edge if it were placed at the pointer's X.
                int total = (int)(pos.x + mProtoTip.Size.x);
				int currX = (int)pos.x;
                // For a pointer at (900, 400) with a tip 200 by 100 on a 960-wide UI: total is
                // 1100, which is over 960, so X becomes 960 minus ProtoTipSize.x, and Y is 400 -
                // 100 - 5 = 295.
                int currY = (int)(pos.y - mProtoTip.Size.y) - mOffsetUpY;
                int resolutionX = (int)InstanceService<SingletonService>.Instance.UIResolution.x;
                if (total > resolutionX)
                {
                        // Only X is clamped, against the width of the UI resolution.
                        currX = resolutionX - (int)mProtoTip.ProtoTipSize.x;
                }

                mProtoTip.Pos = new Vector2(currX, currY);
        }
}
