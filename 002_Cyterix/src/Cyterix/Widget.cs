/*
 * A sealed component that stands in front of a BaseUI attached through SetBaseUI. It passes hit
 * tests, events, depth, position, size, visibility, layer, queue index and child lookup through to
 * that BaseUI. Until a BaseUI is set, or after null is set, getters return defaults such as false,
 * zero vectors, GuiLayer.None, 0 or null, and setters and event calls do nothing.
 */
using CyterixSTL;
using UnityEngine;

namespace Cyterix
{
    public sealed class Widget : CyterixComponent
    {
        private BaseUI mBaseUI;
        public void SetBaseUI(BaseUI ui)
        {
            mBaseUI = ui;
        }

        public BaseUI BaseUI
        {
            get { return mBaseUI; }
        }

        public bool CheckHit(RaycastHit hit)
        {
            // With no BaseUI a hit never counts, and the BaseUI hit test is not called.
            return mBaseUI != null && mBaseUI.CheckHit(hit);
        }

        public System.Type UiType
        {
            get
            {
                // Reports the attached BaseUI's concrete type, and falls back to the Widget's own
                // type when none is set.
                if (mBaseUI != null)
                {
                    return mBaseUI.GetType();
                }
                return GetType();
            }
        }

        public void OnEvent(GuiState state)
        {
            if (mBaseUI != null)
            {
                mBaseUI._OnEvent(state);
            }
        }

        /// <summary>
        /// Depth is passed by reference so BaseUI can change the caller's running counter; with no
        /// BaseUI the counter stays unchanged.
        /// </summary>
        public void SetDepth(ref int depth)
        {
            if (mBaseUI != null)
            {
                mBaseUI.SetDepth(ref depth);
            }
        }

        public Vector2 Pos
        {
            get
            {
                if (mBaseUI != null)
                {
                    return mBaseUI.Pos;
                }
                return Vector2.zero;
            }
            // Without a BaseUI the assigned position is dropped, and the getter keeps returning
            // zero.
            set
            {
                if (mBaseUI != null)
                {
                    mBaseUI.Pos = value;
                }
            }
        }

        public Vector2 Size
        {
            get
            {
                if (mBaseUI != null)
                {
                    return mBaseUI.Size;
                }
                return Vector2.zero;
            }
            set
            {
                if (mBaseUI != null)
                {
                    mBaseUI.Size = value;
                }
            }
        }

        public bool IsVisible
        {
            get
            {
                return mBaseUI != null && mBaseUI.IsVisible;
            }

            set
            {
                if (mBaseUI != null)
                {
                    mBaseUI.IsVisible = value;
                }
            }
        }


        public GuiLayer GuiLayer 
        {
            get 
            { 
                if(mBaseUI != null)
                {
                    return mBaseUI.GuiLayer;
                }
                return GuiLayer.None;
            }
        }

        public int QueueIndex
        {
            get
            {
                if (mBaseUI != null)
                {
                    return mBaseUI.QueueIndex;
                }
                return 0;
            }
            set
            {
                if (mBaseUI != null)
                {
                    mBaseUI.QueueIndex = value;
                }
            }
        }

        /// <summary>
        /// 得到子控件
        /// </summary>
        public BaseUI GetChild(string name)
        {
            // Returns null without searching when no BaseUI is attached.
            if (mBaseUI == null)
            {
                return null;
            }

            return mBaseUI.GetChild(name);
        }
    }
}
