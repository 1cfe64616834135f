/*
 * Tracks the mouse position and the state of three mouse buttons from Unity IMGUI events, and
 * derives per-update movement and left-button drag information. OnGUI writes the raw positions and
 * moves each button through MousePress, MouseDown, MouseRelease and None. OnUpdate compares the
 * GUI position with the one saved on the previous update to produce MouseDelta, MouseDragDelta and
 * the MouseDrag flag. LateUpdate marks released buttons so the next OnGUI clears them, which keeps
 * MouseRelease readable for one update. System cursor visibility follows a SingletonService
 * setting and is forced on while the browser window is blurred; MouseCursor draws a texture cursor
 * during GUI rendering.
 */
using UnityEngine;

namespace Cyterix
{
	public class MouseService : InstanceService<MouseService>
	{
		public Vector2 MousePosition 
		{
			get { return mMousePosition; }
		}

		public Vector2 UiMousePosition 
		{
			get { return mUiMousePosition; }
		}

        public bool MouseDrag 
        {
            get { return mMouseDrag; }
        }

        public Vector2 MouseDragDelta 
        {
            get { return mMouseDragDelta; }
        }

        public Vector2 MouseDelta 
        {
            get { return mMouseDelta; }
        }

		private Vector2 mMousePosition = Vector2.zero;
		private Vector2 mPreMousePos = Vector2.zero;

		private Vector2 mUiMousePosition = Vector2.zero;
		private Vector2 mPreUiMousePos = Vector2.zero;

        private Vector2 mMouseDragDelta = Vector2.zero;
        private bool mMouseDrag = false;
        private float mDragTimer = 0f;

        private Vector2 mMouseDelta = Vector2.zero;

		/// <summary>
		/// The initializer reads SingletonService when this component is constructed, so that
		/// instance must already exist then.
		/// </summary>
		public bool _IsUseDefaultCursor = InstanceService<SingletonService>.Instance._IsUseMouse;

		/// <summary>
		/// These arrays are indexed by button number, so GetMouseState and the loops only cover
		/// buttons 0 to 2.
		/// </summary>
		private bool[] mIsMouseDown = new bool[3];
		private bool[] mIsMouseUp = new bool[3];
		private MouseState[] mMouseState = new MouseState[3];

		protected override void OnInit()
		{
			Cursor.visible = _IsUseDefaultCursor;
            InstanceService<SingletonService>.Instance.RegisterWebBrowserEventHandler(SingletonService.WebBrowserEvent.onBlur, OnWebBrowserWindowBlur);
            InstanceService<SingletonService>.Instance.RegisterWebBrowserEventHandler(SingletonService.WebBrowserEvent.onFocus, OnWebBrowserWindowFocus);
		}

        /// <summary>
        /// The guard skips unregistering when SingletonService is already gone, for example during
        /// teardown.
        /// </summary>
        protected override void OnCompDestroy()
        {
            if (!InstanceService<SingletonService>.IsNull())
            {
                InstanceService<SingletonService>.Instance.UnRegisterWebBrowserEventHandler(SingletonService.WebBrowserEvent.onBlur, OnWebBrowserWindowBlur);
                InstanceService<SingletonService>.Instance.UnRegisterWebBrowserEventHandler(SingletonService.WebBrowserEvent.onFocus, OnWebBrowserWindowFocus);
            }
        }

        /// <summary>
        /// While the page is blurred the system cursor is shown even if the game hides it; focus
        /// restores the configured setting.
        /// </summary>
        private void OnWebBrowserWindowBlur(CyterixSTL.List<object> args)
        {
            Cursor.visible = true;
        }

        private void OnWebBrowserWindowFocus(CyterixSTL.List<object> args)
        {
            Cursor.visible = _IsUseDefaultCursor;
        }

		public MouseState GetMouseState(Mouse mouse)
		{
			return mMouseState[(int)mouse];
		}

		protected override void OnUpdate(float dt)
		{
			// In the editor window the cursor visibility is reapplied every update.
			if(CyterixUtils.IsInWindowEditor) {
				if(Cursor.visible != _IsUseDefaultCursor) {
					Cursor.visible = _IsUseDefaultCursor;
				}
			}

            if (GetMouseState(Mouse.L_Button) == MouseState.MouseDown)
            {
                // Drag delta only counts while the pointer is inside the screen; outside it the
                // delta is cleared.
                if (Input.mousePosition.x >= 0 && Input.mousePosition.x <= Screen.width && Input.mousePosition.y >= 0 && Input.mousePosition.y <= Screen.height)
                {
                    mMouseDragDelta = mUiMousePosition - mPreUiMousePos;
                    // Sub-pixel movement is treated as none: a delta of (0.6, -3) becomes (0, -3).
                    if (mMouseDragDelta.x < 1 && mMouseDragDelta.x > -1)
                    {
                        mMouseDragDelta.x = 0;
                    }
                    if (mMouseDragDelta.y < 1 && mMouseDragDelta.y > -1)
                    {
                        mMouseDragDelta.y = 0;
                    }
                    // The timer starts on the first real movement and then keeps running even if
                    // the pointer stops; at 60 fps it passes 0.2 s after about 12 updates, and
                    // only then is MouseDrag set.
                    if (mDragTimer != 0 || mMouseDragDelta != Vector2.zero)
                    {
                        mDragTimer += Time.deltaTime;
                    }
                    if (mDragTimer > 0.2f)
                    {
                        mMouseDrag = true;
                    }
                }
                else
                {
                    mMouseDragDelta = Vector2.zero;
                }
            }
            // No movement since the last update clears the drag delta whatever the button state.
            if (mPreUiMousePos == mUiMousePosition)
            {
                mMouseDragDelta = Vector2.zero;
            }

            mMouseDelta = mUiMousePosition - mPreUiMousePos;
			mPreUiMousePos = mUiMousePosition;

			if(GetMouseState(Mouse.L_Button) == MouseState.MouseDown || GetMouseState(Mouse.L_Button) == MouseState.MousePress) {
				mPreMousePos = mMousePosition;
			}
			else if(GetMouseState(Mouse.L_Button) == MouseState.MouseRelease && mMousePosition != mPreMousePos) {
				mMousePosition = mPreMousePos;
			}
		}

