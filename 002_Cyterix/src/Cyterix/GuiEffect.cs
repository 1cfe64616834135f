/*
 * Builds lists of UI animations and GUI event triggers for one GuiState, aimed at a target BaseUI.
 * The constructor resolves the target from a name pattern filled with the owning UI's name; if no
 * such object exists yet, the pattern is kept and the owning UI is used meanwhile. AddAnimation
 * records "To" tween commands whose string property values are converted against the target.
 * Through the list overload, a pending target leaves the raw properties in UserData until OnInit
 * finds the target, repoints each animation and fills its properties, so OnInit must run before
 * those animations are used.
 */
namespace Cyterix
{
    using System;
    using CyterixSTL;

    public class GuiEffect
    {
        /// <summary>
        /// Set only when the target could not be found at construction; OnInit clears it after its
        /// single retry.
        /// </summary>
        string mAffectedUiName;
        List<Animator.AnimationObj> mAnimationList;
        BaseUI mActiveUI;
        GuiState mGuiState;
        bool mIsLoop;

        public GuiEffect(BaseUI ui, string activeUi, GuiState state)
        {
            mGuiState = state;
            // An empty name means the owning UI animates itself.
            if (activeUi == null || activeUi == "")
            {
                mActiveUI = ui;
            }
            else
            {
                var trans = default(UnityEngine.Transform);
                // activeUi is a format pattern; the owning UI's name is substituted into it before
                // any lookup.
                var uiName = CyterixConvert.StringFormat(activeUi, ui.name);
                // The lookup order is the owning UI itself, then a direct child by that name, then
                // any object in the scene.
                if (ui.name == uiName)
                    trans = ui.transform;
                else
                    trans = ui.transform.FindChild(uiName);

                if (trans == null)
                {
                    var obj = UnityEngine.GameObject.Find(uiName);
                    if (obj != null)
                        trans = obj.transform;
                }

                if (trans != null)
                {
                    var widget = trans.GetComponent(typeof(Widget)) as Widget;
                    // A target found without a Widget component is logged, and mActiveUI keeps its
                    // default.
                    if (widget == null)
                    {
                        CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Error, "GuiEffect " + ui.name + "'s affected ui " + activeUi + " is not found Widget Comp");
                    }
                    else
                        mActiveUI = widget.BaseUI;
                }
                else
                {
                    // Nothing found yet: the owning UI is used and the raw pattern is kept so that
                    // OnInit can look again later.
                    mActiveUI = ui;
                    mAffectedUiName = activeUi;
                }
            }

            mAnimationList = new List<Animator.AnimationObj>();
            mGuiEventAnimList = new List<GuiEventAnim>();
        }

