/*
 * Builds a framed panel from nine Image widgets in a 3×3 grid: indices 0, 2, 6 and 8 are the
 * corners, 1, 3, 5 and 7 the edges, and 4 the centre. OnConstructor creates the tiles. The bulk
 * setters and per-tile properties configure them, and OnInit and OnSizeChanged place them so the
 * corners sit at the panel's corners while the edges and centre stretch between them.
 * PuzzlePanelType decides which texture names SetAllTextureName assigns and which layout routine
 * runs; the ThreePuzzles layout rotates edge tiles so one edge texture can cover every side. The
 * panel can also size itself to an EditText's text mesh plus SizeOffset.
 */
using UnityEngine;
using System;
namespace Cyterix
{
	public class PuzzlePanel : BaseUI
	{
		/// <summary>
		/// Selects how many distinct textures SetAllTextureName spreads over the nine tiles and,
		/// for ThreePuzzles, a separate layout routine.
		/// </summary>
		public enum PuzzlePanelChangeTpye
		{
			TwoPuzzles,
			ThreePuzzles,
			NinePuzzles,
		}

		/// <summary>
		/// Holds the nine tiles in row order (top row 0–2, middle 3–5, bottom 6–8); every member
		/// indexes 0..8 directly, so the list must keep exactly nine entries.
		/// </summary>
		private CyterixSTL.List<Image> mImageList;
		/// <summary>
		/// Read at call time by SetAllTextureName, OnInit and OnSizeChanged, so it has to be set
		/// before those run to take effect.
		/// </summary>
		private PuzzlePanelChangeTpye mPuzzlePanelType = PuzzlePanelChangeTpye.NinePuzzles;
		public PuzzlePanelChangeTpye PuzzlePanelType {
			get{ return mPuzzlePanelType;}
			set{ mPuzzlePanelType = value;}
		}
		private string mShaderName = "Default";
		private int mTransparentLayer;
		private Vector2 mSizeOffset;
		/// <summary>
		/// False until RefreshThreeImagePos has run once; after that, tile 3's Size already holds
		/// its rotated length and thickness.
		/// </summary>
		private bool mIsThreeLaidOut = false;

