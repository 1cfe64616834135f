/*
 * Declares a GUI layout service registered as Service_02, with entry points for loading and
 * parsing XML layouts. In the shown code every loader and parser returns null, Self returns null
 * and IsNull returns true. Callers must therefore handle a null layout, and MouseState stays at
 * none.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Cyterix;

[AddComponentMenu("Viewer/UIEditorMain")]
public class UIEditorMain : CyterixService
{

    /// <summary>
    /// Static access yields null and IsNull reports true, so code that checks IsNull before using
    /// Self never reaches an instance.
    /// </summary>
    public static UIEditorMain Self { get { return null; } }
    public static bool IsNull()
    {
        return true;
    }

    public enum MouseType
    {
        none,
        L_Mouse_Down,
        R_Mouse_Down,
    }
    /// <summary>
    /// Nothing in this class assigns the field, so MouseState reports its default, none.
    /// </summary>
    MouseType mMouseState;
    public MouseType MouseState { get { return mMouseState; } }

    public BaseUI ActiveUI { get { return null; } }

    protected override void OnConstructor()
    {
        // Registers the service under the Service_02 slot during construction.
        SetServiceType(ServiceType.Service_02);
    }

    protected override IEnumerator OnLoadData()
    {
        // Yields once, so the loading coroutine finishes after a single step.
        yield return true;
    }

    protected override void OnInit()
    {
        
    }

    protected override void OnCompDestroy()
    {

    }

    protected override void OnUpdate(float dt)
    {

    }

    public void SaveLayout(string fileName)
    {
        
    }
    /// <summary>
    /// 鼠标控制UI
    /// </summary>
    void UIControl()
    {
        
    }
    /// <summary>
    /// 设置激活UI
    /// </summary>
    void SetActiveUI()
    {
        
    }
    /// <summary>
    /// 设置拖动UI
    /// </summary>
    void SetMoveUI()
    {
        
    }

    void RefreshUIPos()
    {
    }

    void RefreshPos(BaseUI parent)
    {
        
    }

    public BaseUI LoadLayout(string filename)
    {
        // The public path runs LoadLayout(string), then CreateLayout, then the six-argument
        // overload, and returns that overload's result unchanged.
        return CreateLayout(filename);
    }

    /// <summary>
    /// 创建布局
    /// </summary>
    public BaseUI CreateLayout(string filename)
    {
        // Uses no parent, no root rename, sorting on, components off, and the InGame layer.
        return LoadLayout( filename,  null,  null, true, false, GuiLayer.InGame);
    }

    /// <summary>
    /// 加载Zip中的文件
    /// </summary>
    TextAsset LoadXml(string filename)
    {            
        return null;
    }

    /// <summary>
    /// 加载布局
    /// </summary>
    /// <param name="parent">是否指定布局父节点</param>
    /// <param name="rootName">布局根节点是否重名名</param>
    /// <param name="isSort">支持白瓷深度重排序</param>
    BaseUI LoadLayout(string filename, BaseUI parent, string rootName, bool isSort, bool useComponent, GuiLayer layer)
    {
        return null;
    }

    XmlNode GetCyterixGUINode(XmlDocument doc)
    {
        return null;
    }

    /// <summary>
    /// 解析xml文件  默认使用name属性作为根节点名称
    /// </summary>
    BaseUI ParseLayout(string filename, XmlNode xml, BaseUI parent, string rootName, WidgetFactory factory, bool useComponent, GuiLayer layer)
    {
        return null;
    }
    //工具使用的函数
    public BaseUI ParseSingleLayout(string filename, XmlNode xml, BaseUI parent, string rootName, WidgetFactory factory, bool useComponent, GuiLayer layer)
    {
        return null;
    }

    BaseUI ParseWidget(string filename, XmlNode xml, BaseUI parent, string rootName, GuiLayer layer, bool useComponent, out WidgetFactory factory)
    {
        // Out parameters must be assigned before returning, hence the null factory even though no
        // widget is built.
        factory = null;

        return null; ;
    }

    BaseUI CreateWidget(string filename, XmlNode xml, BaseUI parent, string rootName, GuiLayer layer, bool useComponent, out WidgetFactory factory)
    {
        // Reassigning the parameter changes only this local copy, not the caller's value.
        useComponent = false;//编辑器禁止使用Component 功能
        factory = null;
        return null;
    }

    void SetTempTransform(XmlNode xml)
    {
        
    }

    void ClearTempTransform()
    {
        
    }

    void StartParseLayoutWidget(string file)
    {
        
    }

    void EndParseLayoutWidget(string file)
    {
        
    }

    /// <summary>
    /// 开始解析文件通知
    /// </summary>
    void StartParse(string file)
    {
       
    }

    /// <summary>
    /// 解析文件完毕通知
    /// </summary>
    void EndParse(string file)
    {
       
    }

    void ParseEvent(string filename, XmlNode xml, BaseUI parent, string rootName, GuiLayer layer, bool useComponent)
    {
        
    }

    /// <summary>
    /// 解析位置 大小 放缩
    /// </summary>
    static void ParserTransform(XmlNode xml, out Vector2 pos, out Vector2 size, out Vector2 scale)
    {
        // All three outputs are assigned together, so callers receive zero vectors for position,
        // size and scale.
        pos = size = scale = UnityEngine.Vector2.zero;
    }

    /// <summary>
    /// 解析属性
    /// </summary>
    void ParseProperty(XmlNode xml, BaseUI ui, WidgetFactory factory, bool useComponent)
    {
        
    }

    //放在这里
    void ParseCustomProperty(XmlNode xml, BaseUI ui, WidgetFactory factory, bool useComponent)
    {
        
    }

    void ParseEffect(XmlNode xml, BaseUI ui, GuiLayer layer)
    {
        
    }

    void ParseCommonEffect(XmlNode xml, BaseUI ui)
    {
        
    }

    void TestLoad(string filename)
    {
       
    }
}
