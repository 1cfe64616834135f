/*
 * Builds widget trees from XML layout resources. LoadLayout fetches a text asset through
 * ResourceGroupService and parses it with SecurityParser, and ParseLayout and ParseSingleLayout
 * walk the elements recursively, dispatching on the tag. Widgets are made by WidgetFactoryService
 * factories and registered with GuiService, and a widget of type layout loads another layout file
 * as a nested subtree. Instance fields carry state across that recursion: mTempSize hands a nested
 * layout's size to its root widget, mIsParseLayoutWidget and mRootLayoutFileName let only the
 * outermost file finish top-level widgets through SetParseEnd, and mCommonEffectDic holds common
 * effects whose target widget does not exist yet. Top-level loads with sorting enabled end by
 * asking GuiService to re-sort UI depth.
 */
using System;
using Mono.Xml;
using UnityEngine;
using System.Collections;
using System.Security;
using System.Security.Permissions;
using System.Xml;
using Cyterix;
using Component = UnityEngine.Component;
using CyterixSTL;

namespace Cyterix
{
    public class LayoutService : InstanceService<LayoutService>
    {
        /// <summary>
        /// 将widget作为根节点加载到场景中了，直接return就可以了
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="useComponent"></param>
        public void LoadLayout(string filename, bool useComponent)
        {
            // Discards the created widget and always uses the InGame layer with depth sorting and
            // components enabled.
            LoadLayout(filename, null, null, true, useComponent, GuiLayer.InGame);
        }

        public BaseUI LoadLayout(string filename)
        {
            return LoadLayout(filename, null);
        }

        public BaseUI LoadLayout(string filename, BaseUI parent)
        {
            return LoadLayout(filename, parent, null);
        }

        public BaseUI LoadLayout(string filename, BaseUI parent, string rootName)
        {
            // A child layout inherits its parent's GuiLayer. Without a parent it goes on InGame.
            GuiLayer layer = GuiLayer.InGame;
            if (parent != null)
                layer = parent.GuiLayer;

            return LoadLayout(filename, parent, rootName, layer);
        }

        public BaseUI LoadLayout(string filename, BaseUI parent, string rootName, GuiLayer layer)
        {
            return LoadLayout(filename, parent, rootName, true, true, layer);
        }

        public IEnumerator WaitLoadLayout(string filename, BaseUI parent, string rootName, GuiLayer layer)
        {
            BaseUI widget = LoadLayout(filename, parent, rootName, true, true, layer);
            // Coroutine that yields false until the widget reports IsInited. It ends at once when
            // the load returned null.
            while (widget != null && !widget.IsInited)
            {
                yield return false;
            }
        }

        public SecurityParser LoadLayoutToXml(string filename)
        {
            TextAsset loadedObject = null;
            try
            {

                // A loading exception is logged and handled like a missing asset, so the method
                // returns null.
                loadedObject = (TextAsset)InstanceService<ResourceGroupService>.Instance.LoadResource(ResourceGroupService.ResourceGroup.Layout,
                                                                                    filename, null, true);
            }
            catch (Exception e)
            {

                Debug.LogError("filename: " + filename + " " + e.Message);
            }

            if (loadedObject == null)
            {
                Debug.LogError("can't load layout: " + filename);
                return null;
            }

            SecurityParser r = new SecurityParser();
            try
            {
                // An XML error is only logged, and the parser is still returned to the caller.
                r.LoadXml(loadedObject.text);
            }
            catch (Exception e)
            {
                Debug.LogError("layout: " + filename + ".xml \n" + e.Message);
            }

            return r;
        }

        public BaseUI LoadLayout(string filename, BaseUI parent, string rootName, bool isSort, bool useComponent, GuiLayer layer)
        {
            bool isSucess;
            return LoadLayout(filename, parent, rootName, isSort, useComponent, layer, out isSucess);
        }