		protected override void OnConstructor()
		{
			base.OnConstructor();

			// The tiles must exist before any setter below runs, since those setters index or
			// iterate mImageList without checking it.
			CreatePuzzleImage();
		}
		void CreatePuzzleImage()
		{
			mImageList = new CyterixSTL.List<Image>();
			for(int i=0;i<9;i++)
			{ 
				// Produces names "00_Image" through "08_Image", parented to this panel; the cast
				// expects CreateWidget to return an Image for typeof(Image).
				Image image = (Image)InstanceService<GuiService>.Instance.CreateWidget(typeof(Image), "0"+i+"_Image",this);
				mImageList.Add(image);
			}
		}
		public string ShaderName 
		{ 
			get
			{
				return mShaderName;
			}
			// Stores the name and pushes it to all nine tiles, so the list must already exist when
			// this is set.
			set
			{
				mShaderName = value;

				foreach(Image image in mImageList)
				{
					image.ShaderName = value;
				}
			}
		}
		public int TransparentLayer 
		{
			get {
				return mTransparentLayer;
			}
			// Like ShaderName, the value is kept and copied onto every tile at once.
			set {
				mTransparentLayer = value;
				foreach(Image image in mImageList)
				{
					image.TransparentLayer = value;
				}
			}
		}
		/// <summary>
		/// Write-only; builds each tile's texture name from a prefix. With prefix "btn" in
		/// TwoPuzzles mode, the corners get "btn00" and the other five tiles "btn01"; in
		/// NinePuzzles mode the tiles get "btn00".."btn08".
		/// </summary>
		public string SetAllTextureName
		{ 
			set
			{
				// One corner texture serves all four corners: tile 0 keeps it upright, while tiles
				// 2, 6 and 8 turn it 270, 90 and 180 degrees. Edges and centre share the "01"
				// texture.
				if(PuzzlePanelType == PuzzlePanelChangeTpye.TwoPuzzles)
				{
					mImageList[0].TextureName = value + "00";
					mImageList[1].TextureName = value + "01";
					mImageList[2].TextureName = value + "00";
					mImageList[2].Rotation = new Vector3(0,0,270);
					mImageList[3].TextureName = value + "01";
					mImageList[4].TextureName = value + "01";
					mImageList[5].TextureName = value + "01";
					mImageList[6].TextureName = value + "00";
					mImageList[6].Rotation = new Vector3(0,0,90);
					mImageList[7].TextureName = value + "01";
					mImageList[8].TextureName = value + "00";

					mImageList[8].Rotation = new Vector3(0,0,180);
				}
				else if(PuzzlePanelType == PuzzlePanelChangeTpye.ThreePuzzles)
				{
					// Same corner handling as TwoPuzzles, but the centre tile 4 gets its own "02"
					// texture. The edges keep the "01" name; RefreshThreeImagePos supplies their
					// rotations.
					mImageList[0].TextureName = value + "00";
					mImageList[1].TextureName = value + "01";
					mImageList[2].TextureName = value + "00";
					mImageList[2].Rotation = new Vector3(0,0,270);
					mImageList[3].TextureName = value + "01";
					mImageList[4].TextureName = value + "02";
					mImageList[5].TextureName = value + "01";
					mImageList[6].TextureName = value + "00";
					mImageList[6].Rotation = new Vector3(0,0,90);
					mImageList[7].TextureName = value + "01";
					mImageList[8].TextureName = value + "00";

					mImageList[8].Rotation = new Vector3(0,0,180);
				}
				else
				{
					// The nine-texture branch sets no rotation, so each tile keeps whatever
					// rotation it already had.
					for(int i=0;i<9;i++)
					{ 
						mImageList[i].TextureName = value+"0"+i;
					}
				}
			}
		}
		/// <summary>
		/// Gives every tile the same size. The next layout pass then recomputes the edge and centre
		/// sizes from the corner sizes, so this mainly sets the corner dimensions.
		/// </summary>
		public Vector2 SetAllSize
		{ 
			set
			{
				for(int i=0;i<9;i++)
				{ 
					mImageList[i].Size = value;
				}
			}
		}
		/// <summary>
		/// Write-only bulk setters: each writes the same value to all nine tiles in index order.
		/// </summary>
		public Vector2 SetAllNormalUV
		{ 
			set
			{
				for(int i=0;i<9;i++)
				{ 
					mImageList[i].NormalUV = value;
				}
			}
		}
		public Vector2 SetAllUVDimensions
		{ 
			set
			{
				for(int i=0;i<9;i++)
				{ 
					mImageList[i].UVDimensions = value;
				}
			}
		}
		public Color SetAllColor
		{ 
			set
			{
				for(int i=0;i<9;i++)
				{ 
					mImageList[i].Color = value;
				}
			}
		}
		#region Image 属性

