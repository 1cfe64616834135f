/*
 * Lays out a nine-piece frame from the child images bg_0 to bg_8, all set to the TransparentLayer
 * custom property. bg_0 gives the corner size, and the panel size minus two corners gives the
 * middle span that sizes the edges and centre. Pieces 1 to 5 are placed with AnimOppositePos and
 * pieces 6 to 8 with Pos.
 */
using UnityEngine;
using Cyterix;

/** 戰鬥提示面版 */
public class BattleTipBoardUIComp : Cyterix.CyterixComponent
{
	private BaseUI mUI;
	private Image[] mBackgrounds = null;


	private int mTargetTransparentLayer = 0;

	protected override void OnConstructor()
	{
		mUI = GetComponent<BaseUI>();
		mTargetTransparentLayer = mUI.GetCustomProperty<int>("TransparentLayer");
		mBackgrounds = new Image[9];
		//尋找組件
		for (int i = 0; i < mBackgrounds.Length; i++)
		{
			mBackgrounds[i] = mUI.GetChild("bg_" + i) as Image;
		}

		Vector2 ui_Size = mUI.Size;
		//設置背景層
		for (int i = 0; i < mBackgrounds.Length; i++)
		{
			mBackgrounds[i].TransparentLayer = mTargetTransparentLayer;
		}


		Vector2 bg0Size = mBackgrounds[0].Size;

		Vector2 bgSize = Vector2.zero;

		// Example: a 200x100 panel with a 20x10 corner gives a 160x80 middle span.
		bgSize = ui_Size - 2 * bg0Size;

		Vector2 bgPos = Vector2.zero;
		Vector2 bgOppPos = Vector2.zero;


		bgPos.x = bg0Size.x;
		bgOppPos.x = bgSize.x;
		bgOppPos.y = bg0Size.y;

		// In the example bg_1 sits at (20,0) with size 160x10; bg_2 goes to (180,0) and keeps its
		// own size.
		mBackgrounds[1].AnimOppositePos = bgPos;
		mBackgrounds[1].Size = bgOppPos;

		bgPos.x += bgSize.x;

		mBackgrounds[2].AnimOppositePos = bgPos;

		bgPos.x = 0;
		bgPos.y = bg0Size.y;

		bgOppPos.x = bg0Size.x;
		bgOppPos.y = bgSize.y;

		// Middle row: bg_3 at (0,10) sized 20x80, bg_4 at (20,10) sized 160x80, bg_5 at (180,10)
		// sized 20x80.
		mBackgrounds[3].AnimOppositePos = bgPos;
		mBackgrounds[3].Size = bgOppPos;

		bgPos.x += bg0Size.x;

		bgOppPos = bgSize;

		mBackgrounds[4].AnimOppositePos = bgPos;
		mBackgrounds[4].Size = bgOppPos;

		bgPos.x += bgSize.x;

		bgOppPos.x = bg0Size.x;

		mBackgrounds[5].AnimOppositePos = bgPos;
		mBackgrounds[5].Size = bgOppPos;

		bgPos.x = 0;
		// Bottom row starts at y = 10 + 80 = 90, so bg_6, bg_7 and bg_8 land at x 0, 20 and 180.
		bgPos.y = bg0Size.y + bgSize.y;

		bgOppPos = bg0Size;
		mBackgrounds[6].Size = bg0Size;
		mBackgrounds[6].Pos = bgPos;

		bgPos.x = bg0Size.x;
		bgOppPos.x = bgSize.x;

		mBackgrounds[7].Size = bgOppPos;
		mBackgrounds[7].Pos = bgPos;

		bgPos.x += bgSize.x;
		bgOppPos = bg0Size;

		mBackgrounds[8].Size = bg0Size;
		mBackgrounds[8].Pos = bgPos;

		mUI.IsVisible = true;
	}

	protected override void OnInit()
	{
	}
	public void SetContent()
	{
	}
}
