using UnityEngine;

namespace Cyterix
{
    /// <summary>
    /// The sprite quad of an Image: where it sits (Location is its centre), its size, scale,
    /// rotation and tint, which part of the batch texture it shows (UV and UVDimensions, with a
    /// mask part when the batch has one), and a frame animation that steps AnimUV through a grid of
    /// AnimCols columns.
    /// </summary>
    public class GUIQuadObj : MonoBehaviour
    {
        public enum FrameMode
        {
            Stop,
            ForwardOneShot,
            ForwardLoop,
            BackwardOneShot,
            BackwardLoop,
            Bounce,
        }

        public enum ColliderType
        {
            None,
            Box,
        }

        #region Fields

        private GUIQuadMgr mQuadManager;
        private Vector2 mUV = Vector2.zero;
        private Vector2 mUVDimensions = Vector2.zero;
        private Vector2 mMaskUV = Vector2.zero;
        private Vector2 mMaskUVDimensions = Vector2.zero;
        private Vector2 mAnimUV = Vector2.zero;
        private Vector2 mLocation = Vector2.zero;
        private Vector2 mSize = Vector2.zero;
        private Vector2 mScale = Vector2.one;
        private Vector3 mRotation = Vector3.zero;
        private Color mTint = Color.white;
        private bool mVisible = true;
        private bool mIsAutoSetUVDimensions = true;
        private bool mIsVerticalReverse = false;
        private bool mIsHorizontalReverse = false;
        private bool mIsUVRotated = false;
        private ColliderType mCollider = ColliderType.None;
        private int mAnimCols = 1;
        private int mAnimMaxFrames = 1;

        // Frame animation: the current frame runs from mStartFrame to mEndFrame at mFrameRate
        // frames a second.
        private FrameMode mFrameMode = FrameMode.Stop;
        private int mStartFrame;
        private int mEndFrame;
        private int mFrame;
        private int mStep = 1;
        private float mFrameRate;
        private float mFrameTime;

        #endregion

        #region Properties

        public GUIQuadMgr QuadManager { get { return mQuadManager; } }
        public Vector2 UV { get { return mUV; } set { mUV = value; } }
        public Vector2 UVDimensions { get { return mUVDimensions; } set { mUVDimensions = value; } }
        public Vector2 MaskUV { get { return mMaskUV; } set { mMaskUV = value; } }
        public Vector2 MaskUVDimensions { get { return mMaskUVDimensions; } set { mMaskUVDimensions = value; } }
        public Vector2 AnimUV { get { return mAnimUV; } set { mAnimUV = value; } }
        public Vector2 Location { get { return mLocation; } set { mLocation = value; UpdateTransform(); } }
        public Vector2 Size { get { return mSize; } set { mSize = value; } }
        public Vector2 Scale { get { return mScale; } set { mScale = value; UpdateTransform(); } }
        public Vector3 Rotation { get { return mRotation; } set { mRotation = value; UpdateTransform(); } }
        public Color Tint { get { return mTint; } set { mTint = value; } }
        public bool Visible { get { return mVisible; } set { mVisible = value; } }
        public bool IsAutoSetUVDimensions { get { return mIsAutoSetUVDimensions; } set { mIsAutoSetUVDimensions = value; } }
        public bool IsVerticalReverse { get { return mIsVerticalReverse; } set { mIsVerticalReverse = value; } }
        public bool IsHorizontalReverse { get { return mIsHorizontalReverse; } set { mIsHorizontalReverse = value; } }
        public bool IsUVRotated { get { return mIsUVRotated; } set { mIsUVRotated = value; } }
        public ColliderType Collider { get { return mCollider; } set { mCollider = value; } }
        public int AnimCols { get { return mAnimCols; } set { mAnimCols = value; } }
        public int AnimMaxFrames { get { return mAnimMaxFrames; } set { mAnimMaxFrames = value; } }

        #endregion

        #region Quad

        /// <summary>
        /// Joins the batch of the given manager.
        /// </summary>
        public void InitQuad(GUIQuadMgr mgr)
        {
            mQuadManager = mgr;
            if (mgr != null)
                mgr.AddQuad(this);
            UpdateTransform();
        }

        /// <summary>
        /// Leaves the batch; the quad draws nothing until it joins one again.
        /// </summary>
        public void DestoryQuad()
        {
            if (mQuadManager != null)
                mQuadManager.RemoveQuad(this);
            mQuadManager = null;
        }

        /// <summary>
        /// Puts the quad's object at its Location, rotation and scale, under the widget's parent.
        /// </summary>
        public void UpdateTransform()
        {
            GuiService.NormalizeToScreen(gameObject, mLocation);
            transform.localEulerAngles = mRotation;
            transform.localScale = new Vector3(mScale.x, mScale.y, 1f);
        }

        #endregion

        #region Frame animation

        public void StartFPS(int startFrame, int endFrame, float rate, FrameMode mode)
        {
            mFrameMode = mode;
            mStartFrame = startFrame;
            mEndFrame = endFrame;
            mFrameRate = rate;
            mFrameTime = 0f;
            bool isBackward = mode == FrameMode.BackwardOneShot || mode == FrameMode.BackwardLoop;
            mFrame = isBackward ? endFrame : startFrame;
            mStep = isBackward ? -1 : 1;
            ShowFrame();
        }

        public void StopFPS()
        {
            mFrameMode = FrameMode.Stop;
        }

        private void Update()
        {
            if (mFrameMode == FrameMode.Stop || mFrameRate <= 0f)
                return;

            mFrameTime += Time.deltaTime;
            float frameLength = 1f / mFrameRate;
            while (mFrameTime >= frameLength && mFrameMode != FrameMode.Stop)
            {
                mFrameTime -= frameLength;
                NextFrame();
            }
        }

        private void NextFrame()
        {
            int next = mFrame + mStep;
            if (next > mEndFrame || next < mStartFrame)
            {
                switch (mFrameMode)
                {
                    case FrameMode.ForwardLoop:
                        next = mStartFrame;
                        break;
                    case FrameMode.BackwardLoop:
                        next = mEndFrame;
                        break;
                    case FrameMode.Bounce:
                        mStep = -mStep;
                        next = mFrame + mStep;
                        break;
                    default:
                        mFrameMode = FrameMode.Stop;
                        return;
                }
            }
            mFrame = next;
            ShowFrame();
        }

        /// <summary>
        /// Frame n (from 1) is cell n - 1 of the grid, read row by row from AnimUV; rows go down
        /// the texture, so y falls by one UVDimensions.y a row.
        /// </summary>
        private void ShowFrame()
        {
            int cols = mAnimCols > 0 ? mAnimCols : 1;
            int cell = mFrame - 1 < 0 ? 0 : mFrame - 1;
            mUV = new Vector2(mAnimUV.x + (cell % cols) * mUVDimensions.x, mAnimUV.y - (cell / cols) * mUVDimensions.y);
        }

        #endregion
    }
}