		/// <summary>
		/// Each ImageXxx property forwards to one tile. The getter returns "" or a zero vector when
		/// that entry is null; only the entry is checked, so the list itself must already exist.
		/// </summary>
		public string ImageOneName
		{
			get
			{
				if(mImageList[0] != null)
					return mImageList[0].TextureName;
				return "";
			}
			set
			{
				if(mImageList[0] != null)
					mImageList[0].TextureName = value;
			}
		}
		public Vector2 ImageOneSize
		{
			get
			{
				if(mImageList[0] != null)
					return mImageList[0].Size;
				else
					return Vector2.zero;
			}
			set
			{
				if(mImageList[0] != null)
					mImageList[0].Size = value;
			}
		}
		public Vector2 ImageOneNormalUV
		{
			get
			{
				if(mImageList[0] != null)
					return mImageList[0].NormalUV;
				else
					return Vector2.zero;
			}
			set
			{
				if(mImageList[0] != null)
					mImageList[0].NormalUV = value;
			}
		}
		public Vector2 ImageOneUVDimensions
		{
			get
			{
				if(mImageList[0] != null)
					return mImageList[0].UVDimensions;
				else
					return Vector2.zero;
			}
			set
			{
				if(mImageList[0] != null)
					mImageList[0].UVDimensions = value;
			}
		}
		public Vector3 ImageOneRotation
		{
			get
			{
				if(mImageList[0] != null)
					return mImageList[0].Rotation;
				else
					return Vector3.zero;
			}
			set
			{
				if(mImageList[0] != null)
					mImageList[0].Rotation = value;
			}
		}
		public string ImageTwoName
		{
			get
			{
				if(mImageList[1] != null)
					return mImageList[1].TextureName;
				return "";
			}
			set
			{
				if(mImageList[1] != null)
					mImageList[1].TextureName = value;
			}
		}
		public Vector2 ImageTwoSize
		{
			get
			{
				if(mImageList[1] != null)
					return mImageList[1].Size;
				else
					return Vector2.zero;
			}
			set
			{
				if(mImageList[1] != null)
					mImageList[1].Size = value;
			}
		}
		public Vector2 ImageTwoNormalUV
		{
			get
			{
				if(mImageList[1] != null)
					return mImageList[1].NormalUV;
				else
					return Vector2.zero;
			}
			set
			{
				if(mImageList[1] != null)
					mImageList[1].NormalUV = value;
			}
		}
		public Vector2 ImageTwoUVDimensions
		{
			get
			{
				if(mImageList[1] != null)
					return mImageList[1].UVDimensions;
				else
					return Vector2.zero;
			}
			set
			{
				if(mImageList[1] != null)
					mImageList[1].UVDimensions = value;
			}
		}
		public Vector3 ImageTwoRotation
		{
			get
			{
				if(mImageList[1] != null)
					return mImageList[1].Rotation;
				else
					return Vector3.zero;
			}
			set
			{
				if(mImageList[1] != null)
					mImageList[1].Rotation = value;
			}
		}
		public string ImageThreeName
		{
			get
			{
				if(mImageList[2] != null)
					return mImageList[2].TextureName;
				return "";
			}
			set
			{
				if(mImageList[2] != null)
					mImageList[2].TextureName = value;
			}
		}
		public Vector2 ImageThreeSize
		{
			get
			{
				if(mImageList[2] != null)
					return mImageList[2].Size;
				else
					return Vector2.zero;
			}
			set
			{
				if(mImageList[2] != null)
					mImageList[2].Size = value;
			}
		}
		public Vector2 ImageThreeNormalUV
		{
			get
			{
				if(mImageList[2] != null)
					return mImageList[2].NormalUV;
				else
					return Vector2.zero;
			}
			set
			{
				if(mImageList[2] != null)
					mImageList[2].NormalUV = value;
			}
		}
		public Vector2 ImageThreeUVDimensions
		{
			get
			{
				if(mImageList[2] != null)
					return mImageList[2].UVDimensions;
				else
					return Vector2.zero;
			}
			set
			{
				if(mImageList[2] != null)
					mImageList[2].UVDimensions = value;
			}
		}
		public Vector3 ImageThreeRotation
		{
			get
			{
				if(mImageList[2] != null)
					return mImageList[2].Rotation;
				else
					return Vector3.zero;
			}
			set
			{
				if(mImageList[2] != null)
					mImageList[2].Rotation = value;
			}
		}
		public string ImageFourName
		{
			get
			{
				if(mImageList[3] != null)
					return mImageList[3].TextureName;
				return "";
			}
			set
			{
				if(mImageList[3] != null)
					mImageList[3].TextureName = value;
			}
		}
		public Vector2 ImageFourSize
		{
			get
			{
				if(mImageList[3] != null)
					return mImageList[3].Size;
				else
					return Vector2.zero;
			}
			set
			{
				if(mImageList[3] != null)
					mImageList[3].Size = value;
			}
		}
		public Vector2 ImageFourNormalUV
		{
			get
			{
				if(mImageList[3] != null)
					return mImageList[3].NormalUV;
				else
					return Vector2.zero;
			}
			set
			{
				if(mImageList[3] != null)
					mImageList[3].NormalUV = value;
			}
		}
		public Vector2 ImageFourUVDimensions
		{
			get
			{
				if(mImageList[3] != null)
					return mImageList[3].UVDimensions;
				else
					return Vector2.zero;
			}
			set
			{
				if(mImageList[3] != null)
					mImageList[3].UVDimensions = value;
			}
		}
		public Vector3 ImageFourRotation
		{
			get
			{
				if(mImageList[3] != null)
					return mImageList[3].Rotation;
				else
					return Vector3.zero;
			}
			set
			{
				if(mImageList[3] != null)
					mImageList[3].Rotation = value;
			}
		}
		/// <summary>
		/// Index 4 is the centre tile, whose size the layout routines recompute from tile 1's width
		/// and tile 3's length.
		/// </summary>
		public string ImageFiveName
		{
			get
			{
				if(mImageList[4] != null)
					return mImageList[4].TextureName;
				return "";
			}
			set
			{
				if(mImageList[4] != null)
					mImageList[4].TextureName = value;
			}
		}
		public Vector2 ImageFiveSize
		{
			get
			{
				if(mImageList[4] != null)
					return mImageList[4].Size;
				else
					return Vector2.zero;
			}
			set
			{
				if(mImageList[4] != null)
					mImageList[4].Size = value;
			}
		}
		public Vector2 ImageFiveNormalUV
		{
			get
			{
				if(mImageList[4] != null)
					return mImageList[4].NormalUV;
				else
					return Vector2.zero;
			}
			set
			{
				if(mImageList[4] != null)
					mImageList[4].NormalUV = value;
			}
		}
		public Vector2 ImageFiveUVDimensions
		{
			get
			{
				if(mImageList[4] != null)
					return mImageList[4].UVDimensions;
				else
					return Vector2.zero;
			}
			set
			{
				if(mImageList[4] != null)
					mImageList[4].UVDimensions = value;
			}
		}
		public Vector3 ImageFiveRotation
		{
			get
			{
				if(mImageList[4] != null)
					return mImageList[4].Rotation;
				else
					return Vector3.zero;
			}
			set
			{
				if(mImageList[4] != null)
					mImageList[4].Rotation = value;
			}
		}
		public string ImageSixName
		{
			get
			{
				if(mImageList[5] != null)
					return mImageList[5].TextureName;
				return "";
			}
			set
			{
				if(mImageList[5] != null)
					mImageList[5].TextureName = value;
			}
		}
		public Vector2 ImageSixSize
		{
			get
			{
				if(mImageList[5] != null)
					return mImageList[5].Size;
				else
					return Vector2.zero;
			}
			set
			{
				if(mImageList[5] != null)
					mImageList[5].Size = value;
			}
		}
		public Vector2 ImageSixNormalUV
		{
			get
			{
				if(mImageList[5] != null)
					return mImageList[5].NormalUV;
				else
					return Vector2.zero;
			}
			set
			{
				if(mImageList[5] != null)
					mImageList[5].NormalUV = value;
			}
		}
		public Vector2 ImageSixUVDimensions
		{
			get
			{
				if(mImageList[5] != null)
					return mImageList[5].UVDimensions;
				else
					return Vector2.zero;
			}
			set
			{
				if(mImageList[5] != null)
					mImageList[5].UVDimensions = value;
			}
		}
		public Vector3 ImageSixRotation
		{
			get
			{
				if(mImageList[5] != null)
					return mImageList[5].Rotation;
				else
					return Vector3.zero;
			}
			set
			{
				if(mImageList[5] != null)
					mImageList[5].Rotation = value;
			}
		}
		public string ImageSevenName
		{
			get
			{
				if(mImageList[6] != null)
					return mImageList[6].TextureName;
				return "";
			}
			set
			{
				if(mImageList[6] != null)
					mImageList[6].TextureName = value;
			}
		}
		public Vector2 ImageSevenSize
		{
			get
			{
				if(mImageList[6] != null)
					return mImageList[6].Size;
				else
					return Vector2.zero;
			}
			set
			{
				if(mImageList[6] != null)
					mImageList[6].Size = value;
			}
		}
		public Vector2 ImageSevenNormalUV
		{
			get
			{
				if(mImageList[6] != null)
					return mImageList[6].NormalUV;
				else
					return Vector2.zero;
			}
			set
			{
				if(mImageList[6] != null)
					mImageList[6].NormalUV = value;
			}
		}
		public Vector2 ImageSevenUVDimensions
		{
			get
			{
				if(mImageList[6] != null)
					return mImageList[6].UVDimensions;
				else
					return Vector2.zero;
			}
			set
			{
				if(mImageList[6] != null)
					mImageList[6].UVDimensions = value;
			}
		}
		public Vector3 ImageSevenRotation
		{
			get
			{
				if(mImageList[6] != null)
					return mImageList[6].Rotation;
				else
					return Vector3.zero;
			}
			set
			{
				if(mImageList[6] != null)
					mImageList[6].Rotation = value;
			}
		}
		public string ImageEightName
		{
			get
			{
				if(mImageList[7] != null)
					return mImageList[7].TextureName;
				return "";
			}
			set
			{
				if(mImageList[7] != null)
					mImageList[7].TextureName = value;
			}
		}
		public Vector2 ImageEightSize
		{
			get
			{
				if(mImageList[7] != null)
					return mImageList[7].Size;
				else
					return Vector2.zero;
			}
			set
			{
				if(mImageList[7] != null)
					mImageList[7].Size = value;
			}
		}
		public Vector2 ImageEightNormalUV
		{
			get
			{
				if(mImageList[7] != null)
					return mImageList[7].NormalUV;
				else
					return Vector2.zero;
			}
			set
			{
				if(mImageList[7] != null)
					mImageList[7].NormalUV = value;
			}
		}
		public Vector2 ImageEightUVDimensions
		{
			get
			{
				if(mImageList[7] != null)
					return mImageList[7].UVDimensions;
				else
					return Vector2.zero;
			}
			set
			{
				if(mImageList[7] != null)
					mImageList[7].UVDimensions = value;
			}
		}
		public Vector3 ImageEightRotation
		{
			get
			{
				if(mImageList[7] != null)
					return mImageList[7].Rotation;
				else
					return Vector3.zero;
			}
			set
			{
				if(mImageList[7] != null)
					mImageList[7].Rotation = value;
			}
		}
		/// <summary>
		/// Index 8 is the bottom-right corner; the ThreePuzzles texture setup turns it 180 degrees.
		/// </summary>
		public string ImageNineName
		{
			get
			{
				if(mImageList[8] != null)
					return mImageList[8].TextureName;
				return "";
			}
			set
			{
				if(mImageList[8] != null)
					mImageList[8].TextureName = value;
			}
		}
		public Vector2 ImageNineSize
		{
			get
			{
				if(mImageList[8] != null)
					return mImageList[8].Size;
				else
					return Vector2.zero;
			}
			set
			{
				if(mImageList[8] != null)
					mImageList[8].Size = value;
			}
		}
		public Vector2 ImageNineNormalUV
		{
			get
			{
				if(mImageList[8] != null)
					return mImageList[8].NormalUV;
				else
					return Vector2.zero;
			}
			set
			{
				if(mImageList[8] != null)
					mImageList[8].NormalUV = value;
			}
		}
		public Vector2 ImageNineUVDimensions
		{
			get
			{
				if(mImageList[8] != null)
					return mImageList[8].UVDimensions;
				else
					return Vector2.zero;
			}
			set
			{
				if(mImageList[8] != null)
					mImageList[8].UVDimensions = value;
			}
		}
		public Vector3 ImageNineRotation
		{
			get
			{
				if(mImageList[8] != null)
					return mImageList[8].Rotation;
				else
					return Vector3.zero;
			}
			set
			{
				if(mImageList[8] != null)
					mImageList[8].Rotation = value;
			}
		}
		#endregion

