/*
 * Builds bare widget objects and applies parsed layout entries to widgets. Parse and
 * ParseCustomProperty find the target by formatting the child name with the widget's name and
 * passing it to GetActiveUI. Parse then adds a component by type name or sets a property through
 * CyterixProperty, and ParseCustomProperty stores a custom property. GetActiveUI tries the widget
 * itself, then its descendants, then any scene object of that name, and returns the BaseUI held by
 * that object's Widget component.
 */
using UnityEngine;

namespace Cyterix
{
    public class WidgetFactory
    {
        public virtual GameObject Create()
        {
            // Every widget object gets Widget and Animator; subclasses add more after calling
            // base.Create.
            GameObject go = new GameObject();
            go.AddComponent(typeof(Widget));
            go.AddComponent(typeof(Animator));
            return go;
        }

        public virtual void Parse(BaseUI ui, string variable, string value, string child, bool useComponent)
        {
            // The child name is a format string with the widget's name as argument, so "{0}_Title"
            // on a widget named "Shop" targets "Shop_Title"; a null child targets the widget
            // itself.
            string _childName = child;
            if (ui != null && child != null)
            {
                _childName = CyterixConvert.StringFormat(child, ui.name);
            }

            BaseUI target_ui = GetActiveUI(ui, _childName);
            if (target_ui == null)
                return;

            if (variable == "Component")
            {
                // "Component" entries are ignored when useComponent is false.
                if (useComponent)
                {
                    Component insert_comp = target_ui.gameObject.AddComponent(GuiService.GetType(value));
                    if (insert_comp == null)
                    {
                        CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Error, target_ui.name + " Parse " + variable + " = " + value + "  Not Found Component.");
                        return;
                    }
                }
            }
            else
            {
                // A failing property parse is logged with the widget name and swallowed, so the
                // remaining layout entries still apply.
                try
                {
                    CyterixProperty prop = new CyterixProperty(target_ui, variable);
                    prop.Parse(value);
                }
                catch (System.Exception ex)
                {
                    CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Error, target_ui.name + " Parse " + variable + " = " + value + " " + ex.Message);
                }  
            }
        }

        public virtual void ParseCustomProperty(BaseUI ui, string variable, string value, string typeName, string child)
        {
            string _childName = child;
            if (ui != null && child != null)
            {
                _childName = CyterixConvert.StringFormat(child, ui.name);
            }

            BaseUI _ui = GetActiveUI(ui, _childName);
            if (_ui == null)
                return;
            _ui.SetCustomProperty(variable, value, typeName);
        }

        static public BaseUI GetActiveUI(BaseUI ui, string child)
        {
            BaseUI _ui = ui;
            // A null child returns the given widget unchanged; a failed lookup logs an error and
            // returns null, which makes callers skip the entry.
            if (child != null)
            {
                if(ui.name == child)
                {
                    return ui;
                }

                //在子节点中查找
                Transform trans = CyterixComponent.FindChild(ui.transform, child);
                if (trans == null)
                {
                    //查找全局不受父子关系影响的
                    GameObject nextUI = GameObject.Find(child);
                    if (nextUI != null)
                        trans = nextUI.transform;
                }

                if (trans == null)
                {
                    CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Error, "WidgetFactory parse error can not found child ui " + child);
                    return null;
                }

                // A match needs a Widget component with a BaseUI set; otherwise the lookup fails
                // like a missing child.
                Widget widget = (Widget)trans.GetComponent(typeof(Widget));
                if (widget == null || widget.BaseUI == null)
                {
                    CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Error, "WidgetFactory parse error can not found child ui " + child);
                    return null;
                }
                _ui = widget.BaseUI;
            }
            return _ui;
        }
    }

}