        public BaseUI LoadLayout(string filename, BaseUI parent, string rootName, bool isSort, bool useComponent, GuiLayer layer, out bool isSuccess)
        {
            // isSuccess stays false when the resource cannot be loaded. Otherwise it comes from
            // ParseLayout.
            isSuccess = false;

            SecurityParser xmlParser = LoadLayoutToXml(filename);
            if (xmlParser == null)
            {
                return null;
            }

            BaseUI ret = null;


            try
            {
                ret = ParseLayout(filename, xmlParser.ToXml(), parent, rootName, null, useComponent, layer, out isSuccess);
            }
            catch (Exception ex)
            {

                // Parse exceptions are logged with the file name and then rethrown to the caller.
                Debug.LogError("ParseLayout error: " + filename + ".xml\n" + ex.Message);

                throw ex;

            }

            // Sorting happens only for top-level loads with isSort set. Nested loads from
            // CreateWidget and ParseEffect pass false, so the outer call sorts once.
            if (isSort && parent == null)
            {
                InstanceService<GuiService>.Instance.SortUiDepth();
            }

            return ret;
        }

        /// <summary>
        /// 生成ui
        /// </summary>
        /// <param name="filename">Filename.</param>
        /// <param name="xml">Xml.</param>
        /// <param name="parent">Parent.</param>
        /// <param name="rootName">Root name.</param>
        /// <param name="isSort">If set to <c>true</c> is sort.</param>
        /// <param name="useComponent">If set to <c>true</c> use component.</param>
        /// <param name="layer">Layer.</param>
        public BaseUI LoadLayout(string filename, SecurityElement xml, BaseUI parent, string rootName, bool isSort, bool useComponent, GuiLayer layer)
        {
            // Same as the overload above but takes an already parsed element, so no resource is
            // loaded.
            bool isSuccess = false;
            BaseUI ret = null;
            try
            {
                ret = ParseLayout(filename, xml, parent, rootName, null, useComponent, layer, out isSuccess);
            }
            catch (Exception ex)
            {

                Debug.LogError("ParseLayout error: " + filename + ".xml\n" + ex.Message);

                throw ex;

            }

            if (isSort && parent == null)
            {

                InstanceService<GuiService>.Instance.SortUiDepth();
            }
            return ret;
        }

        private BaseUI ParseLayout(string filename, SecurityElement xml, BaseUI parent, string rootName,
                                               WidgetFactory factory, bool useComponent, GuiLayer layer, out bool isSucess)
        {
            isSucess = false;
            // A null element or one without children yields null with isSucess false.
            if (xml == null || xml.Children == null || xml.Children.Count == 0)
            {
                return null;
            }

            BaseUI ret = null;
            // Each child is parsed in order, but only the last child's result and success flag are
            // returned. For a document root holding two Widget elements, the second widget is
            // returned.
            foreach (SecurityElement symbol in xml.Children)
            {
                ret = ParseSingleLayout(filename, symbol, parent, rootName, factory, useComponent, layer, out isSucess);
            }

            return ret;
        }

        /// <summary>
        /// Widgets created without a parent during the current outermost parse. EndParse calls
        /// SetParseEnd on each of them and then clears the list.
        /// </summary>
        private readonly List<BaseUI> mParentWidgets = new List<BaseUI>();
        public BaseUI ParseSingleLayout(string filename, SecurityElement xml, BaseUI parent, string rootName,
                                                 WidgetFactory factory, bool useComponent, GuiLayer layer, out bool isSucess)
        {
            isSucess = false;
            BaseUI ret = null;
            // Event children are not built now. They are handed to a GuiEvent for later creation.
            if (xml.Tag == "Event")
            {
                isSucess = true;
                ParseEvent(filename, xml, parent, rootName, layer, useComponent);
            }
            else if (xml.Tag == "Widget")
            {
                // StartParse runs only for parentless widgets outside a nested layout load. The
                // first file recorded stays the root until EndParse is called with the same name.
                if (parent == null && !mIsParseLayoutWidget)
                {
                    StartParse(filename);
                }
                WidgetFactory newFactory;

                ret = ParseWidget(filename, xml, parent, rootName, layer, useComponent, out newFactory);

                // Recurses into the widget's children with the new widget as parent and its
                // factory, so Property children are applied through that factory.
                ParseLayout(filename, xml, ret, rootName, newFactory, useComponent, layer, out isSucess);

                if (ret != null)
                {
                    if (parent == null)
                    {
                        if (!mParentWidgets.Contains(ret))
                            mParentWidgets.Add(ret);
                    }
                    else
                    {
                        // A child added under a parent that already finished parsing is finished
                        // directly, because EndParse only covers mParentWidgets.
                        if (parent.IsParseEnd)
                            ret.SetParseEnd(false);
                    }
                }


                if (parent == null && !mIsParseLayoutWidget)
                {

                    EndParse(filename);

                    // After the root file finishes, common effects stored under the widget's
                    // AbsolutePath are applied to that widget.
                    if (ret != null && mCommonEffectDic.ContainsKey(ret.AbsolutePath))
                    {
                        foreach (SecurityElement effectElement in mCommonEffectDic[ret.AbsolutePath])
                        {
                            ParseEffect(effectElement, ret, GuiLayer.InGame);
                        }
                    }
                }

                isSucess = ret != null;
            }
            else if (xml.Tag == "Property")
            {
                // Property, CustomProperty and Effect apply to the parent and return it, so their
                // result is the enclosing widget.
                ret = parent;
                this.ParseProperty(xml, ret, factory, useComponent);
                isSucess = true;
            }
            else if (xml.Tag == "CustomProperty")
            {
                ret = parent;
                this.ParseCustomProperty(xml, ret, factory, useComponent);
                isSucess = true;
            }
            else if (xml.Tag == "Effect")
            {
                ret = parent;
                this.ParseEffect(xml, ret, layer);
                isSucess = true;
            }
            else if (xml.Tag == "CommonEffect")
            {
                // ret is still null here, because ParseCommonEffect finds its targets by name.
                // This tag therefore returns null with isSucess false.
                this.ParseCommonEffect(xml, ret);
            }
            return ret;
        }