		/// <summary>
		/// Lays the tiles out for the current type, then writes selected UV values back through
		/// each tile's property setter.
		/// </summary>
		protected override void OnInit ()
		{
			base.OnInit ();

			if(PuzzlePanelType == PuzzlePanelChangeTpye.ThreePuzzles)
			{
				RefreshThreeImagePos();
			}
			else
			{
				RefreshImagePos();
			}

			// Each block reads a tile's current UVDimensions (and for tiles 5, 7 and 8 also
			// NormalUV) and assigns the same numbers back. Tile 4 is not touched; the NormalUV
			// reads for tiles 2, 3 and 6 are overwritten before use.
			Vector2 normalUV = Vector2.zero;
			normalUV.x = mImageList[0].UVDimensions.x;
			normalUV.y = mImageList[0].UVDimensions.y;
			mImageList[0].UVDimensions = normalUV;

			normalUV.x = mImageList[1].UVDimensions.x;
			normalUV.y = mImageList[1].UVDimensions.y;
			mImageList[1].UVDimensions = normalUV;

			normalUV.x = mImageList[2].NormalUV.x;
			normalUV.y = mImageList[2].NormalUV.y;
			normalUV.x = mImageList[2].UVDimensions.x;
			normalUV.y = mImageList[2].UVDimensions.y;
			mImageList[2].UVDimensions = normalUV;
			
			normalUV.x = mImageList[3].NormalUV.x;
			normalUV.y = mImageList[3].NormalUV.y;
			normalUV.x = mImageList[3].UVDimensions.x;
			normalUV.y = mImageList[3].UVDimensions.y;
			mImageList[3].UVDimensions = normalUV;
			
			normalUV.x = mImageList[5].NormalUV.x;
			normalUV.y = mImageList[5].NormalUV.y;
			mImageList[5].NormalUV = normalUV;
			
			normalUV.x = mImageList[5].UVDimensions.x;
			normalUV.y = mImageList[5].UVDimensions.y;
			mImageList[5].UVDimensions = normalUV;
			
			normalUV.x = mImageList[6].NormalUV.x;
			normalUV.y = mImageList[6].NormalUV.y;
			normalUV.x = mImageList[6].UVDimensions.x;
			normalUV.y = mImageList[6].UVDimensions.y;
			mImageList[6].UVDimensions = normalUV;
			
			normalUV.x = mImageList[7].NormalUV.x;
			normalUV.y = mImageList[7].NormalUV.y;
			mImageList[7].NormalUV = normalUV;
			
			normalUV.x = mImageList[7].UVDimensions.x;
			normalUV.y = mImageList[7].UVDimensions.y;
			mImageList[7].UVDimensions = normalUV;

			normalUV.x = mImageList[8].NormalUV.x;
			normalUV.y = mImageList[8].NormalUV.y;
			mImageList[8].NormalUV = normalUV;
			
			normalUV.x = mImageList[8].UVDimensions.x;
			normalUV.y = mImageList[8].UVDimensions.y;
			mImageList[8].UVDimensions = normalUV;
		}
		/// <summary>
		/// Reruns the same layout choice as OnInit, so corner sizes set earlier are kept and only
		/// the stretched tiles change.
		/// </summary>
		protected override void OnSizeChanged ()
		{
			if(PuzzlePanelType == PuzzlePanelChangeTpye.ThreePuzzles)
			{
				RefreshThreeImagePos();
			}
			else
			{
				RefreshImagePos();
			}
		}