		/// <summary>
		/// Unity runs LateUpdate after Update and before OnGUI, so a button released in OnGUI is
		/// seen as MouseRelease by one Update before the flag set here lets the next OnGUI reset
		/// it.
		/// </summary>
		protected void LateUpdate()
		{
            if (!mIsInited)
            {
                return;
            }

			for(int i = 0; i < mMouseState.Length; ++i) {
				if(GetMouseState((Mouse)i) == MouseState.MouseRelease) {
					mIsMouseUp[i] = true;
				}
			}
		}

		protected void OnGUI()
		{
			mUiMousePosition.x = Event.current.mousePosition.x;
			mUiMousePosition.y = Event.current.mousePosition.y;
			mMousePosition.x = Event.current.mousePosition.x;
			// GUI coordinates have y pointing down; MousePosition flips y to screen coordinates,
			// e.g. GUI y 100 on a 600-high screen becomes 500.
			mMousePosition.y = Screen.height - Event.current.mousePosition.y;

			// OnGUI can run several times per frame; each call that is not this button's down or
			// up event advances a held button to MouseDown or clears a marked release.
			for(int i = 0; i < mMouseState.Length; ++i) {
				if(Event.current.button == i && Event.current.type == EventType.MouseDown) {
					mMouseState[i] = MouseState.MousePress;
                    mMouseDragDelta = Vector2.zero;
					mIsMouseDown[i] = true;
				}
				else if(Event.current.button == i && Event.current.type == EventType.MouseUp) {
					mMouseState[i] = MouseState.MouseRelease;
                    mMouseDragDelta = Vector2.zero;
					mIsMouseDown[i] = false;
				}
				else if(mIsMouseDown[i] == true) {
					mMouseState[i] = MouseState.MouseDown;
				}
				else if(mIsMouseUp[i] == true) {
					mIsMouseUp[i] = false;
					// Finishing a release of button 0 also ends the drag and resets its timer.
					if (i == 0 && mMouseState[i] == MouseState.MouseRelease)
					{
                        mDragTimer = 0f;
                        mMouseDrag = false;
					}
					mMouseState[i] = MouseState.None;
					if (i == 0)
					{
                        mMouseDragDelta = Vector2.zero;
					}
				}
			}
		}
		public class MouseCursor
		{
			public enum CursorType
			{
				Arrow,//箭头
				Text,//文本
			}
			public CursorType Cursor { get { return mCursorType; } }
			public bool IsCurosrVisible
			{
				get {return mIsCurosrVisible;}
				set {mIsCurosrVisible = value;}
			}
			public void SetCursor(CursorType cursor)
			{
				if(cursor == CursorType.Arrow) {
					SetCursor(mDefaultArrowCursor);
				}
				else if(cursor == CursorType.Text) {
					SetCursor(mDefaultArrowCursor);
				}
			}
			/// <summary>
			/// An empty name or a missing TextureService gives a null texture, which hides the
			/// drawn cursor.
			/// </summary>
			public void SetCursor(string cursor)
			{
				Texture tex = null;
				if(!TextureService.IsNull() && cursor != "") {
                    tex = TextureService.Instance.LoadResourceTexture(cursor);
				}
				SetCursor(tex);
			}
			/// <summary>
			/// The draw rectangle takes the texture's size; until a texture is set it stays 32 by
			/// 32.
			/// </summary>
			public void SetCursor(Texture cursorTexture)
			{
				mCursorTexture = cursorTexture;
				if(mCursorTexture != null) {
					IsCurosrVisible = true;
					mCursorRect.height = mCursorTexture.height;
					mCursorRect.width = mCursorTexture.width;
				}
				else {
					IsCurosrVisible = false;
				}
			}
			/// <summary>
			/// pos becomes the rectangle's top-left corner in GUI coordinates, and GUI.DrawTexture
			/// only works when called from an OnGUI pass.
			/// </summary>
			public void OnDrawCursor(Vector2 pos)
			{
				if(IsCurosrVisible) {
					mCursorRect.x = pos.x;
					mCursorRect.y = pos.y;
					if(mCursorTexture != null) {
						GUI.DrawTexture(mCursorRect, mCursorTexture);
					}
				}
			}
			private CursorType mCursorType;
			private Texture mCursorTexture;

			private string mDefaultArrowCursor = "default_cursor";
			private bool mIsCurosrVisible = true;
			private Rect mCursorRect = new Rect(0, 0, 32, 32);
		}
	}
}