        private void ParseEvent(string filename, SecurityElement xml, BaseUI parent, string rootName, GuiLayer layer,
                                         bool useComponent)
        {
            if (xml == null || xml.Children == null || xml.Children.Count == 0)
            {
                return;
            }

            GuiEvent guiEvent = new GuiEvent();
            guiEvent.Name = CyterixConvert.StringFormat(xml.Attribute("name"), rootName);
            if (string.IsNullOrEmpty(guiEvent.Name))
            {
                CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Warning, "filename: " + filename + " GuiEvent not found name");
                return;
            }

            foreach (SecurityElement symbol in xml.Children)
            {
                if (symbol.Tag == "Widget")
                {
                    guiEvent.AddWaitCreateLayout(filename, symbol, parent, rootName, layer);
                }
                else if (symbol.Tag == "Trigger")
                {
                    string index = symbol.Attribute("index");
                    if (index == null)
                    {
                        CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Warning, "filename: " + filename + " GuiEvent " + guiEvent.Name + " trigger has not index");
                        // A trigger without an index abandons the whole event, including triggers
                        // already added, so it is never registered.
                        return;
                    }

                    bool canIgnore = false;
                    string strCanIgnore = symbol.Attribute("can_ignore");
                    if (strCanIgnore != null)
                    {
                        canIgnore = CyterixConvert.ToBool(strCanIgnore);
                    }

                    int triggerIndex = CyterixConvert.ToInt(index);
                    foreach (SecurityElement property in symbol.Children)
                    {
                        if (property.Tag == "Property")
                        {
                            string uiPath = property.Attribute("ui");
                            // The ui path is formatted only when rootName is non-null.
                            if (rootName != null)
                                uiPath = CyterixConvert.StringFormat(uiPath, rootName);
                            guiEvent.AddTrigger(triggerIndex, uiPath, property.Attribute("key"), property.Attribute("value"), canIgnore);
                        }
                    }
                }
            }