		/// <summary>
		/// Lays the tiles out for the ThreePuzzles mode. Each edge is sized as a horizontal strip
		/// and then rotated. The order matters: tile 1's width feeds tiles 4 and 7, tile 3's size
		/// feeds tiles 4 and 5, and tile 6's position feeds tile 7.
		/// </summary>
		private void RefreshThreeImagePos()
		{
			// 1
			Vector2 pos = Vector2.zero;
			mImageList[0].Pos = pos;
			pos.x = pos.x + mImageList[0].Size.x;
			pos.y = 0;
			mImageList[1].Pos = pos;
			// Top edge width is the panel width minus both top corners, without rounding; panel
			// 100 wide with 10-wide corners gives 80.
			pos.x = Size.x - mImageList[0].Size.x - mImageList[2].Size.x;
			pos.y = mImageList[1].Size.y;
			mImageList[1].Size = pos;
			// 2
			pos.x = Size.x - mImageList[2].Size.x;
			pos.y = 0;
			mImageList[2].Pos = pos;
			// 3
			// The first layout swaps tile 3's sides; a later one, after a size change, reads the
			// edge thickness from the swapped height.
			pos.y  = mIsThreeLaidOut ? mImageList[3].Size.y : mImageList[3].Size.x;
			mIsThreeLaidOut = true;
			// Tile 3's length (x) is the panel height minus the top-left and bottom-left corner
			// heights, e.g. 60 − 10 − 10 = 40, with thickness t taken into y.
			pos.x = Size.y - mImageList[0].Size.y - mImageList[6].Size.y;
			mImageList[3].Size = pos;
			// With length 40 and thickness 10 this gives position (−15, 25), which offsets the
			// strip for its 90-degree rotation.
			pos.x = -mImageList[3].Size.x/2 + mImageList[3].Size.y / 2;
			pos.y = (mImageList[3].Size.x + mImageList[3].Size.y) / 2;
			mImageList[3].Pos = pos;
			mImageList[3].Rotation = new Vector3(0,0,90);
			// 4
			pos.x = mImageList[0].Size.x;
			pos.y = mImageList[0].Size.y;
			mImageList[4].Pos = pos;
			pos.x = mImageList[1].Size.x;
			pos.y = mImageList[3].Size.x;
			mImageList[4].Size = pos;
			// 5
			pos.x = mImageList[3].Size.x;
			pos.y = mImageList[3].Size.y;
			mImageList[5].Size = pos;
			// The right edge reuses tile 3's size and vertical position and shifts tile 3's x
			// offset by the top-right corner's x; with the numbers above, 90 + (−15) = 75.
			pos.x = mImageList[2].Pos.x + mImageList[3].Pos.x;
			pos.y = mImageList[3].Pos.y;
			mImageList[5].Pos = pos;
			// The −90 rotation is applied only while the rotation is still zero, so any rotation
			// set earlier is kept.
			if(mImageList[5].Rotation == Vector3.zero)
			mImageList[5].Rotation = new Vector3(0,0,-90);
			// 6
			pos.x = 0;
			pos.y = Size.y - mImageList[6].Size.y;
			mImageList[6].Pos = pos;
			// 7
			pos.x = mImageList[1].Pos.x;
			pos.y = mImageList[6].Pos.y;
			mImageList[7].Pos = pos;
			pos.x = mImageList[1].Size.x;
			pos.y = mImageList[7].Size.y;
			mImageList[7].Size = pos;
			// The bottom edge gets its 180 turn under the same only-if-zero rule as tile 5.
			if(mImageList[7].Rotation == Vector3.zero)
			mImageList[7].Rotation = new Vector3(0,0,180);
			// 8
			pos.x = Size.x - mImageList[8].Size.x;
			pos.y = Size.y - mImageList[8].Size.y;
			mImageList[8].Pos = pos;
		}

