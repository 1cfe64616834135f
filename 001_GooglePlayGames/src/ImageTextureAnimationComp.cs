/*
 * Cycles an Image through numbered frames built from its FrameName format, taking CustomValue
 * hundredths of a second for one full loop.
 */
using UnityEngine;




using Cyterix;
internal class ImageTextureAnimationComp : MonoBehaviour {
	private int mIndex = 1;
	public Image mImage;
	float mTimer = 0f;

	void Awake () {
		mImage = GetComponent<Image> ();
	}

	void Update () {
		if (mImage == null || !mImage.IsVisible || string.IsNullOrEmpty (mImage.FrameName)) {
			return;
		}

		if (mImage.FrameMaxCount == 0 || mImage.CustomValue == 0) {
			return;
		}
			
		float dt = Time.deltaTime;
		if(dt > 0.1f) dt = 0.1f;
		mTimer += dt;

		// Example: CustomValue 200 and FrameMaxCount 4 give 2 s / 4 = 0.5 s per frame. The index
		// wraps from 4 back to 1.
		if (mTimer > (float)mImage.CustomValue / 100 /mImage.FrameMaxCount) {
			mTimer = 0f;

			mIndex = mIndex + 1;
			if (mIndex > mImage.FrameMaxCount) {
				mIndex = 1;
			}
			mImage.TextureName = string.Format (mImage.FrameName, mIndex);
		}
	}
}
