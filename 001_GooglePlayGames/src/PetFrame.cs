/*
 * Holds the UI pieces of one pet frame: grid, head and race images, plus an optional star image
 * and level text that default to null.
 */
using UnityEngine;
using Cyterix;

public struct PetFrame
{
	#region public variable

	public Image mPetHeadImage;
	public Image mRaceImage;
	public Image mGridImage;
	public Image mStarImage;
	public EditText mLvText;

	#endregion
	#region public function

	public PetFrame(Image gridImage, Image petImage, Image raceImage, Image starImage = null, EditText lvText = null)
	{
		mPetHeadImage = petImage;
		mRaceImage = raceImage;

		mGridImage = gridImage;
		mStarImage = starImage;

		mLvText = lvText;
	}

	#endregion
}
