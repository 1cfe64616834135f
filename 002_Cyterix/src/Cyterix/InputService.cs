using UnityEngine;

namespace Cyterix
{
    /// <summary>
    /// Turns Unity's mouse, touch and key state into events each frame: a press calls
    /// _OnBeforeMouseBegan, OnMouseBegan and _OnAfterMouseBegan in that order, a held mouse that
    /// moves calls OnMouseMoved, a release OnMouseEnded; a finger that lifts calls OnTouchEnded.
    /// Positions are screen positions, as Input gives them.
    /// </summary>
    public class InputService : InstanceService<InputService>
    {
        public delegate void OnInputEventFunPtr(int index, Vector2 position);

        public OnInputEventFunPtr _OnBeforeMouseBegan;
        public OnInputEventFunPtr OnMouseBegan;
        public OnInputEventFunPtr _OnAfterMouseBegan;
        public OnInputEventFunPtr OnMouseMoved;
        public OnInputEventFunPtr OnMouseEnded;
        public OnInputEventFunPtr OnTouchEnded;

        #region Fields

        private Vector2 mMousePosition = Vector2.zero;
        private Vector2 mMouseDeltaPosition = Vector2.zero;

        #endregion

        public Vector2 MousePosition
        {
            get { return mMousePosition; }
        }

        /// <summary>
        /// How far the mouse moved since the last frame.
        /// </summary>
        public Vector2 MouseDeltaPosition
        {
            get { return mMouseDeltaPosition; }
        }

        /// <summary>
        /// The finger's position, or the mouse's when there is no such finger.
        /// </summary>
        public Vector2 GetTouchPosition(int index = 0)
        {
            if (index < Input.touchCount)
                return Input.GetTouch(index).position;
            return mMousePosition;
        }

        public Vector2 GetTouchDeltaPosition(int index)
        {
            if (index < Input.touchCount)
                return Input.GetTouch(index).deltaPosition;
            return mMouseDeltaPosition;
        }

        public bool GetKeyDown(KeyCode key)
        {
            return Input.GetKeyDown(key);
        }

        public bool GetKeyUp(KeyCode key)
        {
            return Input.GetKeyUp(key);
        }

        protected override void OnUpdate(float dt)
        {
            Vector2 position = Input.mousePosition;
            mMouseDeltaPosition = position - mMousePosition;
            mMousePosition = position;

            if (Input.GetMouseButtonDown(0))
            {
                Call(_OnBeforeMouseBegan, 0, position);
                Call(OnMouseBegan, 0, position);
                Call(_OnAfterMouseBegan, 0, position);
            }
            else if (Input.GetMouseButton(0) && mMouseDeltaPosition != Vector2.zero)
            {
                Call(OnMouseMoved, 0, position);
            }
            if (Input.GetMouseButtonUp(0))
            {
                Call(OnMouseEnded, 0, position);
            }

            for (int i = 0; i < Input.touchCount; ++i)
            {
                Touch touch = Input.GetTouch(i);
                if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                    Call(OnTouchEnded, touch.fingerId, touch.position);
            }
        }

        private static void Call(OnInputEventFunPtr handler, int index, Vector2 position)
        {
            if (handler != null)
                handler(index, position);
        }
    }
}
