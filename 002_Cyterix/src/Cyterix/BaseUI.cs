/*
 * A Unity UI element that keeps its own layout state and pushes changes down to child elements.
 * That state covers position, size, scale, rotation, alpha, visibility and depth. Effects
 * registered per GuiState are played by PlayEffectAnimation. Transform animations report back
 * through OnTransAnimateFinish, which counts down per state and then calls OnAnimateFinish; that
 * is how a hide with hide effects finally commits. Parsing is bracketed by SetParseStart and
 * SetParseEnd, which fixes root scale from the screen proportion and then runs OnParseEnd. The
 * element also stores custom properties that are converted lazily on read, and a set of named
 * GuiEvents.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Cyterix
{
    /// <summary>
    /// Two child views are used: mChildList, filled only through AddChild, drives SetParseEnd and
    /// SetDepth, while position, rotation, scale, alpha and visibility walk transform children that
    /// carry a Widget and reach their BaseUI through it.
    /// </summary>
    public class BaseUI : CyterixComponent
    {
        /// <summary>
        /// Filled in OnConstructor from a GuiAudio on the same object; it can stay null, so the
        /// sound properties and audio effects test it before use.
        /// </summary>
        protected GuiAudio mGuiAudio = null;
        public delegate void OnEventFunPtr(GuiState state );
        public delegate void OnPlayAnimationFinishFunPtr(GuiState state );
        public delegate void OnSizeChangedFunPtr();
        public delegate void OnVisibleChangedFunPtr(BaseUI ui ,bool isVisible );
        public delegate bool OnCheckHitFunPtr(RaycastHit hit );

        /// <summary>
        /// Called from OnAnimateFinish with the finished state, either at once for a hide with no
        /// trans animation on this element, or after every counted trans animation of that state
        /// has reported back.
        /// </summary>
        public OnPlayAnimationFinishFunPtr OnPlayAnimationFinish = null;

        /// <summary>
        /// Hook run last in SetParseEnd, after child elements are marked parsed and ParentScale is
        /// settled.
        /// </summary>
        protected virtual void OnParseEnd()
        {
        }

        /// <summary>
        /// When true, InitAnimation waits until IsChildInited is true before playing normal-state
        /// effects; when false they play on the first coroutine step.
        /// </summary>
        private bool mIsCheckChildInited = false;

        public bool IsCheckChildInited
        {
            get
            {
                return mIsCheckChildInited;
            }
            set { mIsCheckChildInited = value; }
        }

        public OnEventFunPtr OnEventHandle = null;
        public OnCheckHitFunPtr OnCheckHit = null;
        public OnSizeChangedFunPtr OnUISizeChanged = null;
        public OnVisibleChangedFunPtr OnVisibleChange = null;
        /// <summary>
        /// Entries that are not BaseUI are skipped by every loop over this list.
        /// </summary>
        private CyterixSTL.ArrayList mChildList = new CyterixSTL.ArrayList();
        public CyterixSTL.ArrayList ChildList
        {
            get { return mChildList; }
        }
        /// <summary>
        /// Starts true, so an element never passed through SetParseStart counts as parsed.
        /// </summary>
        private bool mIsParseEnd = true;
        public bool IsParseEnd
        {
            get { return mIsParseEnd; }
        }
        
        public void SetParseStart()
        {
            mIsParseEnd = false;
        }
        /// <summary>
        /// Marks only this element: no recursion into children, no ParentScale update and no
        /// OnParseEnd call.
        /// </summary>
        public void _SetParseEnd()
        {
            mIsParseEnd = true;
        }
        /// <summary>
        /// Children in mChildList are ended first with the default argument, so none of them is
        /// forced. With isForceSetParentScale, a nested element recomputes ParentScale as its
        /// parent's Scale times the parent's ParentScale; for example, parent Scale (2,2) with
        /// ParentScale (0.5,0.5) gives (1,1). Without the flag, only a root element is reset, to
        /// GuiService.ScreenProportion. The new ParentScale then cascades to widget children
        /// through the ParentScale setter.
        /// </summary>
        public void SetParseEnd(bool isForceSetParentScale = false)
        {
            mIsParseEnd = true;
            for (int i = 0; i < mChildList.Count; ++i )
            {
                BaseUI ui = mChildList[i] as BaseUI;
                if (ui == null)
                    continue;
                ui.SetParseEnd();
            }
            if(isForceSetParentScale)
            {
                if (transform.parent == null)
                    ParentScale = GuiService.ScreenProportion;
                else
                {
                    // Precondition: when forced, the parent transform must carry a BaseUI, since
                    // its Scale and ParentScale are read directly.
                    BaseUI parentUI = transform.parent.GetComponent<BaseUI>();
                    Vector2 parentScale = new Vector2();
                    parentScale.x = parentUI.Scale.x * parentUI.ParentScale.x;
                    parentScale.y = parentUI.Scale.y * parentUI.ParentScale.y;
                    ParentScale = parentScale;
                }
            }
            else if(transform.parent == null)
                ParentScale = GuiService.ScreenProportion;
            
            OnParseEnd();
        }

        /// <summary>
        /// SetDepth copies this layer to every element in mChildList before recursing, so a subtree
        /// ends up on one layer.
        /// </summary>
        public GuiLayer _GuiLayer = GuiLayer.None;
        /// <summary>
        /// Registering with the Widget on the same object is what lets the transform walks below
        /// find this element from a child transform. The effect multimap is created here, so
        /// CreateEffect can be called before OnInit.
        /// </summary>
        protected override void OnConstructor()
        {
            
            Widget wd = (Widget)(GetComponent(typeof(Widget)));
            if (wd != null)
                wd.SetBaseUI(this);
            mAnimator = (Animator)(GetComponent(typeof(Animator)));
            mGuiAudio = (GuiAudio)(GetComponent(typeof(GuiAudio)));
            mEffectList = new CyterixSTL.MultiMap<GuiState, GuiEffect>();
        }
        /// <summary>
        /// Every effect registered by this point is initialized before the coroutine starts;
        /// effects created after OnInit are not initialized by this method.
        /// </summary>
        protected override void OnInit()
        {
            foreach (GuiState state in mEffectList.Keys)
            {
                foreach (GuiEffect effect in mEffectList[state])
                {
                    effect.OnInit();
                }
            }
            StartCoroutine(InitAnimation());
        }
        private IEnumerator InitAnimation()
        {
            // Yielding a plain value makes the coroutine wait one frame per check, so the
            // normal-state effects start on the first frame in which children report initialized.
            while (mIsCheckChildInited && !IsChildInited)
            {
                yield return false;
            }
            InitPlayEffectAnimation();
        }

        /// <summary>
        /// Overridable so subclasses can choose what plays once initialization is done; by default
        /// the normal-state effects play.
        /// </summary>
        protected virtual void InitPlayEffectAnimation()
        {
            PlayEffectAnimation(GuiState.normal);
        }
        /// <summary>
        /// Unregistering is skipped when InstanceService reports no GuiService instance.
        /// </summary>
        protected override void OnCompDestroy()
        {
            if(!InstanceService<GuiService>.IsNull())
                InstanceService<GuiService>.Instance.Remove(this);
        }
        /// <summary>
        /// The virtual OnEvent runs before the OnEventHandle delegate, so a subclass sees the state
        /// first.
        /// </summary>
        public void _OnEvent(GuiState state)
        {
            OnEvent(state);
            if (OnEventHandle != null)
                OnEventHandle(state);
        }
        public virtual void OnEvent(GuiState state)
        {
            
        }
        /// <summary>
        /// With no OnCheckHit delegate every raycast hit is accepted; otherwise the delegate's
        /// answer is returned unchanged.
        /// </summary>
        public virtual bool CheckHit(RaycastHit hit)
        {
            if (OnCheckHit != null)
                return OnCheckHit(hit );
            return true;
        }

        private Vector2 mPos = Vector2.zero;//左上角  原始位置
        /// <summary>
        /// Offset set through AnimOppositePos, measured from mOppositeStartPos.
        /// </summary>
        private Vector2 mOppositePos = Vector2.zero;
        /// <summary>
        /// Base position last assigned through Pos; animation offsets are added to it, not to the
        /// current mPos.
        /// </summary>
        private Vector2 mOppositeStartPos = Vector2.zero;
        private Vector2 mRealPos = Vector2.zero;//左上角  实际显示位置
        private Vector3 mRotation = Vector3.zero;
        private Vector2 mSize = Vector2.zero;
        private Vector2 mScale = CyterixUtils.DefaultScale;
        /// <summary>
        /// Zero means not yet set; the ParentScale getter then reports (1,1).
        /// </summary>
        private Vector2 mParentScale = Vector2.zero;
        protected float mAlpha = 1.0f;
        private bool mIsAutoRefreshCollisionMask = true;
        private bool mIsVisible = true;
        /// <summary>
        /// Written only by the parent's ParentVisibleChanged, as the combined visibility of all
        /// ancestors.
        /// </summary>
        private bool mIsParentVisible = true;
        private int mQueueIndex = 0;
        private CyterixSTL.MultiMap<GuiState,GuiEffect> mEffectList = null;
        /// <summary>
        /// Created lazily; holds, per state, how many effects with a transAnim are still running.
        /// </summary>
        private CyterixSTL.Dictionary<GuiState, int> mAnimationCount = null;
        /// <summary>
        /// Set on an effect's ActiveUI by PlayEffectAnimation and quoted in the break-off warning.
        /// </summary>
        GuiState mAnimationState = GuiState.normal;
        /// <summary>
        /// Last value assigned through State, whether or not any effects were registered for it.
        /// </summary>
        private GuiState mPlayedState = GuiState.normal;
        private Animator mAnimator = null;

        /// <summary>
        /// Returns null when no child transform of that name exists or when it has no Widget;
        /// otherwise returns the BaseUI that the Widget points to.
        /// </summary>
        public BaseUI GetChild(string name)
        {
            Transform childTransform = transform.FindChild(name);
            if (childTransform == null)
                return null;
            Widget wd = (Widget)(childTransform.GetComponent(typeof(Widget)));
            if (wd == null)
                return null;
            return wd.BaseUI;
        }
        /// <summary>
        /// Reuses the element's current layer for itself and its whole subtree.
        /// </summary>
        public void SetDepth(ref int depth)
        {
            SetDepth(_GuiLayer, ref depth);
        }
        /// <summary>
        /// Layers below GuiLayer.Widget go to GUI camera layer 0 and all others to layer 1. World z
        /// is set to depth, then local x and y are restored while the new local z is kept, so only
        /// depth moves. Depth is then decremented once per element in pre-order. For example, a
        /// parent at 100 with two leaf children gives the children 99 and 98, and the caller's
        /// depth ends at 97.
        /// </summary>
        public void SetDepth(GuiLayer layer, ref int depth)
        {
            _GuiLayer = layer;
            if (layer < GuiLayer.Widget)
                gameObject.layer = InstanceService<GuiService>.Instance.GetGuiCameraLayer(0);
            else
                gameObject.layer = InstanceService<GuiService>.Instance.GetGuiCameraLayer(1);
            Vector3 localPos = transform.localPosition;
            Vector3 pos = transform.position;
            pos.z = depth;
            transform.position = pos;
            
            localPos.z = transform.localPosition.z;
            transform.localPosition = localPos;
            OnDepthChanged(depth);
            depth -= 1;
            for (int i = 0; i < mChildList.Count; ++i)
            {
                BaseUI ui = mChildList[i] as BaseUI;
                if (ui == null)
                    continue;
                ui._GuiLayer = _GuiLayer;
                ui.SetDepth( ref depth);
            }
        }
        public void AddChild(BaseUI baseUI)
        {
            mChildList.Add(baseUI);
        }
        public virtual void OnDepthChanged(int depth)
        {
        }
        public GuiLayer GuiLayer
        {
            get { return _GuiLayer; }
            set { _GuiLayer = value; }
        }

        protected virtual void OnPositionChanged()
        {
        }
        protected virtual void OnParentPositionChanged(BaseUI parent)
        {
        }
        /// <summary>
        /// Depth-first over widget children: each child recomputes RealPos, gets the hook, and then
        /// passes the change to its own children. A transform child without a Widget stops the walk
        /// along that branch.
        /// </summary>
        private void ParentPositionChanged()
        {
            for(int i = 0; i < transform.childCount;++i)
            {
                Widget wd = transform.GetChild(i).GetComponent(typeof(Widget)) as Widget;
                if (wd == null)
                    continue;
                wd.BaseUI.RefreshRealPosition();
                wd.BaseUI.OnParentPositionChanged(this);
                wd.BaseUI.ParentPositionChanged();
            }
        }
        /// <summary>
        /// Assigning Pos also resets the base that AnimOppositePos offsets from; the getter returns
        /// the current position, including any animation offset.
        /// </summary>
        public Vector2 Pos
        {
            get { return mPos; }
            set
            {
                mOppositeStartPos = value;
                SetPos(value);
            }
        }
        private void SetPos(Vector2 pos)
        {
            // An unchanged position returns early, so neither hooks nor child refreshes run.
            bool changed = mPos != pos;
            if (!changed)
                return;
            mPos = pos;
            RefreshPosition();
            ParentPositionChanged();
        }
        /// <summary>
        /// Offsets are absolute, not cumulative. After Pos = (100,50), setting (10,0) moves the
        /// element to (110,50), and a later (20,0) moves it to (120,50).
        /// </summary>
        public Vector2 AnimOppositePos
        {
            get { return mOppositePos; }
            set {
                mOppositePos = value;
                SetPos(mOppositeStartPos + mOppositePos);
            }
        }
        /// <summary>
        /// Does nothing while Size is zero. Otherwise it centres the object through
        /// NormalizeToScreen at Pos plus half the size, then derives the top-left RealPos from the
        /// world position, with y flipped. Example: UI resolution 1280x720, ScreenProportion (1,1),
        /// all scales 1, size (200,100), world position (0,0) gives RealPos x = 640 + (0 - 100) =
        /// 540 and y = 360 + (0 - 50) = 310.
        /// </summary>
        protected virtual void RefreshRealPosition()
        {
            if (Size != Vector2.zero)
            {
                Vector2 offset = Vector2.zero;
                offset.x = Size.x / 2.0f;
                offset.y = Size.y / 2.0f;
                GuiService.NormalizeToScreen(gameObject, Pos + offset);
                mRealPos.x = InstanceService<SingletonService>.Instance.UIResolution.x / 2.0f + (transform.position.x - offset.x * Scale.x * ParentScale.x) / GuiService.ScreenProportion.x;
                mRealPos.y = InstanceService<SingletonService>.Instance.UIResolution.y / 2.0f + (-transform.position.y - offset.y * Scale.y * ParentScale.y) / GuiService.ScreenProportion.y;
            }
        }
        private void RefreshPosition()
        {
            RefreshRealPosition();
            OnPositionChanged();
        }
        /// <summary>
        /// Public entry that recomputes this element and all widget descendants depth-first,
        /// calling OnPositionChanged on each but never OnParentPositionChanged.
        /// </summary>
        public void RefreshChildsPos()
        {
            RefreshChildsPosition();
        }
        private void RefreshChildsPosition()
        {
            RefreshPosition();
            for (int i = 0; i < transform.childCount; ++i)
            {
                Widget wd = transform.GetChild(i).GetComponent(typeof(Widget)) as Widget;
                if (wd == null)
                    continue;
                wd.BaseUI.RefreshChildsPosition();
            }
        }
        public Vector2 RealPos
        {
            get { return mRealPos; }
        }
        protected virtual void OnRotationChanged()
        {
        }
        protected virtual void OnParentRotationChanged(BaseUI parent)
        {
        }
        /// <summary>
        /// Only notifies descendants through hooks; their transforms are left alone, because Unity
        /// already applies a parent's rotation to its children.
        /// </summary>
        private void ParentRotationChanged()
        {
            for (int i = 0; i < transform.childCount; ++i)
            {
                Widget wd = transform.GetChild(i).GetComponent(typeof(Widget)) as Widget;
                if (wd == null)
                    continue;
                wd.BaseUI.OnParentRotationChanged(this);
                wd.BaseUI.ParentRotationChanged();
            }
        }

        /// <summary>
        /// There is no equality check, so every assignment rewrites localEulerAngles and runs all
        /// rotation hooks.
        /// </summary>
        public Vector3 Rotation
        {
            get { return mRotation; }
            set
            {
                mRotation = value;
                transform.localEulerAngles = value;
                OnRotationChanged();
                ParentRotationChanged();
            }
        }

        protected virtual void OnSizeChanged()
        {
        }
        /// <summary>
        /// A size change refreshes positions for the whole subtree, since RealPos depends on Size.
        /// </summary>
        public Vector2 Size
        {
            get { return mSize; }
            set
            {
                bool changed = mSize != value;
                if (!changed)
                    return;
                mSize = value;
                RefreshChildsPosition();
                OnSizeChanged();
                if (OnUISizeChanged != null)
                    OnUISizeChanged();
            }
        }
        /// <summary>
        /// Only a root folds ParentScale into its localScale; nested elements use Scale alone,
        /// since Unity already multiplies by the parent transform's scale. Example: a root with
        /// Scale (1,1) and ParentScale (0.5,0.5) gets localScale (0.5,0.5,1).
        /// </summary>
        protected virtual void OnScaleChanged()
        {
            Vector2 newScale = Scale;
            if (transform.parent == null)
            {
                newScale.x = Scale.x * ParentScale.x;
                newScale.y = Scale.y * ParentScale.y;
            }
            transform.localScale = new Vector3(newScale.x, newScale.y, 1);
        }
        /// <summary>
        /// A root must rebuild its localScale because ParentScale is part of it; every element then
        /// refreshes RealPos, which uses ParentScale.
        /// </summary>
        protected virtual void OnParentScaleChanged()
        {
            if (transform.parent == null)
                OnScaleChanged();
            RefreshRealPosition();
        }
        /// <summary>
        /// The getter reports the larger axis; the setter applies a uniform scale, so 1.5 becomes
        /// (1.5,1.5).
        /// </summary>
        public float RatioScale
        {
            get
            {
                return Math.Max(mScale.x, mScale.y);
            }
            set
            {
                Vector2 v = CyterixUtils.DefaultScale;
                v.x = value;
                v.y =value;
                Scale = v;
            }
        }
        /// <summary>
        /// Each widget child receives the new Scale multiplied by this element's stored parent
        /// scale. For example, Scale (2,2) with mParentScale (0.5,0.5) hands (1,1) to the children,
        /// which pass it further down through their own ParentScale setters.
        /// </summary>
        public Vector2 Scale
        {
            get { return mScale; }
            set
            {
                bool changed = mScale != value;
                if (!changed)
                    return;
                mScale = value;
                RefreshRealPosition();
                OnScaleChanged();

                
                Vector2 pScale = value;
                pScale.x = value.x * mParentScale.x;
                pScale.y = value.y * mParentScale.y;
                for(int i =0; i <transform.childCount;++i)
                {
                    Widget wd = transform.GetChild(i).GetComponent(typeof(Widget)) as Widget;
                    if (wd == null)
                        continue;
                    wd.BaseUI.ParentScale = pScale;
                }

            }
        }
        /// <summary>
        /// Children receive this value multiplied by this element's Scale. The cascade stops at any
        /// element whose stored parent scale already equals the new value.
        /// </summary>
        public Vector2 ParentScale
        {
            get
            {
                if (mParentScale == Vector2.zero)
                    return Vector2.one;
                return mParentScale;
            }
            set
            {
                bool changed = mParentScale != value;
                if (!changed)
                    return;
                mParentScale = value;
                OnParentScaleChanged();

                Vector2 pScale = value;
                pScale.x *= Scale.x;
                pScale.y *= Scale.y;
                for (int i = 0; i < transform.childCount; ++i)
                {
                    Widget wd = transform.GetChild(i).GetComponent(typeof(Widget)) as Widget;
                    if (wd == null)
                        continue;
                    wd.BaseUI.ParentScale = pScale;
                }

            }
        }
        protected virtual void OnAlphaChanged()
        {
        }
        /// <summary>
        /// Children get the same absolute alpha, not a product, which overwrites any alpha of their
        /// own. Recursion stops at a child that already holds the value.
        /// </summary>
        public float Alpha
        {
            get { return mAlpha; }
            set
            {
                bool changed = mAlpha != value;
                if (!changed)
                    return;
                mAlpha = value;
                OnAlphaChanged();
                for (int i = 0; i < transform.childCount; ++i)
                {
                    Widget wd = transform.GetChild(i).GetComponent(typeof(Widget)) as Widget;
                    if (wd == null)
                        continue;
                    wd.BaseUI.Alpha = mAlpha;
                }
            }
        }
        protected virtual void OnVisibleChanged()
        {
        }
        protected virtual void OnParentVisibleChanged(BaseUI parent)
        {
        }
        /// <summary>
        /// Raises OnVisibleChange with this element's effective visibility. Each widget child then
        /// gets its parent flag set to isVisible AND this element's own flag, and StateValue 1 when
        /// both of its flags are true, else 2. The child's own mIsVisible is untouched, so
        /// hidden-by-parent children reappear when the parent shows again.
        /// </summary>
        public void ParentVisibleChanged(bool isVisible)
        {
            if (OnVisibleChange != null)
                OnVisibleChange(this , mIsParentVisible && mIsVisible);
            for (int i = 0; i < transform.childCount; ++i)
            {
                Widget wd = transform.GetChild(i).GetComponent(typeof(Widget)) as Widget;
                if (wd == null)
                    continue;
                wd.BaseUI.mIsParentVisible = isVisible && mIsVisible;
                wd.BaseUI.StateValue = wd.BaseUI.mIsParentVisible && wd.BaseUI.IsVisible ? 1 : 2;
                wd.BaseUI.OnParentVisibleChanged(this);
                wd.BaseUI.ParentVisibleChanged(wd.BaseUI.mIsParentVisible);
            }
        }
        public bool IsAutoRefreshCollisionMask
        {
            get { return mIsAutoRefreshCollisionMask; }
            set { mIsAutoRefreshCollisionMask = value; }
        }

        /// <summary>
        /// GuiService is told about every assignment, even an unchanged one. Showing while
        /// StateValue is 2 counts as a change, because a hide may still be playing.
        /// </summary>
        public bool IsVisible
        {
            get { return mIsVisible; }
            set
            {
                InstanceService<GuiService>.Instance.UIVisisbleChanged(this, value);
                bool changed = mIsVisible != value || (value && StateValue == 2);
                if (!changed)
                    return;
                bool isPlayHide = false;
                // A hide that is already in progress (StateValue 2) does not replay the hide
                // effects.
                if (value)
                {
                    StateValue = 1;
                    PlayEffectAnimation(GuiState.show);
                }
                else if (!value && StateValue != 2)
                {
                    StateValue = 2;
                    PlayEffectAnimation(GuiState.hide);
                    isPlayHide = true;
                }
                // With hide effects registered, the flag is not committed here. OnAnimateFinish
                // later sets IsVisible = false again; that call finds StateValue already 2, skips
                // the replay, and commits. A show in between sets StateValue to 1, which cancels
                // that commit.
                if (isPlayHide && mEffectList.ContainsKey(GuiState.hide))
                    return;
                mIsVisible = value;
                OnVisibleChanged();
               
                ParentVisibleChanged(mIsParentVisible && mIsVisible);
                // The collision mask is rebuilt only for layers that GuiService reports as
                // collision-mask layers.
                if (InstanceService<GuiService>.Instance.IsCollisionMask(_GuiLayer))
                    InstanceService<GuiService>.Instance.RefreshCollisionMask();
            }
        }
        public bool IsParentVisible
        {
            get { return mIsParentVisible; }
        }
        public int QueueIndex
        {
            get { return mQueueIndex; }
            set { mQueueIndex = value; }
        }
        /// <summary>
        /// There is no equality check, so assigning the same state again replays its effects.
        /// </summary>
        public GuiState State
        {
            get { return mPlayedState; }
            set
            {
                mPlayedState = value;
                PlayEffectAnimation(value);

            }
            
        }

        /// <summary>
        /// Uses the unscaled Size, so it matches RealPos space only while the combined scale is 1.
        /// </summary>
        public Vector2 Center
        {
            get
            {
                return RealPos + Size / 2;
            }
        }

        /// <summary>
        /// Properties that pass through to GuiAudio; without one, the getters return false, an
        /// empty string or 0, and the setters do nothing.
        /// </summary>
        public bool IsSoundLoop
        {
            get { if (mGuiAudio == null) return false; return mGuiAudio.IsSoundLoop; }
            set { if (mGuiAudio != null) mGuiAudio.IsSoundLoop = value; }
        }

        public String PlaySound
        {
            get { if (mGuiAudio == null) return ""; return mGuiAudio.PlaySound; }
            set { if (mGuiAudio != null) mGuiAudio.PlaySound = value; }
        }

        public float DelaySound
        {
            get { if (mGuiAudio == null) return 0f; return mGuiAudio.DelaySound; }
            set { if (mGuiAudio != null) mGuiAudio.DelaySound = value; }
        }

        public String StopSound
        {
            get { if (mGuiAudio == null) return ""; return mGuiAudio.StopSound; }
            set { if (mGuiAudio != null) mGuiAudio.StopSound = value; }
        }

        /// <summary>
        /// Edges are inclusive, and Size is unscaled. With RealPos (540,310) and Size (200,100),
        /// the point (740,410) is inside and (741,410) is outside. Only this element's own flag is
        /// checked, not the parent's visibility.
        /// </summary>
        public bool IsContains(Vector2 pos)
        {
            if (IsVisible)
            {
                Vector2 basePos = RealPos;
                if (pos.x >= basePos.x && pos.x <= (basePos.x + Size.x) &&
                    pos.y >= basePos.y && pos.y <= (basePos.y + Size.y))
                    return true;
            }
            return false;
        }
        public GuiEffect CreateEffect(GuiState state)
        {
            return CreateEffect(state , null );
        }
        /// <summary>
        /// Every call adds a new effect under the state, even if an equal one exists;
        /// PlayEffectAnimation plays each effect stored for that state.
        /// </summary>
        public GuiEffect CreateEffect(GuiState state,string activeUI )
        {

            GuiEffect effect = new GuiEffect(this , activeUI ,state);
            mEffectList.Add(state, effect);
            return effect;
        }
        public void RemoveEffect(GuiState state )
        {
            mEffectList.Remove(state);
        }
        /// <summary>
        /// Returns an effect already stored for the state whose ActiveUI has the same name as that
        /// of a freshly built effect. Otherwise it returns the fresh one, which is not added to
        /// mEffectList.
        /// </summary>
        public GuiEffect TryGetEffect(GuiState state, string activeUI)
        {
            GuiEffect newEffect = new GuiEffect(this, activeUI, state);
            CyterixSTL.List<GuiEffect> stateEffects;
            if (!mEffectList.TryGetValue(state, out stateEffects))
                return newEffect;
            foreach (GuiEffect effect in stateEffects)
            {
                if(effect.ActiveUI != null && newEffect.ActiveUI != null &&
                    effect.ActiveUI.name == newEffect.ActiveUI.name )
                {
                    return effect;
                }
            }
            return newEffect;
        }

        /// <summary>
        /// Works in two passes. The first counts effects with an ActiveUI and at least one
        /// transAnim, storing that count per state; an existing count is zeroed first, so replaying
        /// a state drops earlier pending finishes. The second pass clears each ActiveUI's
        /// animations, dispatches each animation by mode, and runs GuiEventAnims. Example: two such
        /// effects for hide store 2, and the hide completes after both callbacks.
        /// </summary>
        public void PlayEffectAnimation( GuiState state)
        {
            CyterixSTL.List<GuiEffect> stateEffects;
            if (!mEffectList.TryGetValue(state, out stateEffects))
                return;
            if (mAnimationCount != null && mAnimationCount.ContainsKey(state))
                mAnimationCount[state] = 0;
            int playAnimationCount = 0;
            for (int i = 0; i < stateEffects.Count; ++i )
            {
                GuiEffect effect = stateEffects[i];
                if (effect.ActiveUI == null)
                    continue;
                bool isTransAnim = false;
                for (int j = 0; j < effect.AnimationList.Count; ++j)
                {
                    Animator.AnimationObj anim = effect.AnimationList[j];
                    if (anim.EffectMode == EffectMode.transAnim)
                    {
                        isTransAnim = true;
                        break;
                    }
                }
                playAnimationCount += isTransAnim ? 1 : 0;
            }
            if (playAnimationCount > 0)
            {
                if(mAnimationCount == null )
                    mAnimationCount = new CyterixSTL.Dictionary<GuiState, int>();
                if (mAnimationCount.ContainsKey(state))
                    mAnimationCount[state] = playAnimationCount;
                else
                    mAnimationCount.Add(state, playAnimationCount);
            }
            bool isPlayState = false;
            for (int i = 0; i < stateEffects.Count; ++i)
            {
                GuiEffect effect = stateEffects[i];
                if (effect.ActiveUI == null)
                    continue;
                
                if (effect.ActiveUI.CurrentAnimateMode != Ani.Animate.Loop && effect.ActiveUI.IsShowBreakOffMsg()  )
                    Debug.LogWarning(name + " PlayEffectAnimation(" + state + ") " + effect.ActiveUI.name + " animation state: " + effect.ActiveUI.AnimationState + "  has been break off. ");
                
                effect.ActiveUI.AnimationState = state;
                effect.ActiveUI.ClearAnimation();
                if (effect.AnimationList.Count > 0)
                {
                    bool isPlayTransAnim = false;
                    for (int j = 0; j < effect.AnimationList.Count; ++j)
                    {
                        Animator.AnimationObj anim = effect.AnimationList[j];
                        if (anim.EffectMode == EffectMode.transAnim)
                        {
                            effect.ActiveUI.AddAnimate(anim);
                            isPlayTransAnim = true;
                        }
                        else if (anim.EffectMode == EffectMode.frameAnim)
                        {
                            effect.ActiveUI.PlayerFrameAnimation(anim);
                        }
                        else if (anim.EffectMode == EffectMode.uvAnim)
                        {
                            effect.ActiveUI.PlayerUVAnimation(anim);
                        }
                        else if (anim.EffectMode == EffectMode.audio)
                        {
                            if (mGuiAudio != null)
                                mGuiAudio.PlayAudio(anim);
                            else
                                CyterixDebug.Log(CyterixDebug.Type.Info, CyterixDebug.Level.Warning, "GuiAudio is null");
                        }
                    }
                    if (isPlayTransAnim)
                    {
                        if (effect.ActiveUI == this)
                            isPlayState = true;
                        // Trans animations are queued one by one and then started once per effect.
                        // The callback points back to this element with the state as its
                        // parameter, so OnTransAnimateFinish can count down the right entry.
                        effect.ActiveUI.StartAnimation(effect.IsLoop ? Ani.Animate.Loop : Ani.Animate.Once, gameObject, "OnTransAnimateFinish", state);
                    }
                }

                foreach (GuiEffect.GuiEventAnim guiEventAnim in effect.GuiEventAnimList)
                {
                    guiEventAnim.Run();
                }
            }
            // A hide with no trans animation running on this element itself finishes at once. This
            // is what lets IsVisible commit the hidden flag in the same call.
            if(state == GuiState.hide && !isPlayState)
                OnAnimateFinish(state);
        }
        /// <summary>
        /// The hidden flag is committed only while StateValue is still 2 and hide effects exist, so
        /// a show that arrived during the hide (StateValue 1) keeps the element visible.
        /// </summary>
        private void OnAnimateFinish(GuiState state )
        {
            if (StateValue == 2 && mEffectList.ContainsKey(GuiState.hide))
                IsVisible = false;
            if (OnPlayAnimationFinish != null)
                OnPlayAnimationFinish(state);
        }
        /// <summary>
        /// Its name matches the callback message string passed to StartAnimation in
        /// PlayEffectAnimation, so the two must stay in step. With a count of 2, the first call
        /// leaves 1 and the second reaches 0 and finishes the state.
        /// </summary>
        private void OnTransAnimateFinish(GuiState state)
        {
            if (mAnimationCount == null || !mAnimationCount.ContainsKey(state))
                return;
            mAnimationCount[state] = mAnimationCount[state] - 1;
            if (mAnimationCount[state] <= 0)
            {
                mAnimationCount[state] = 0;
                OnAnimateFinish(state);
            }
        }
        public GuiState AnimationState
        {
            get { return mAnimationState; }
            set { mAnimationState = value; }
        }
        /// <summary>
        /// These private wrappers forward to mAnimator; PlayEffectAnimation calls them on other
        /// elements' ActiveUI. They require an Animator component, since mAnimator is read from the
        /// object in OnConstructor.
        /// </summary>
        private void AnimateTo(float Duration, GameObject CallbackObj, object CallbackMsg, object CallbackParams, bool isScaledDT, params object[] args)
        {
            mAnimator.AnimateTo(this, Duration, CallbackObj, CallbackMsg, CallbackParams, isScaledDT, args);
        }

        private void AnimateFrom(float Duration, GameObject CallbackObj, object CallbackMsg, object CallbackParams, bool isScaledDT, params object[] args)
        {
            mAnimator.AnimateFrom(this, Duration, CallbackObj, CallbackMsg, CallbackParams, isScaledDT, args);
        }

        private void AnimateBy(float Duration, GameObject CallbackObj, object CallbackMsg, object CallbackParams, bool isScaledDT, params object[] args)
        {
            mAnimator.AnimateBy(this, Duration, CallbackObj, CallbackMsg, CallbackParams, isScaledDT, args);
        }

        private void AddAnimate(Animator.AnimationObj anim)
        {
            mAnimator.AddAnimate(anim);
        }

        private void StartAnimation(Ani.Animate AnimateMode, GameObject CallbackObj, object CallbackMsg, object CallbackParams)
        {
            mAnimator.StartAnimation(AnimateMode, CallbackObj, CallbackMsg, CallbackParams);
        }
        private void StopAnimation()
        {
            mAnimator.StopAnimation();
        }
        public void ClearAnimation()
        {
            mAnimator.ClearAnimation(gameObject);
        }
        private bool IsShowBreakOffMsg()
        {
            return mAnimator.IsShowBreakOffMsg();
        }
        private Ani.Animate CurrentAnimateMode
        {
            get { return mAnimator.AnimateMode; }
        }
        /// <summary>
        /// Empty hooks called on an effect's ActiveUI for uvAnim and frameAnim entries; subclasses
        /// override them to actually play.
        /// </summary>
        protected virtual void PlayerUVAnimation(Animator.AnimationObj anim)
        {
        }

        protected virtual void PlayerFrameAnimation(Animator.AnimationObj anim)
        {
        }
        private int mCustomValue = 0;
        public int CustomValue
        {
            get { return mCustomValue; }
            set { mCustomValue = value; }
        }
        /// <summary>
        /// Created on first set; each value holds either the raw string or an object converted from
        /// it.
        /// </summary>
        private CyterixSTL.Dictionary<string, object> mCustomProperties;
        /// <summary>
        /// With a type name, the type is looked up through CyterixConvert, falling back to a
        /// UnityEngine type of that name. If neither resolves, the raw string is stored. An
        /// existing key is overwritten.
        /// </summary>
        public void SetCustomProperty(string propertyName, string value ,string typeName )
        {
            object objValue = value;
            if(!string.IsNullOrEmpty(typeName))
            {
                Type customType = CyterixConvert.GetType(typeName);
                if (customType == null )
                {
                    customType = Type.GetType(string.Format("UnityEngine.{0}, UnityEngine, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", typeName));
                }
                if (customType != null)
                {
                    objValue = CyterixConvert.ToProperty(customType, value);
                }
            }
            if (mCustomProperties == null)
                mCustomProperties = new CyterixSTL.Dictionary<string, object>();
            if (mCustomProperties.ContainsKey(propertyName))
            {
                mCustomProperties[propertyName] = objValue;

            }
            else
                mCustomProperties.Add(propertyName, objValue);
        }
        /// <summary>
        /// A value whose runtime type is exactly T is returned as stored. Any other value is read
        /// as a string, converted to T and written back, so later reads take the direct path. A
        /// missing name or an empty store gives default(T).
        /// </summary>
        public T GetCustomProperty<T>(string propertyName)
        {
            if (mCustomProperties == null)
                return default(T);
            if (mCustomProperties.ContainsKey(propertyName ))
            {
                if (mCustomProperties[propertyName].GetType().Equals(typeof(T)))
                    return (T)(mCustomProperties[propertyName]);
                else
                {
                    T obj =(T) CyterixConvert.ToProperty(typeof(T), (string)mCustomProperties[propertyName]);
                    mCustomProperties[propertyName] = obj;
                    return obj;
                }
            }
            return default(T);
        }
        /// <summary>
        /// Matches names containing prefixName anywhere, not only at the start, in SortedKey order.
        /// Returns null when no properties are set or when none match.
        /// </summary>
        public CyterixSTL.Dictionary<string, object> GetCustomProperties(string prefixName)
        {
            if (mCustomProperties == null)
                return null;
            CyterixSTL.Dictionary<string, object> properties = null;
            foreach (string propertyName in mCustomProperties.SortedKey)
            {
                if (propertyName.Contains(prefixName))
                {
                    if (properties == null)
                        properties = new CyterixSTL.Dictionary<string, object>();
                    properties.Add(propertyName, mCustomProperties[propertyName]);
                }
            }
            return properties;
        }

        /// <summary>
        /// Draws the element's on-screen world extent, Size times Scale times ParentScale, centred
        /// on its transform.
        /// </summary>
        protected void OnDrawGizmosSelected()
        {
            
            Gizmos.color = Color.green;
            Vector3 v = Vector3.zero;
            v.x = Size.x * Scale.x * ParentScale.x;
            v.y = Size.y * Scale.y * ParentScale.y;
            v.z = 0;
            Gizmos.DrawWireCube(transform.position, v);
        }
        /// <summary>
        /// Draws only for the focused UI (green) or the active widget (yellow), and scales by
        /// ScreenProportion instead of ParentScale.
        /// </summary>
        protected void OnDrawGizmos()
        {
            Gizmos.color = Color.yellow;
            if (InstanceService<GuiService>.Instance.FocusUI == this)
            {
                Gizmos.color = Color.green;
            }
            else if (InstanceService<GuiService>.Instance.ActiveWidget != this)
                return;
            Vector3 v = Vector3.zero;
            v.x = Size.x * Scale.x * GuiService.ScreenProportion.x;
            v.y = Size.y * Scale.y * GuiService.ScreenProportion.y;
            v.z = 0;
            Gizmos.DrawWireCube(transform.position, v);
        }

        /// <summary>
        /// Set by the code to 1 while shown and 2 while hidden or while a hide is playing; it
        /// starts at 0.
        /// </summary>
        private int mStateValue = 0;
        public int StateValue
        {
            get { return mStateValue; }
            set { mStateValue = value; }
        }

        private string mAbsolutePath = string.Empty;

        /// <summary>
        /// Built on first read from the names of all ancestors joined by "/", for example
        /// Root/Panel/Button, and then cached, so later reparenting or renaming does not change it.
        /// </summary>
        public string AbsolutePath
        {
            get
            {
                if (!string.IsNullOrEmpty(mAbsolutePath))
                    return mAbsolutePath;
                Transform parentTrans = transform.parent;
                String path = name;
                while (parentTrans != null)
                {
                    path = parentTrans.name + "/" + path;
                    parentTrans = parentTrans.parent;
                }
                return mAbsolutePath = path;
            }
        }

        private CyterixSTL.Dictionary<string, GuiEvent> mGuiEvents;
        public CyterixSTL.Dictionary<string, GuiEvent> GuiEvents
        {
            get { return mGuiEvents; }
        }
        /// <summary>
        /// The first event with a given name wins; a duplicate is logged and ignored, and only an
        /// accepted event gets this element set as its parent UI.
        /// </summary>
        public void AddGuiEvent(GuiEvent guiEvent)
        {
            if(mGuiEvents == null)
                mGuiEvents = new CyterixSTL.Dictionary<string, GuiEvent>();
            if (mGuiEvents.ContainsKey(guiEvent.Name))
            {
                CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Warning, name + ".AddGuiEvent already has gui event: " + guiEvent.Name);
                return;
            }
            guiEvent.SetParentUI(this);
            mGuiEvents.Add(guiEvent.Name, guiEvent);
        }
        /// <summary>
        /// Trigger ids of a UI's visible event: 1 opens it, 2 closes it.
        /// </summary>
        public enum ButtonEffect
        {
            OpenUI = 1,
            CloseUI = 2,
        }
        /// <summary>
        /// The GuiState is passed on as its integer value, as the event index.
        /// </summary>
        public BaseUI TriggerGuiEvent(string eventName, GuiState state, bool isUseComponent = true)
        {
            return TriggerGuiEvent(eventName, (int)state, isUseComponent);
        }
        /// <summary>
        /// Returns whatever the event's TriggerEvent returns, or null when no event has that name.
        /// </summary>
        public BaseUI TriggerGuiEvent(string eventName , int idx, bool isUseComponent = true )
        {
            GuiEvent guiEvent = GetGuiEvent(eventName);
            if (guiEvent != null)
                return guiEvent.TriggerEvent(idx, isUseComponent);
            return null;
        }
        /// <summary>
        /// Returns null both when no events were ever added and when the name is unknown.
        /// </summary>
        public GuiEvent GetGuiEvent(string eventName)
        {
            if (mGuiEvents == null)
                return null;
            GuiEvent guiEvent = null;
            mGuiEvents.TryGetValue(eventName, out guiEvent);
            if (guiEvent == null)
                return null;
            return guiEvent;
        }
    }
}