        public void OnInit()
        {
            if (mAffectedUiName != null && mAffectedUiName != "")
            {
                var trans = default(UnityEngine.Transform);
                // mActiveUI still holds the owning UI here, so this produces the same name as the
                // constructor did.
                var uiName = CyterixConvert.StringFormat(mAffectedUiName, mActiveUI.name);
                // Only a scene-wide search is made here; there is no child lookup.
                var obj = UnityEngine.GameObject.Find(uiName);
                if (obj != null)
                    trans = obj.GetComponent<UnityEngine.Transform>();

                if (trans == null)
                {
                    CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Error, "GuiEffect " + mActiveUI.name + " cant not found affected ui " + uiName);
                }
                else
                {
                    var widget = trans.GetComponent(typeof(Widget)) as Widget;
                    if (widget == null)
                    {
                        CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Error, "GuiEffect " + mActiveUI.name + "'s affected ui " + uiName + " is not found Widget Comp");
                    }
                    else
                    {
                        mActiveUI = widget.BaseUI;

                        // Animations recorded earlier are pointed at the found target, and any
                        // properties held in UserData are converted against it and added. UserData
                        // is then cleared so this runs only once. Animations from the params
                        // overload have no UserData and only get the new Obj.
                        foreach (var anim in mAnimationList)
                        {
                            anim.Obj = mActiveUI;
                            var props = (List<EffectProperty>)anim.UserData;
                            if (props == null)
                                continue;
                            foreach (var p in props)
                            {
                                if (p.Value == null)
                                    p.SetObject(mActiveUI);

                                anim.Properties.Add(p.Name, p.Value);
                            }
                            anim.UserData = null;
                        }
                    }
                }
                // Cleared even when the lookup failed, so OnInit retries at most once.
                mAffectedUiName = null;
            }
        }

        public List<Animator.AnimationObj> AnimationList { get { return mAnimationList; } }
        public BaseUI ActiveUI { get { return mActiveUI; } }
        public GuiState GuiState { get { return mGuiState; } }
        public bool IsLoop { get { return mIsLoop; } set { mIsLoop = value; } }
        /// <summary>
        /// Same as the next overload with a delay of zero.
        /// </summary>
        public void AddAnimation(EffectMode mode, float duration, bool isScaledDT, params EffectProperty[] args)
        {
            AddAnimation(mode, duration, 0.0f, isScaledDT, args);
        }
        /// <summary>
        /// String properties are converted at once against the current mActiveUI, even while a
        /// target name is still pending. The delay is stored as a "delay" property.
        /// </summary>
        public void AddAnimation(EffectMode mode, float duration, float delay, bool isScaledDT, params EffectProperty[] args)
        {
            var anim = new Animator.AnimationObj();
            anim.EffectMode = mode;
            anim.Obj = mActiveUI;
            anim.Cmd = "To";
            anim.Duration = duration;
            anim.isScaledDT = isScaledDT;
            foreach (var arg in args)
            {
                if (arg.Value == null)
                    arg.SetObject(mActiveUI);

                anim.Properties.Add(arg.Name, arg.Value);
            }
            anim.Properties.Add("delay", delay);
            mAnimationList.Add(anim);
        }
        public void AddAnimation(EffectMode mode, float duration, float delay, bool isScaledDT, List<EffectProperty> args)
        {
            var anim = new Animator.AnimationObj();
            anim.EffectMode = mode;
            anim.Obj = mActiveUI;
            anim.Cmd = "To";
            anim.Duration = duration;
            anim.isScaledDT = isScaledDT;
            // While the target is pending, conversion is put off: the whole list is held in
            // UserData for OnInit, and only the delay property is added now.
            if (string.IsNullOrEmpty(mAffectedUiName))
            {
                foreach (var arg in args)
                {
                    if (arg.Value == null)
                    {
                        // A failed conversion is logged, and the property is still added with a
                        // null value.
                        try
                        {
                            arg.SetObject(mActiveUI);
                        }
                        catch (Exception e)
                        {
                            CyterixDebug.Log(CyterixDebug.Type.System, CyterixDebug.Level.Error, mActiveUI.name + " AddAnimation " + mGuiState + " Set property : '" + arg.Name + " value " + arg.ValueString + "' exception: " + e.Message);
                        }
                    }
                    anim.Properties.Add(arg.Name, arg.Value);
                }
            }
            else
                anim.UserData = args;
            anim.Properties.Add("delay", delay);
            mAnimationList.Add(anim);
        }

        public class GuiEventAnim
        {
            #region Constructor
            int mTriggerIdx;
            GuiEvent mGuiEvent;
            string mEventName = "";
            public GuiEventAnim(string eventName, int triggerIdx)
            {
                mEventName = eventName;
                mTriggerIdx = triggerIdx;
            }
            #endregion

            /// <summary>
            /// The GuiEvent is looked up by name on the first run and cached. If the service has no
            /// such event, nothing fires, and the lookup is tried again on the next run.
            /// </summary>
            public void Run()
            {
                if (mGuiEvent == null)
                    mGuiEvent = InstanceService<GuiService>.Instance.GetGuiEvent(mEventName);

                if (mGuiEvent != null)
                    mGuiEvent.TriggerEvent(mTriggerIdx, true);
            }
        }

        public List<GuiEventAnim> GuiEventAnimList { get { return mGuiEventAnimList; } }
        List<GuiEventAnim> mGuiEventAnimList;
        public void AddGuiEvent(string eventName, int triggerIdx)
        {
            mGuiEventAnimList.Add(new GuiEventAnim(eventName, triggerIdx));
        }
    }

    #region EffectProperty
    /// <summary>
    /// Holds either a ready value or a string to convert later, depending on which constructor was
    /// used.
    /// </summary>
    public class EffectProperty
    {
        object mValue;
        string mValueString;
        string mName = "";

        public EffectProperty(string property, object value)
        {
            mName = property;
            mValue = value;
        }

        public EffectProperty(string property, string value)
        {
            mName = property;
            mValueString = value;
        }

        public string Name { get { return mName; } }
        public object Value { get { return mValue; } }
        public string ValueString { get { return mValueString; } }
        public void SetObject(object obj)
        {
            // Only properties built from a string are converted; one built with an object value
            // keeps that value.
            if (mValueString == null) return;

            try
            {
                // The target type comes from the named property on obj, so the same string can
                // become different types for different targets.
                var valueObj = new CyterixProperty(obj, mName);
                mValue = CyterixConvert.ToProperty(valueObj.ValueType(), mValueString);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
    #endregion
}
