/*
 * Keeps a static handle to the live adventure chapter-map UI so other code can set its title or
 * visibility; the handle is set on construction and cleared on destroy.
 */
using Cyterix;

/// <summary>
/// 使用 : 冒險時候的UI,主要是翻章節地圖時會用到的
/// </summary>
internal class AdventureUIComp : CyterixComponent
{
    BaseUI mUi;
    EditText mTitleEditText;
    static public AdventureUIComp Instance { get; private set; }

    protected override void OnConstructor()
    {
        Instance = this;
        mUi = GetComponent<BaseUI>();
        BaseUI titleBg = mUi.GetChild("AreaSelectTitle_Image");
        mTitleEditText = titleBg.GetComponentInChildren<EditText>();
    }

    protected override void OnCompDestroy()
    {
        Instance = null;
    }

    public void SetTitleText(string msg)
    {
        mTitleEditText.Text = msg;
    }

    public void SetVisible(bool isVisible)
    {
        mUi.IsVisible = isVisible;
    }
}
