/*
 * Shows a star rating as two images: a big-star image whose state is the number of full groups of
 * five, and a small-star image for the remainder. The pair is centred horizontally.
 */
using Cyterix;
using UnityEngine;

public class PetStarComp : CyterixComponent
{
	private const int mMaxStarCount = 5;
	
    private BaseUI				mUI;
    private Image				mStarImage;
    private Image				mBigStarImage;
	
	protected override void OnConstructor()
	{
		mUI = GetComponent<BaseUI>();
		mStarImage = (Image)mUI.GetChild("PetStar_Image");
		mBigStarImage = (Image)mUI.GetChild("PetBiGtStar_Image");
	}
	
	protected override void OnInit()
	{
		
	}
	
	public void SetStar(int star, float scale = 1f)
	{
		// Example: star 7 gives Bigstar 1 and littlestar 2, so the states are StarCount1+1 and
		// StarCount1+2.
		int Bigstar = star / mMaxStarCount;
		int littlestar = star % mMaxStarCount;
		
		mBigStarImage.PlayEffectAnimation((GuiState)((int)GuiState.StarCount1 + (Bigstar)));
		mStarImage.PlayEffectAnimation((GuiState)((int)GuiState.StarCount1 + (littlestar)));
		
		float totalWidth = (mBigStarImage.Size.x + mStarImage.Size.x) * scale;
		
		// Scale cancels here: x = -(big width + small width) / 2, so the layout centres the
		// unscaled widths.
		Vector2 position = new Vector2(-1.0f * (totalWidth / (2.0f * scale)), mBigStarImage.Pos.y);
		mBigStarImage.Pos = position;
		position.x += mBigStarImage.Size.x;
		position.y = mStarImage.Pos.y;
		mStarImage.Pos = position;
	}
	
	public void ShowOrHide(bool isShow)
	{
		mUI.IsVisible = isShow;
	}
}