		/// <summary>
		/// Lays out an unrotated grid. Example: panel (100, 60) with 10×10 corners gives top edge
		/// (10,0) sized 80 wide, left edge (0,10) sized 40 high, centre (10,10) sized 80×40, bottom
		/// row at y = 50, and the right column at x = 90.
		/// </summary>
		private void RefreshImagePos()
		{
			// 1
			Vector2 pos = Vector2.zero;
			mImageList[0].Pos = pos;
			pos.x = pos.x + mImageList[0].Size.x;
			pos.y = 0;
			mImageList[1].Pos = pos;
			// The stretched width is floored to a whole number; a panel 100.5 wide with 10-wide
			// corners gives 80, not 80.5.
			pos.x = (int)System.Math.Floor(Size.x - mImageList[0].Size.x - mImageList[2].Size.x);
			pos.y = mImageList[1].Size.y;
			mImageList[1].Size = pos;
			// 2
			pos.x = mImageList[0].Size.x +  mImageList[1].Size.x;
			pos.y = 0;
			mImageList[2].Pos = pos;
			// 3
			pos.x = 0;
			pos.y = mImageList[0].Size.y;
			mImageList[3].Pos = pos;
			pos.x = mImageList[3].Size.x;
			// The left edge height is the panel height minus the top-left and bottom-left corner
			// heights, floored the same way.
			pos.y = (int)System.Math.Floor(Size.y - mImageList[0].Size.y - mImageList[6].Size.y);
			mImageList[3].Size = pos;
			// 4
			pos.x = mImageList[0].Size.x;
			pos.y = mImageList[0].Size.y;
			mImageList[4].Pos = pos;
			pos.x = mImageList[1].Size.x;
			pos.y = mImageList[3].Size.y;
			mImageList[4].Size = pos;
			// 5
			pos.x = mImageList[2].Pos.x;
			pos.y = mImageList[3].Pos.y;
			mImageList[5].Pos = pos;
			pos.x = mImageList[5].Size.x;
			pos.y = mImageList[3].Size.y;
			mImageList[5].Size = pos;
			// 6
			pos.x = 0;
			pos.y = mImageList[0].Size.y + mImageList[3].Size.y;
			mImageList[6].Pos = pos;
			// 7
			pos.x = mImageList[1].Pos.x;
			pos.y = mImageList[6].Pos.y;
			mImageList[7].Pos = pos;
			pos.x = mImageList[1].Size.x;
			pos.y = mImageList[7].Size.y;
			mImageList[7].Size = pos;
			// 8
			pos.x = mImageList[0].Size.x + mImageList[1].Size.x;
			// The bottom-right corner's y comes from tile 2's height plus tile 5's height, while
			// tile 6's y uses tile 0 plus tile 3; these match only when the top corners are
			// equally tall.
			pos.y = mImageList[2].Size.y + mImageList[5].Size.y;
			mImageList[8].Pos = pos;
		}
		/// <summary>
		/// Added to the dependent text mesh size in RefreshSize. It is read only when that runs, so
		/// it should be set before DependEditTextUiName to affect the first sizing.
		/// </summary>
		public Vector2 SizeOffset
		{ 
			get
			{
				return mSizeOffset;
			}
			set
			{
				mSizeOffset = value;
			}
		}

