/*
 * Each OnUpdate walks every current touch from Input, picks the one delegate that matches its
 * phase and calls it with the finger id and screen position; a delegate left null simply skips
 * that touch.
 */
using UnityEngine;

namespace Cyterix
{
    /// <summary>
    /// Hands out each finger's touch by its phase every frame: OnTouchBegan, OnTouchMoved,
    /// OnTouchStationary, OnTouchEnded, with the finger id and its screen position.
    /// </summary>
    public class TouchService : InstanceService<TouchService>
    {
        public delegate void OnTouchEventFunPtr(int index, Vector2 position);

        public OnTouchEventFunPtr OnTouchBegan;
        public OnTouchEventFunPtr OnTouchMoved;
        public OnTouchEventFunPtr OnTouchStationary;
        public OnTouchEventFunPtr OnTouchEnded;

        protected override void OnUpdate(float dt)
        {
            for (int i = 0; i < Input.touchCount; ++i)
            {
                Touch touch = Input.GetTouch(i);
                OnTouchEventFunPtr handler = null;
                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        handler = OnTouchBegan;
                        break;
                    case TouchPhase.Moved:
                        handler = OnTouchMoved;
                        break;
                    case TouchPhase.Stationary:
                        handler = OnTouchStationary;
                        break;
                    // Both Ended and Canceled reach this case, so a cancelled touch is reported
                    // through OnTouchEnded.
                    default:
                        handler = OnTouchEnded;
                        break;
                }
                if (handler != null)
                    handler(touch.fingerId, touch.position);
            }
        }
    }
}
