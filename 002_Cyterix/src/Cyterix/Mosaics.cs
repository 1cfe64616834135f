/*
 * Tiles a widget's area with child Image widgets, then sets each tile's UV from step indices read
 * from a text resource. OnInit builds the grid once from Size and UVDimensions, and RefreshImageUV
 * maps the i-th step to the i-th tile in creation order. After init, a new MosaicDataFilename
 * reloads the UVs. A new TextureName is pushed to every existing tile.
 */
using System;
using UnityEngine;
using CyterixSTL;

namespace Cyterix
{
	public class Mosaics : BaseUI
	{
		private string mTextureName = "";
		private Vector2 mUVDimensions = Vector2.zero;
		private Vector2 mStartUV = Vector2.zero;
		private int mUVCols = 1;
        private int mUVMaxCount = 1;
		private string mMosaicDataFilename = "";
        private List<Image> mMosaicsImageList;

        protected override void OnConstructor()
        {
			base.OnConstructor();
			
            mMosaicsImageList = new List<Image>();
        }

		//Method for widget initialize
        protected override void OnInit()
        {
			base.OnInit();
            
			// A zero UVDimensions would divide by zero below, so no tiles are created at all.
			if (UVDimensions != Vector2.zero)
			{
				Int2 imageCount = Int2.zero;
				// For example, Size 100x50 with UVDimensions 32x32 gives ceil(3.125)=4 columns and
				// ceil(1.5625)=2 rows, so 8 tiles, with the last column and row overhanging the
				// widget.
				imageCount.x = (int)Math.Ceiling(Size.x / UVDimensions.x);
				imageCount.y = (int)Math.Ceiling(Size.y / UVDimensions.y);

				Vector3 initPos = Vector3.zero;
				for (int x=0; x<imageCount.x; x++)
				{
					// y is the inner loop, so the list is column-major: index 0 is (0,0), index 1
					// is (0,1), and so on. Step order in the data file must follow this.
					for (int y=0; y<imageCount.y; y++)
					{
						Image image = (Image)InstanceService<GuiService>.Instance.CreateWidget(typeof(Image), "mosaics_" + x + "_" + y, this);
						initPos.x = x * UVDimensions.x;
						initPos.y = y * UVDimensions.y;
						image.Pos = initPos;
						image.Size = UVDimensions;
						image.TextureName = TextureName;
						mMosaicsImageList.Add(image);	
					}
				}
			}

			if (mMosaicsImageList.Count > 0)
				InstanceService<GuiService>.Instance.SortUiDepth();

			//Refresh image uv
			RefreshImageUV();
		}

		void RefreshImageUV()
		{
			if (MosaicDataFilename == "")
				return;

			TextAsset raw;

			try
			{
				raw = (TextAsset)InstanceService<ResourceGroupService>.Instance.LoadResource(ResourceGroupService.ResourceGroup.Text, MosaicDataFilename);
			}
			catch(Exception e)
			{
				CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Warning, "filename: " + MosaicDataFilename + " " + e.Message);
				return;
			}

			if (raw == null)
			{
				CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Warning, "can't load MosaicDataFilename: " + MosaicDataFilename);
				return;
			}

			// Each parsed entry is converted with CyterixConvert.ToInt.
			ArrayList steps = ArrayList.Parse(raw.text, delegate(string v) { return CyterixConvert.ToInt(v); });
			
			for (int i=0; i<steps.Count; i++)
			{
                // Steps beyond the tile count are ignored, and tiles with no step keep their UV
                // unchanged.
                if (i >= mMosaicsImageList.Count)
                    return;

                Image image = mMosaicsImageList[i];
			    int step = (int)steps[i];

				// A step equal to UVMaxCount still passes this check.
				if (step > UVMaxCount)
				{
					CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Warning, "mosaic step " + step + " over than UVMaxCount  " + UVMaxCount);
				}
				else
				{
					Vector2 calcUV = Vector2.zero;			
					// With UVCols 4 and step 6, the column is 6%4=2 and the row is 1, so the UV is
					// StartUV plus (2*UVDimensions.x, 1*UVDimensions.y).
					calcUV.x = StartUV.x + (step % UVCols) * UVDimensions.x;
					calcUV.y = StartUV.y + (int)(step / (float)UVCols) * UVDimensions.y;

					image.NormalUV = calcUV;
				}
			}	
		}

		public string TextureName
		{
			get { return mTextureName; }
			set
			{
				mTextureName = value;

                if (mMosaicsImageList.Count > 0)
                {
                    foreach (Image image in mMosaicsImageList)
                    {
                        image.TextureName = mTextureName;
                    }
                }
			}
		}

		public Vector2 UVDimensions
		{
			get { return mUVDimensions; }
			set { mUVDimensions = value; }
		}

		public Vector2 StartUV
		{
			get { return mStartUV; }
			set { mStartUV = value; }
		}

		public int UVCols
		{
			get { return mUVCols; }
			set { mUVCols = value; }
		}

        public int UVMaxCount
        {
            get { return mUVMaxCount; }
            set { mUVMaxCount = value; }
        }

		public string MosaicDataFilename
		{
			get { return mMosaicDataFilename; }
			set 
			{
				// Setting the same name returns early, so no reload happens.
				bool isDiff = mMosaicDataFilename != value;
				if (!isDiff)
					return;

                mMosaicDataFilename = value;

                // Before init the name is only stored, and OnInit applies it.
                if (IsInited)
                    RefreshImageUV();
			}
		}
	}
}