            // With a parent, the event is stored on the parent and the parent is registered with
            // GuiService. Otherwise the event itself is registered.
            if (parent != null)
            {
                parent.AddGuiEvent(guiEvent);
                InstanceService<GuiService>.Instance.AddGuiEvent(parent);
            }
            else
            {
                InstanceService<GuiService>.Instance.AddGuiEvent(guiEvent);
            }
        }

        private BaseUI ParseWidget(string filename, SecurityElement xml, BaseUI parent, string rootName, GuiLayer layer,
                                           bool useComponent, out WidgetFactory factory)
        {
            bool isLayout;
            BaseUI ret = CreateWidget(filename, xml, parent, rootName, layer, useComponent, out factory, out isLayout);
            if (ret == null)
            {
                // CreateWidget sets its flag true only when a nested layout load reported success.
                // Every other null result logs the not-widget error.
                if (!isLayout)
                    CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Error,
                                    "Layout Parse Error " + xml.Attribute("type") + " is not widget");

                return null;
            }

            Vector2 pos, size, scale;

            ParserTransform(xml, out pos, out size, out scale);

            // The position is applied only when it differs from CyterixUtils.DefaultPosition, and
            // scale only when it is non-zero.
            if (pos != CyterixUtils.DefaultPosition)
            {
                ret.Pos = pos;
            }

            // Size precedence is an explicit size attribute, then an existing non-zero Size, then
            // mTempSize from an enclosing layout element, then the parent's Size.
            if (size != Vector2.zero)
            {
                ret.Size = size;
            }
            else if (ret.Size == Vector2.zero)
            {
                if (mTempSize != null)
                {
                    ret.Size = CyterixConvert.ToVector2(mTempSize);
                    // mTempSize is cleared after first use, so only the first sized widget in the
                    // nested layout receives it.
                    ClearTempTransform();
                }
                else if (parent != null)
                {
                    ret.Size = parent.Size;
                }
            }

            if (scale != Vector2.zero)
            {
                ret.Scale = scale;
            }

            return ret;
        }

        private static void ParserTransform(SecurityElement xml, out Vector2 pos, out Vector2 size, out Vector2 scale)
        {
            // Absent attributes leave DefaultPosition or zero, which ParseWidget treats as unset.
            // An explicit zero size or scale is therefore handled the same as a missing one.
            pos = CyterixUtils.DefaultPosition;
            size = Vector2.zero;
            scale = Vector2.zero;

            string strPos = xml.Attribute("pos");
            if (strPos != null)
            {
                pos = CyterixConvert.ToVector2(strPos);
            }


            string strSize = xml.Attribute("size");
            if (strSize != null)
            {
                size = CyterixConvert.ToVector2(strSize);
            }

            string strScale = xml.Attribute("scale");
            if (strScale != null)
            {
                scale = CyterixConvert.ToVector2(strScale);
            }
        }

        //Window可以在xml里设置Size属性
        //用于独立在某个GuiLayer上的布局
        private string mTempSize;
        private void SetTempTransform(SecurityElement xml)
        {
            // Stores the size attribute of a layout or effect element, which may be null, for the
            // root widget of the layout it loads.
            mTempSize = xml.Attribute("size");
        }
        private void ClearTempTransform()
        {
            mTempSize = null;
        }

        /// <summary>
        /// True while a nested layout file is loading. It stops parentless widgets in that file
        /// from starting or ending the root parse.
        /// </summary>
        private bool mIsParseLayoutWidget = false;
        /// <summary>
        /// Only the first nested file is recorded. Deeper nested loads therefore cannot clear the
        /// flag early, because EndParseLayoutWidget needs a matching name.
        /// </summary>
        private string mLayoutWidgetFileName;
        private void StartParseLayoutWidget(string file)
        {
            mIsParseLayoutWidget = true;
            if (mLayoutWidgetFileName == null)
                mLayoutWidgetFileName = file;
        }
        private void EndParseLayoutWidget(string file)
        {
            if (mLayoutWidgetFileName != null && mLayoutWidgetFileName == file)
            {
                mIsParseLayoutWidget = false;
                mLayoutWidgetFileName = null;
            }
        }

        /// <summary>
        /// The first parentless file that starts parsing. Only EndParse with this same name
        /// finishes the collected widgets.
        /// </summary>
        private string mRootLayoutFileName;

        private void StartParse(string file)
        {
            if (mRootLayoutFileName == null)
                mRootLayoutFileName = file;
        }

        private void EndParse(string file)
        {
            // Calls for files other than the recorded root are ignored, so nested files do not
            // finish the outer widgets early.
            if (mRootLayoutFileName != file)
                return;

            foreach (BaseUI ui in mParentWidgets)
            {
                ui.SetParseEnd(false);
            }
            mParentWidgets.Clear();

            mRootLayoutFileName = null;

        }

        private BaseUI CreateWidget(string filename, SecurityElement xml, BaseUI parent, string rootName, GuiLayer layer,
                                            bool useComponent, out WidgetFactory factory, out bool isSuccess)
        {
            factory = null;
            isSuccess = false;
            // A layout type loads another file as a subtree. Any other type is created by its
            // factory and registered with GuiService.
            if (xml == null)
            {
                return null;
            }

            string strWidgetType = xml.Attribute("type");
            if (strWidgetType == null)
            {
                CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Error,
                                "Layout Parse Error " + filename + " can not fount type");
                return null;
            }

            string name = xml.Attribute("name");
            if (name == null)
            {
                // Without a name attribute, the widget is named after its type.
                name = strWidgetType;
            }

            if (rootName != null)
            {
                name = CyterixConvert.StringFormat(name, rootName);
            }

            BaseUI ret = null;
            if (strWidgetType == "layout")
            {
                //Layout type="layout"只是个占位作用
                //实际上在layout目录下的layout文件才是真正意义上的layout

                string filename2 = xml.Attribute("layout");
                if (filename2 == null)
                {
                    CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Error,
                                    "Layout Parse Error " + filename + " can not fount layout");
                    return null;
                }

                string strLayer = xml.Attribute("layer");
                // A layer attribute overrides the layer that was passed in.
                GuiLayer guiLayer = strLayer == null ? layer : (GuiLayer)CyterixConvert.ToEnum(typeof(GuiLayer), strLayer);
                // The temp size and the nested-load flag are set before the load and cleared in
                // finally even if it throws, so later widgets do not inherit them.
                SetTempTransform(xml);
                StartParseLayoutWidget(filename2);
                try
                {
                    // The nested load passes the formatted name as its rootName and disables
                    // sorting.
                    ret = LoadLayout(filename2, parent, name, false, useComponent, guiLayer, out isSuccess);
                }
                finally
                {
                    EndParseLayoutWidget(filename2);
                    ClearTempTransform();
                }

                if (ret == null && !isSuccess)
                {
                    CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Error,
                                    "Layout Parse Error " + filename + " load faile.");
                    return null;
                }

                // The nested root's factory is looked up by its runtime type name, so Property
                // children of the layout element use that factory.
                if (ret != null)
                    factory = InstanceService<WidgetFactoryService>.Instance.GetFactory(ret.GetType().ToString());

            }
            else
            {
                // Factory keys are the type attribute with a Cyterix. prefix, so type Button looks
                // up Cyterix.Button.
                factory = InstanceService<WidgetFactoryService>.Instance.GetFactory("Cyterix." + strWidgetType);
                if (factory == null)
                {
                    CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Error,
                                    "Layout Parse Error can not fount factory " + strWidgetType);
                    return null;
                }

                GameObject go = factory.Create();

                // 产生Widget瞬间，只是构造函数执行时刻，还没有各种初始化
                // 所以，此时不能用一次性获得整个对象坐标的函数
                if (parent == null)
                {
                    // Parentless widgets are registered on a layer, and the layer attribute
                    // overrides the one passed in. Child widgets are attached to their parent.
                    string strLayer = xml.Attribute("layer");
                    GuiLayer guiLayer = strLayer == null ? layer : (GuiLayer)CyterixConvert.ToEnum(typeof(GuiLayer), strLayer);
                    ret = InstanceService<GuiService>.Instance.CreateWidget(go, name, guiLayer);
                }
                else
                {
                    ret = InstanceService<GuiService>.Instance.CreateWidget(go, name, parent);
                }

                if (ret != null)
                    ret.SetParseStart();
            }

            return ret;
        }

        private void ParseProperty(SecurityElement xml, BaseUI ui, WidgetFactory factory, bool useComponent)
        {
            // A missing key or value is only logged, and factory.Parse still receives the null.
            if (ui == null || factory == null)
            {
                return;
            }

            string uiPath = xml.Attribute("ui");
            string key = xml.Attribute("key");
            string val = xml.Attribute("value");

            if (key == null)
            {
                CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Warning,
                        ui.name + " key word \" key \" error. ");
            }

            if (val == null)
            {
                CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Warning,
                        ui.name + " key word \" value \" error. ");
            }
            factory.Parse(ui, key, val, uiPath, useComponent);

        }

        private void ParseCustomProperty(SecurityElement xml, BaseUI ui, WidgetFactory factory, bool useComponent)
        {
            // Handled like ParseProperty, but also passes the type attribute to the factory.
            if (ui == null || factory == null)
            {
                return;
            }
            string uiPath = xml.Attribute("ui");
            string key = xml.Attribute("key");
            string val = xml.Attribute("value");
            string type = xml.Attribute("type");

            if (key == null)
            {
                CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Warning,
                        ui.name + " key word \" key \" error. ");
            }

            if (val == null)
            {
                CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Warning,
                        ui.name + " key word \" value \" error. ");
            }

            factory.ParseCustomProperty(ui, key, val, type, uiPath);
        }

        private void ParseEffect(SecurityElement xml, BaseUI ui, GuiLayer layer)
        {
            //播动画的目标控件
            //如果为空,则播放控件自己的动画
            //不为空则是播放xml里的控件的动画

            string filename = xml.Attribute("layout");
            // With a layout attribute, that layout is loaded as a child of ui. Otherwise the Anim
            // children build effects for the given state.
            if (filename != null)
            {
                //是一个layout节点，加载此layout.
                //使用BaseUI.GetEffectAnimList接口来取动画信息。

                string strLayerr = xml.Attribute("layer");
                GuiLayer guiLayer = strLayerr == null ? layer : (GuiLayer)CyterixConvert.ToEnum(typeof(GuiLayer), strLayerr);
                SetTempTransform(xml);
                StartParseLayoutWidget(filename);
                try
                {
                    ui = LoadLayout(filename, ui, name, false, false, guiLayer);
                }
                finally
                {
                    EndParseLayoutWidget(filename);
                    ClearTempTransform();
                }
            }
            else
            {
                // A missing ui or state attribute ends the method without building any effects.
                if (ui == null)
                {
                    return;
                }

                string effectState = xml.Attribute("state");
                if (effectState == null)
                {
                    return;
                }

                string strUiName = xml.Attribute("ui");
                // A ui attribute redirects the effect to the widget that GetActiveUI resolves from
                // ui.
                if (!string.IsNullOrEmpty(strUiName))
                {
                    ui = WidgetFactory.GetActiveUI(ui, strUiName);
                }

                // Per-element cache keyed by target name, so several Anim children for the same
                // target add to one GuiEffect.
                var effects = new Dictionary<string, GuiEffect>();

                GuiState guiState = (GuiState)CyterixConvert.ToEnum(typeof(GuiState), effectState);
                string strReplace = xml.Attribute("replace");
                bool isReplace = (strReplace != null) && CyterixConvert.ToBool(strReplace);
                // With replace set, the widget's existing effects for this state are removed
                // first.
                if (isReplace)
                {
                    ui.RemoveEffect(guiState);
                }

                // Defaults to true and is overridden only by a non-empty isScaledDT attribute.
                bool isScaledDT = true;
                string strScaledDT = xml.Attribute("isScaledDT");
                if (!String.IsNullOrEmpty(strScaledDT))
                {
                    isScaledDT = CyterixConvert.ToBool(strScaledDT);
                }

                foreach (SecurityElement symbol in xml.Children)
                {
                    if (symbol.Tag != "Anim")
                        continue;
                    // 动画播放的控件, 可以不是这个xml节点本身，可以是它本身的子孙节点。

                    GuiEffect effect = null;
                    string uiName = symbol.Attribute("ui");

                    // Without a ui attribute, the Anim is keyed by the widget's own name, while
                    // CreateEffect still receives the raw null attribute.
                    if (uiName == null)
                    {
                        uiName = ui.name;
                    }

                    if (!effects.TryGetValue(uiName, out effect))
                    {
                        // With addition set, an existing effect is reused. If none exists the null
                        // is cached, and this target's Anim children are then skipped.
                        string strAddition = xml.Attribute("addition");
                        if (strAddition != null && CyterixConvert.ToBool(strAddition))
                        {
                            effect = ui.TryGetEffect(guiState, uiName);
                        }
                        else
                        {
                            effect = ui.CreateEffect(guiState, symbol.Attribute("ui"));
                        }
                        effects.Add(uiName, effect);
                    }

                    if (effect == null)
                    {
                        //这一句话一般不会执行，除非没有通过UI创建好Animation对象
                        continue;
                    }

                    string eventName = symbol.Attribute("event");

                    // An Anim with an event binds that event at its TriggerIdx and adds no
                    // animation.
                    if (eventName != null)
                    {
                        string strTriggerIndex = symbol.Attribute("TriggerIdx");
                        if (strTriggerIndex == null)
                        {
                            CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Error,
                                "Layout ParseEffect " + ui.name + " event can not found triggerIdx");
                            continue;
                        }

                        int triggerIndex = CyterixConvert.ToInt(strTriggerIndex);
                        effect.AddGuiEvent(eventName, triggerIndex);
                    }
                    else
                    {
                        // IsLoop is read from the Effect element, not the Anim, so every effect
                        // built here gets the same value.
                        string strIsLoop = xml.Attribute("IsLoop");
                        effect.IsLoop = strIsLoop != null && CyterixConvert.ToBool(strIsLoop);

                        EffectMode type = EffectMode.transAnim;
                        float duration = 0f;
                        float delay = 0f;
                        List<EffectProperty> properties = new List<EffectProperty>();
                        //读取动画的type duration 属性
                        foreach (System.Collections.DictionaryEntry de in symbol.Attributes)
                        {
                            // type, duration and delay are taken out and ui is skipped, and every
                            // other attribute becomes an EffectProperty. For example, an Anim with
                            // duration 0.5, delay 0.1 and one other attribute gives duration 0.5,
                            // delay 0.1 and one property.
                            string key = (string)de.Key;
                            string value = (string)de.Value;
                            if (key == "ui")
                            {
                                continue;
                            }
                            else if (key == "type")
                            {
                                type = (EffectMode)CyterixConvert.ToEnum(typeof(EffectMode), value);
                            }
                            else if (key == "duration")
                            {
                                duration = CyterixConvert.ToFloat(value);
                            }
                            else if (key == "delay")
                            {
                                delay = CyterixConvert.ToFloat(value);
                            }
                            else
                            {
                                if (guiState == GuiState.show && uiName == ui.name && key == "IsVisible" && CyterixConvert.ToBool(value))
                                {
                                    continue; //如果是显示动画设置的IsVisible，把它过滤出去；否则影响到刷飞行道具数字的动画。
                                }

                                if (guiState == GuiState.hide && uiName == ui.name && key == "IsVisible" && !CyterixConvert.ToBool(value))
                                {
                                    continue;    //如果是隐藏效果设置Visible还在消失前修改，那么播放效果时会看不见控件
                                }

                                EffectProperty property = new EffectProperty(key, value);
                                properties.Add(property);
                            }
                        }

                        effect.AddAnimation(type, duration, delay, isScaledDT, properties);
                    }
                }
            }

        }

        /// <summary>
        /// Common Effect elements waiting for a widget, keyed by full name. They are applied when a
        /// top-level widget with that AbsolutePath finishes parsing.
        /// </summary>
        Dictionary<string, List<SecurityElement>> mCommonEffectDic = new Dictionary<string, List<SecurityElement>>();

        /// <summary>
        /// 公共特效目前只支持ui节点和effect节点
        /// name属性只处理一个
        /// ui节点的name有且只能有一个
        /// 支持av的xml宏
        /// </summary>
        private void ParseCommonEffect(SecurityElement xml, BaseUI ui)
        {
            // All Ui names are collected first, so they apply to Effect children wherever they
            // appear. Each Effect is applied to or queued for every name, so two names and three
            // effects give six entries.
            List<string> uiNames = new List<string>();
            foreach (SecurityElement symbol in xml.Children)
            {
                if (symbol.Tag == "Ui")
                {
                    uiNames.Add(symbol.Attribute("name"));
                }
            }

            foreach (SecurityElement symbol in xml.Children)
            {
                if (symbol.Tag != "Effect")
                    continue;

                foreach (string fullName in uiNames)
                {
                    // A widget GuiService already knows gets the effect now. Otherwise the element
                    // is queued under that name.
                    BaseUI targetUi = InstanceService<GuiService>.Instance.GetWidget(fullName);
                    if (targetUi != null)
                    {
                        this.ParseEffect(symbol, targetUi, GuiLayer.InGame);
                    }
                    else if (mCommonEffectDic.ContainsKey(fullName))
                    {
                        mCommonEffectDic[fullName].Add(symbol);
                    }
                    else
                    {
                        var value = new List<SecurityElement>();
                        value.Add(symbol);

                        mCommonEffectDic.Add(fullName, value);
                    }
                }
            }
        }
    }
}
