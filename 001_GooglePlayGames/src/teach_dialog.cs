using UnityEngine;
using System;

using Cyterix;
using static Cyterix.TableService;

public class teach_dialog : Table
{
	public teach_dialog()
	{
		// Each language loads its own dialog table, named by the language suffix.
		TableSource = "teach_dialog_" + FontService.Language;
	}


	//===============================
    // Public Method
    //===============================
    public override TableRow CreateTableRow()
    {
        return new row();
    }

    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
    public struct UnityData
    {
        public UnityData(int[] info)
        {
            // Data that is missing or has fewer than three values gives type 0 at the origin.
            if (info == null || info.Length < 3)
            {
                Type = 0;
                Pos = Vector2.zero;
            }
            else
            {
                // The table stores types starting at 1, so 1 becomes 0.
                Type = info[0] - 1;
                Pos = new Vector2(info[1], info[2]);
            }
        }

        public int Type { get; private set; }
        public Vector2 Pos { get; private set; }
    }
    
    //===============================
    // Other
    //===============================
	public class row : adv_story_map.row
    {
        public string character_pos;
        public string unit_info;
        public string mask_info;

        public row(): base()
        {
        }

        protected override void AfterParse()
        {
            // Every tutorial line uses the same portrait. The focus site values are left 1, center
            // 0 and right 2.
            string character = "adv_teach,character,001";
            switch (character_pos)
            {
                case "l":
                    character_l = character;
                    focus_site = 1;
                    break;
                case "c":
                    character_c = character;
                    focus_site = 0;
                    break;
                case "r":
                    character_r = character;
                    focus_site = 2;
                    break;
            }

            // Transitions are always cleared for tutorial dialogs.
            transitions = string.Empty;

            // A line with unit or mask data becomes a "teach" action unless the table already
            // gives an action.
            if (string.IsNullOrEmpty(extra_action_type))
            {
                if (!string.IsNullOrEmpty(unit_info) || !string.IsNullOrEmpty(mask_info))
                    extra_action_type = "teach";
            }
        }

        string[] mDialogSub;
        public string[] DialogSub
        {
            get
            {
                // An empty dialog_sub gives null, not an empty array.
                if (string.IsNullOrEmpty(dialog_sub))
                    return null;

                if (mDialogSub != null)
                    return mDialogSub;

                return mDialogSub = dialog_sub.Split(';');
            }
        }

        UnityData[] mUnitDatas;
        public UnityData[] UnitDatas
        {
            get
            {
                if (mUnitDatas != null)
                    return mUnitDatas;

                if (string.IsNullOrEmpty(unit_info))
                    return null;

                // Parsed on first access and then cached. Each entry is converted to one
                // UnityData.
                string[] data = unit_info.ToStringArray();

                if (data == null)
                    return null;

                var length = data.Length;
                mUnitDatas = new UnityData[length];

                for (int i = 0; i < length; ++i)
                    UnitDatas[i] = new UnityData(data[i].ToIntArray());

                return mUnitDatas;
            }
        }

        float[] mMaskPos;
        public float[] MaskPos
        {
            get
            {
                if (mMaskPos == null)
                {
                    SetMaskInfo();
                }

                return mMaskPos;
            }
        }

        float[] mMaskSize;
        public float[] MaskSize
        {
            get
            {
                if (mMaskSize == null)
                {
                    SetMaskInfo();
                }

                return mMaskSize;
            }
        }

        /// <summary>
        /// Both arrays are created even when the data is short, so the mask defaults to a zero
        /// position and size.
        /// </summary>
        private void SetMaskInfo()
        {
            mMaskPos = new float[2];
            mMaskSize = new float[2];

            float[] data = mask_info.ToFloatArray();

            if (data == null || data.Length < 4)
                return;

            mMaskPos[0] = data[0];
            mMaskPos[1] = data[1];
            mMaskSize[0] = data[2];
            mMaskSize[1] = data[3];
        }
    }
}