		private string mDependEditTextUiName = "";
		/// <summary>
		/// Finds the named widget among this panel's children first, then through GuiService. If it
		/// is exactly an EditText (a subclass fails the GetType check), the panel sizes itself to
		/// the text now and again on every text size change.
		/// </summary>
		public string DependEditTextUiName
		{
			get
			{
				return mDependEditTextUiName;
			}
			set
			{
				mDependEditTextUiName = value;
				BaseUI ui = GetChild(mDependEditTextUiName);
				if(ui == null)
				{
					ui = InstanceService<GuiService>.Instance.GetWidget(mDependEditTextUiName);
				}
				if(ui != null && ui.GetType() == typeof(EditText))
				{
					EditText text = (EditText)ui;
					Vector2 size = text.TextMeshSize;
					RefreshSize(size);
					// Plain assignment, so any handler previously stored in OnTextMeshSizeChanged
					// on that EditText is replaced.
					text.OnTextMeshSizeChanged = OnDependEditTextTextSizeChanged;
				}
			}
		}
		private void OnDependEditTextTextSizeChanged(Vector2 size)
		{
			RefreshSize(size);
		}
		/// <summary>
		/// Rounds each axis up after adding the offset; text mesh (37.2, 18.0) with offset (8, 4)
		/// gives (46, 22).
		/// </summary>
		private void RefreshSize(Vector2 size)
		{
			Vector2 v = new Vector2((int)System.Math.Ceiling(size.x + mSizeOffset.x),(int)System.Math.Ceiling(size.y + mSizeOffset.y));
			Size = v;
		}
	}
}
