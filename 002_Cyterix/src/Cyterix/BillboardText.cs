/*
 * Renders a string as a Unity TextMesh on a child object loaded from a prefab chosen by the text
 * anchor, and keeps every setting in fields until that child exists. Assigning TextAnchor records
 * the prefab path and replays stored settings through InitText, but the child mesh is only created
 * by AutoRefreshGuiText once OnParseEnd has been called and the prefab path is set. With
 * AutoFormat on, FormatString rebuilds the mesh text piece by piece, measuring renderer bounds
 * after each piece to wrap lines within Size and to truncate with ReplaceText when the height
 * overflows. When IsParseColorCode is set, the text is split into color-tagged runs so wrapping
 * counts visible characters, and the tags are reinserted around each run. The child is placed at
 * an anchor-dependent corner of half of PosSize, plus TextOffset.
 */
namespace Cyterix
{
    using System;
    using System.Text;
    using System.Text.RegularExpressions;
    using UnityEngine;

    public class BillboardText : CyterixComponent
    {
        /// <summary>
        /// When true and the font is named "mainfont", the Text setter replaces ASCII hyphens with
        /// fullwidth ones.
        /// </summary>
        private bool mIsUseFullwidth = true;
        /// <summary>
        /// Appended to "GUIManager/" to pick a shader, used only when the font material's shader
        /// name does not already contain "GUIManager".
        /// </summary>
        private string mGUIManagerShaderName = "Text";


        public bool IsUseFullwidth
        {
            get
            {
                return mIsUseFullwidth;
            }
            set
            {
                mIsUseFullwidth = value;
            }
        }

        public string ShaderName
        {
            get
            {
                return mGUIManagerShaderName;
            }
            set
            {
                mGUIManagerShaderName = value;
            }
        }


        private string mText = "";
        /// <summary>
        /// Derived from the numeric suffix of the font name; the child's localScale is always
        /// mTextScale multiplied by this value.
        /// </summary>
        private float mFontScale = 1;
        /// <summary>
        /// Font size given to dynamic fonts; non-dynamic fonts get 0 so they keep their own size.
        /// </summary>
        private int mBaseFontSize = 20;
        private string mFontName = "";
        private float mLineSpacing = 1;
        /// <summary>
        /// A negative value leaves the renderer's sortingOrder as the prefab set it.
        /// </summary>
        public int SortingOrder = -1;
        private TextMesh mTextMesh;
        private bool mIsParseColorCode = false;
        /// <summary>
        /// Color-tagged runs of Text, parsed lazily by FormatString and reset to null whenever Text
        /// changes.
        /// </summary>
        private CyterixSTL.List<RichText> mRichTexts = null;
        /// <summary>
        /// Cache of the joined run texts, built by RealText and cleared together with mRichTexts.
        /// </summary>
        private string mRealText = null;
        private Font mFont = null;
        /// <summary>
        /// When zero or more, the render queue is raised by this value; when negative, it is
        /// lowered by Depth instead.
        /// </summary>
        private int mTransparentLayer = -1;
        private string mReplaceText = "";
        private FontStyle mFontStyle = FontStyle.Normal;
        /// <summary>
        /// This and the next field form the cache key for GetLimitLine; Vector2.zero and
        /// Vector3.zero mean nothing is cached yet.
        /// </summary>
        private Vector2 mLastGetLimitTextCountSize = Vector2.zero;
        private Vector3 mLastGetLimitTextCountScale = Vector3.zero;
        private float lineSize;
        private int mLimitLine;
        private Color mTextColor = Color.black;
        /// <summary>
        /// Empty until TextAnchor is assigned; FontName and AutoRefreshGuiText do nothing while it
        /// is empty.
        /// </summary>
        private string mPrefab = "";
        private TextAnchor mTextAnchor = TextAnchor.LowerRight;
        private float mTextMeshFontScale = 1;
        private bool mIsTextMeshFontScaleSet = false;
        /// <summary>
        /// Set by the inner FormatString when the text no longer fits the height, so the run loop
        /// stops adding runs.
        /// </summary>
        private bool mIsFormatOverflow = false;
        private float mDepth = 0;
        private Vector3 mTextScale = new Vector3(1, 1, 1);
        private Vector2 mSize = Vector2.zero;
        private Vector2 mPosSize = Vector2.zero;
        private Vector3 mTextOffset = Vector3.zero;
        private bool mIsVisible = true;
        /// <summary>
        /// Measured sizes are divided by this per axis. For example, a width of 120 with
        /// ParentScale.x 2 reports 60.
        /// </summary>
        private Vector2 mParentScale = Vector2.one;
        private bool mAutoFormat = false;
        /// <summary>
        /// When true, text wraps per character, with runs of Latin letters kept together; when
        /// false, it wraps per space-separated word.
        /// </summary>
        private bool mAsiaGrammarMode = true;
        /// <summary>
        /// Last measured size, returned by TextMeshSize only while no child mesh exists.
        /// </summary>
        private Vector2 mTextMeshSize = Vector2.zero;
        /// <summary>
        /// Goes through the TextMeshSize getter, so it measures the live renderer when the child
        /// exists.
        /// </summary>
        public Vector2 TextSize
        {
            get
            {
                return TextMeshSize;
            }
        }
        public bool IsParseColorCode
        {
            get
            {
                return mIsParseColorCode;
            }
            set
            {
                mIsParseColorCode = value;
                // Keeps TextMesh rich-text parsing in step, so the tags that FormatString
                // reinserts are interpreted rather than shown.
                if (mTextMesh != null)
                    mTextMesh.richText = value;
            }
        }

        /// <summary>
        /// 編輯模式用
        /// </summary>
        public delegate void OnTextMeshSizeChangedFunPtr(Vector2 size);
        /// <summary>
        /// Raised by the private TextMeshSize setter, which runs at the end of every inner
        /// FormatString pass.
        /// </summary>
        public OnTextMeshSizeChangedFunPtr OnTextMeshSizeChanged = null;
        public string Text
        {
            get
            {
                return mText;
            }

            set
            {
                // Assigning the same string again skips the reformat.
                if (mText != value)
                {
                    mText = value;
                    // 將全型字形的''-''轉成''－''
                    if (mIsUseFullwidth)
                    {
                        if (!string.IsNullOrEmpty(mText) && FontName.Equals("mainfont"))
                        {
                            mText = mText.Replace('-', '－');
                        }
                    }
                    CyterixConvert.RevertEscape(ref mText);
                    // Dropping the cached runs and joined text makes the next format pass re-parse
                    // the new string.
                    mRichTexts = null;
                    mRealText = null;
                    // Has no visible effect until parsing has ended and an anchor has been set.
                    AutoRefreshGuiText();
                }
            }
        }

        public string RealText
        {
            get
            {
                // Before any parse this returns Text itself, tags included.
                if (mRichTexts == null)
                    return Text;
                if (mRealText != null)
                    return mRealText;

                StringBuilder stringBuilder = new StringBuilder();
                for (int i = 0; i < mRichTexts.Count; i++)
                    stringBuilder.Append(mRichTexts[i].text);

                mRealText = stringBuilder.ToString();
                return mRealText;
            }
        }

        public void ResetFont()
        {
            // Does nothing when no FontService instance exists.
            if (!InstanceService<FontService>.IsNull())
            {
                FontName = InstanceService<FontService>.Instance.MainFontName;
            }
        }


        public string FontName
        {
            get
            {
                return mFontName;
            }
            set
            {
                mFontName = value;
                // Before TextAnchor is set, only the name is stored; InitText assigns it again
                // later so the font loads then.
                if (mPrefab == "")
                {
                    return;
                }

                // An empty name or a missing FontService leaves the font unchanged and skips the
                // refresh.
                if (value != "" && !InstanceService<FontService>.IsNull())
                {
                    if (value == InstanceService<FontService>.Instance.MainFontName)
                    {
                        // For the main font, the wrap mode follows the service's flag, overriding
                        // any earlier AsiaGrammarMode assignment.
                        AsiaGrammarMode = InstanceService<FontService>.Instance.IsMainFontAsiaLanguage;
                    }

                    mFont = InstanceService<FontService>.Instance.Load(value);
                    if (mFont != null && !string.IsNullOrEmpty(value))
                    {
                        int pos = value.LastIndexOf("_");
                        // An underscore at index 0 does not count, so a name such as "_12" gets no
                        // size suffix.
                        if (pos > 0)
                        {
                            string mesh_size = value.Substring(value.LastIndexOf("_") + 1);
                            if (!string.IsNullOrEmpty(mesh_size))
                            {
                                // If the suffix after the last underscore converts to 12, the
                                // scale becomes 12 × 1.5 = 18.
                                float scale = CyterixConvert.ToInt(mesh_size) * 1.5f;
                                if (mFontScale != scale)
                                {
                                    // A zero or negative result falls back to a scale of 1.
                                    if (scale > 0)
                                        mFontScale = scale;
                                    else
                                        mFontScale = 1;
                                    // The live mesh is rescaled only for scales above 1; a
                                    // fallback to 1 leaves its current localScale in place.
                                    if (mFontScale > 1)
                                    {
                                        if (mTextMesh != null)
                                            mTextMesh.transform.localScale = mTextScale * mFontScale;
                                    }
                                }
                            }
                        }
                        if (mTextMesh != null)
                        {
                            Renderer txtMeshRenderer = mTextMesh.GetComponent<Renderer>();
                            // Reapplies the material so the newly loaded font and its shader take
                            // effect on an existing mesh.
                            RefreshTextMeshMaterial(mTextMesh, txtMeshRenderer, mTextColor);
                        }
                    }
                    AutoRefreshGuiText();
                }
            }
        }

        public Font Font
        {
            get
            {
                return mFont;
            }
        }

        public int TransparentLayer
        {
            get
            {
                return mTransparentLayer;
            }
            set
            {
                mTransparentLayer = value;
                // Reassigning Depth runs its setter, which recomputes the render queue using the
                // new layer.
                Depth = Depth;
            }
        }

        public int RenderQueue
        {
            get
            {
                if (mTextMesh != null)
                    return mTextMesh.GetComponent<Renderer>().material.renderQueue;
                else
                    return 0;
            }
        }

        public string ReplaceText
        {
            get { return mReplaceText; }
            set { mReplaceText = value; }
        }

        public float LineSpacing
        {
            get
            {
                // Before the mesh exists the value is kept for CreateTxtMesh; afterwards it goes
                // only to the mesh and the field is not updated.
                if (mTextMesh == null)
                    return mLineSpacing;
                return mTextMesh.lineSpacing;
            }

            set
            {
                if (mTextMesh == null)
                {
                    mLineSpacing = value;
                    return;
                }
                mTextMesh.lineSpacing = value;
            }
        }

        public FontStyle FontStyle
        {
            get
            {
                // Same split as LineSpacing: the field is used before the mesh exists, the mesh
                // itself afterwards.
                if (mTextMesh == null)
                    return mFontStyle;

                return mTextMesh.fontStyle;
            }

            set
            {
                if (mTextMesh == null)
                {
                    mFontStyle = value;
                    return;
                }
                mTextMesh.fontStyle = value;
            }
        }

        /// <summary>
        /// Instantiates the anchor-specific prefab under this object and applies every stored
        /// setting. It returns null with a warning if the prefab is missing. AutoRefreshGuiText
        /// keeps the result, and GetLimitLine uses it for a temporary measuring mesh.
        /// </summary>
        private TextMesh CreateTxtMesh(Color color)
        {
            TextMesh txtMesh = null;
            GameObject objTxtMesh = CyterixResources.LoadGameObject("prefab/3D_Text_" + mTextAnchor.ToString());
            if (objTxtMesh == null)
            {
                CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Warning, "EditText can not found TextAnchor " + mTextAnchor + "'s prefab.");
                return null;
            }
            objTxtMesh.transform.parent = gameObject.transform;
            objTxtMesh.transform.localRotation = Quaternion.identity;
            objTxtMesh.name = "BillboardText";
            txtMesh = (TextMesh)objTxtMesh.GetComponent(typeof(TextMesh));

            Renderer txtMeshRenderer = txtMesh.GetComponent<Renderer>();
            RefreshTextMeshMaterial(txtMesh, txtMeshRenderer, color);

            txtMesh.gameObject.layer = gameObject.layer;
            txtMesh.lineSpacing = mLineSpacing;
            txtMesh.fontStyle = mFontStyle;
            txtMesh.transform.localScale = mTextScale * mFontScale;
            txtMesh.richText = mIsParseColorCode;
            txtMeshRenderer.enabled = IsVisible;
            // A size of 0 makes a non-dynamic font use its own size.
            txtMesh.fontSize = txtMesh.font.dynamic ? mBaseFontSize : 0;
            return txtMesh;
        }


        /// <summary>
        /// Applies the font material, shader and color only when a font is loaded. The render queue
        /// and sorting order are set in every case.
        /// </summary>
        private void RefreshTextMeshMaterial(TextMesh txtMesh, Renderer txtMeshRenderer, Color color)
        {
            if (mFont != null)
            {
                txtMeshRenderer.material = mFont.material;

                // Swaps the shader only when the font material's shader is not already a
                // GUIManager one, so custom properties are pushed just at that swap.
                if (!txtMeshRenderer.material.shader.name.Contains("GUIManager"))
                {
                    txtMeshRenderer.material.shader = Shader.Find("GUIManager/" + mGUIManagerShaderName);

                    // 把Shader的自訂參數帶到TextMesh上
                    EditText editTxt = gameObject.GetComponent<EditText>();
                    if (editTxt != null)
                    {
                        // Keys from EditText's "Shader" properties lose their first six characters
                        // to form the shader property name. Values of types other than Color,
                        // float, int and Vector4 are ignored.
                        CyterixSTL.Dictionary<string, object> shaderDict = editTxt.GetCustomProperties("Shader");
                        if (shaderDict != null)
                        {
                            foreach (string propertyName in shaderDict.Keys)
                            {
                                if (shaderDict[propertyName].GetType().Equals(typeof(Color)))
                                {
                                    txtMeshRenderer.material.SetColor(propertyName.Substring(6), (Color)shaderDict[propertyName]);
                                }
                                else if (shaderDict[propertyName].GetType().Equals(typeof(float)))
                                {
                                    txtMeshRenderer.material.SetFloat(propertyName.Substring(6), (float)shaderDict[propertyName]);
                                }
                                else if (shaderDict[propertyName].GetType().Equals(typeof(int)))
                                {
                                    txtMeshRenderer.material.SetInt(propertyName.Substring(6), (int)(shaderDict[propertyName]));
                                }
                                else if (shaderDict[propertyName].GetType().Equals(typeof(Vector4)))
                                {
                                    txtMeshRenderer.material.SetVector(propertyName.Substring(6), (Vector4)shaderDict[propertyName]);
                                }
                            }
                        }
                    }
                }
                // A white material color leaves tinting to the TextMesh color set next.
                txtMeshRenderer.material.color = Color.white;
                txtMesh.color = color;
                txtMesh.font = mFont;
            }
            // For example, with a shader queue of 3000 and a negative layer, Depth 5 gives 2995;
            // with layer 2 it gives 3002.
            txtMeshRenderer.material.renderQueue = txtMeshRenderer.material.shader.renderQueue - (mTransparentLayer < 0 ? ((int)mDepth) : (- mTransparentLayer));
            if (SortingOrder >= 0 )
                txtMeshRenderer.sortingOrder = SortingOrder;
        }

        /// <summary>
        /// Shows only the first length characters, for example to reveal text gradually; the child
        /// mesh must already exist.
        /// </summary>
        public void ShowText(int length)
        {
            if (length == 0)
            {
                mTextMesh.text = "";
                mTextMeshSize = new Vector2(0, 0);
                return;
            }

            if (mAutoFormat)
                mTextMesh.text = FormatString(mTextMesh, Size, mAsiaGrammarMode, true, length);
            else
            {
                // Without AutoFormat, length counts raw Text characters, tags included.
                if (length >= Text.Length)
                    mTextMesh.text = Text;
                else
                    mTextMesh.text = Text.Substring(0, length);
                Renderer txtMeshRenderer = mTextMesh.GetComponent<Renderer>();
                // Stores the size directly, so ParentScale is not applied and
                // OnTextMeshSizeChanged is not raised.
                mTextMeshSize = txtMeshRenderer.bounds.size;
            }
        }

        private void AutoRefreshGuiText()
        {
            // 全部解析完再刷新
            if (!mIsParseEnd)
            {
                return;
            }

            if (mPrefab == "")
            {
                return;
            }

            if (mTextMesh == null)
            {
                // The mesh is created lazily on the first refresh; later refreshes reuse it.
                mTextMesh = CreateTxtMesh(TextColor);
                if (mIsTextMeshFontScaleSet)
                    TextMeshFontScale = TextMeshFontScale;
                // Reassigning runs the TextScale setter, which reapplies localScale against the
                // current font scale.
                TextScale = TextScale;
            }
            if (mAutoFormat)
            {
                // Wrapping uses Size, while the position below uses PosSize.
                mTextMesh.text = FormatString(mTextMesh, Size, mAsiaGrammarMode);
            }
            else
            {
                mTextMesh.text = Text;
                Renderer txtMeshRenderer = mTextMesh.GetComponent<Renderer>();

                mTextMeshSize = txtMeshRenderer.bounds.size;
            }
            UpdateTextPosition(false);
        }

        // 取得行數限制
        public int GetLimitLine()
        {
            // Reuses the last answer while Size and TextScale are unchanged.
            if (mLastGetLimitTextCountSize == Size && mLastGetLimitTextCountScale == mTextScale)
                return mLimitLine;
            mLastGetLimitTextCountSize = Size;
            mLastGetLimitTextCountScale  = mTextScale;
            mLimitLine = 0;

            // A zero Size yields 0 lines without building a measuring mesh.
            if (mLastGetLimitTextCountSize == Vector2.zero) return mLimitLine;

            TextMesh tempTextMesh = CreateTxtMesh(Color.black);
            Renderer tempTextMeshRenderer = tempTextMesh.GetComponent<Renderer>();

            // Box height divided by one mesh's height, truncated. For example, Size.y 100 and a
            // mesh height of 24 give 4 lines.
            mLimitLine = (int)((Size.y / tempTextMeshRenderer.bounds.size.y));

            // The temporary mesh exists only for this measurement.
            CyterixResources.Destroy(tempTextMesh.gameObject);
            return mLimitLine;

        }

        private struct RichText
        {
            /// <summary>
            /// The opening tag exactly as written in the source text; it is empty for untagged
            /// runs.
            /// </summary>
            public string attribute;
            public RichTextType attribute_type;
            /// <summary>
            /// Visible characters of the run, without tags.
            /// </summary>
            public string text;
        }

        private enum RichTextType
        {
            color
        }

        // only for EditMode
        public void RefreshGuiText()
        {
        }

        public Color TextColor
        {
            get
            {
                return mTextColor;
            }
            set
            {
                mTextColor = value;
                // The color applies to a live mesh right away; otherwise CreateTxtMesh or InitText
                // applies it later.
                if (mTextMesh != null)
                    mTextMesh.color = value;
            }
        }

        public TextAnchor TextAnchor
        {
            get
            {
                return mTextAnchor;
            }
            set
            {
                // An empty prefab path also lets the first assignment pass, even when it equals
                // the default LowerRight.
                if (mTextAnchor != value || mPrefab == "")
                {
                    mTextAnchor = value;
                    // CreateTxtMesh builds the same path from mTextAnchor, so this path mainly
                    // marks that an anchor has been chosen.
                    mPrefab = "prefab/3D_Text_" + value;
                    InitText();
                }
            }
        }


        /// <summary>
        /// Replays stored values through their setters. The FontName setter loads the font and may
        /// call AutoRefreshGuiText, which can create the mesh.
        /// </summary>
        private void InitText()
        {
            if (mTextMesh != null)
                mTextMesh.transform.localScale = mTextScale * mFontScale;
            UpdateTextPosition(false);
            FontName = mFontName;
            TextColor = mTextColor;
            Depth = mDepth;
            IsVisible = mIsVisible;
        }
        public void SetTextMeshLayer(int layer)
        {
            if (mTextMesh != null)
                mTextMesh.gameObject.layer = layer;
        }


        public Vector3 TextScale
        {
            get
            {
                return mTextScale;
            }
            set
            {
                mTextScale = value;
                // Writes localScale only when it actually changes.
                if (mTextMesh != null && mTextMesh.transform.localScale != mTextScale * mFontScale)
                {
                    mTextMesh.transform.localScale = mTextScale * mFontScale;
                }
            }
        }

        public float TextMeshFontScale
        {
            get
            {
                return mTextMeshFontScale;
            }
            set
            {
                // Only the main font accepts this value; for other fonts the assignment is ignored
                // and mIsTextMeshFontScaleSet stays false.
                if (FontName == InstanceService<FontService>.Instance.MainFontName)
                {
                    // Values above 549 are clamped to 549 before being stored and cast to an
                    // integer font size.
                    if (value > 549f)
                    {
                        value = 549f;
                    }
                    mTextMeshFontScale = value;
                    mIsTextMeshFontScaleSet = true;
                    if (mTextMesh != null)
                        mTextMesh.fontSize = (int)mTextMeshFontScale;
                }
            }
        }

        public Vector2 Size
        {
            get
            {
                return mSize;
            }
            set
            {
                mSize = value;
                // Only repositions the mesh; the new Size affects wrapping at the next refresh,
                // ShowText or FormatString call.
                UpdateTextPosition();
            }
        }

        public Vector2 PosSize
        {
            get
            {
                return mPosSize;
            }
            set
            {
                // Only used by UpdateTextPosition; setting it does not move the mesh by itself.
                mPosSize = value;
            }
        }

        public Vector3 TextOffset
        {
            get
            {
                return mTextOffset;
            }
            set
            {
                mTextOffset = value;

                if (mTextMesh != null)
                    mTextMesh.transform.localPosition = mTextOffset;
                // Triggers a full refresh, which recomputes the anchored position and adds this
                // offset on top of it.
                AutoRefreshGuiText();
            }
        }

        public bool IsVisible
        {
            get
            {
                return mIsVisible;
            }
            set
            {
                mIsVisible = value;
                if (mTextMesh != null)
                {
                    Renderer renderer = mTextMesh.GetComponent<Renderer>();
                    renderer.enabled = IsVisible;
                }
            }
        }

        public float Depth
        {
            get
            {
                return mDepth;
            }
            set
            {
                mDepth = value;
                if (mTextMesh != null)
                {
                    // Sets the world-space z of the child, not its local z.
                    Vector3 tempPos = mTextMesh.transform.position;
                    tempPos.z = value;
                    mTextMesh.transform.position = tempPos;

                    Renderer txtMeshRenderer = mTextMesh.GetComponent<Renderer>();
                    // Same formula as in RefreshTextMeshMaterial, so Depth and TransparentLayer
                    // changes keep the queue consistent.
                    txtMeshRenderer.material.renderQueue = txtMeshRenderer.material.shader.renderQueue - (mTransparentLayer < 0 ? ((int)mDepth) : (-mTransparentLayer));
                }
            }
        }

        public void UpdateTextPosition() { UpdateTextPosition(true); }

        public Vector2 ParentScale
        {
            get
            {
                return mParentScale;
            }
            set
            {
                mParentScale = value;
            }
        }

        /// <summary>
        /// Places the child at the corner or edge of a box of PosSize centered on this object. For
        /// example, PosSize (200,100) with LowerRight gives (100,-50), then TextOffset is added.
        /// MiddleCenter stays at the origin.
        /// </summary>
        protected void UpdateTextPosition(bool isRefreshGuiText)
        {
            if (mTextMesh == null)
                return;
            Vector3 pos = Vector3.zero;
            Vector2 size = PosSize;
            size.x = size.x / 2;
            size.y = size.y / 2;
            switch (mTextAnchor)
            {
                case TextAnchor.MiddleCenter:
                    break;

                case TextAnchor.LowerCenter:
                    pos.y = pos.y - size.y;
                    break;

                case TextAnchor.LowerLeft:
                    pos.x = pos.x - size.x;
                    pos.y = pos.y - size.y;
                    break;

                case TextAnchor.UpperCenter:
                    pos.y = pos.y + size.y;
                    break;
                case TextAnchor.UpperRight:
                    pos.x = pos.x + size.x;
                    pos.y = pos.y + size.y;
                    break;
                case TextAnchor.UpperLeft:
                    pos.x = pos.x - size.x;
                    pos.y = pos.y + size.y;
                    break;
                case TextAnchor.MiddleLeft:
                    pos.x = pos.x - size.x;
                    break;
                case TextAnchor.MiddleRight:
                    pos.x = pos.x + size.x;
                    break;
                case TextAnchor.LowerRight:
                    pos.x = pos.x + size.x;
                    pos.y = pos.y - size.y;
                    break;
            }

            mTextMesh.transform.localPosition = pos + TextOffset;
        }

        public bool AsiaGrammarMode
        {
            get
            {
                return mAsiaGrammarMode;
            }
            set
            {
                mAsiaGrammarMode = value;
            }
        }

        public bool AutoFormat
        {
            get
            {
                return mAutoFormat;
            }
            set
            {
                mAutoFormat = value;
            }
        }

        public Vector2 TextMeshSize
        {
            get
            {
                if (mTextMesh != null)
                {
                    Vector2 value;
                    Renderer txtMeshRenderer = mTextMesh.GetComponent<Renderer>();
                    value.x = txtMeshRenderer.bounds.size.x;
                    // The y arithmetic below reduces to the bounds height, since localPosY cancels
                    // out.
                    value.y = mTextMesh.transform.localPosition.y;
                    float localPosY = mTextMesh.transform.localPosition.y;
                    float height = txtMeshRenderer.bounds.size.y;
                    value.y -= localPosY - height;
                    // For example, bounds of (120,30) with ParentScale (2,2) report (60,15).
                    value.x = value.x * (1 / mParentScale.x);
                    value.y = value.y * (1 / mParentScale.y);
                    return value;
                }
                return mTextMeshSize;
            }

            private set
            {
                mTextMeshSize = value;
                // ParentScale is divided out here, so callers pass raw renderer bounds.
                mTextMeshSize.x = mTextMeshSize.x * (1 / mParentScale.x);
                mTextMeshSize.y = mTextMeshSize.y * (1 / mParentScale.y);
                if (OnTextMeshSizeChanged != null)
                    OnTextMeshSizeChanged(mTextMeshSize);
            }
        }

        public string FormatString(bool isFixSize = true)
        {
            // Returns an empty string before the child mesh exists.
            if (mTextMesh == null)
                return "";
            return FormatString(mTextMesh, Size, mAsiaGrammarMode, isFixSize);
        }
        private string FormatString(TextMesh trgTextMesh, Vector2 size, bool isAsiaGrammarMode)
        {
            return FormatString(trgTextMesh, size, isAsiaGrammarMode, true, -1);
        }

        /// <summary>
        /// Writes the wrapped text into trgTextMesh and returns it. showLength counts visible
        /// characters across runs. For example, with runs "Hello" and a colored "World", showLength
        /// 7 keeps all of "Hello", then cuts the second run to "Wo" and stops.
        /// </summary>
        private string FormatString(TextMesh trgTextMesh, Vector2 size, bool isAsiaGrammarMode,bool isFixSize, int showLength = -1)
        {
            string formatText = Text;
            // Without a measurable renderer, the text comes back unwrapped.
            if (trgTextMesh == null || trgTextMesh.GetComponent<Renderer>() == null)
            {
                return formatText;
            }

            if (formatText == "")
            {
                return formatText;
            }


            if (mIsParseColorCode && mRichTexts == null)
                mRichTexts = DeserializeRichText(formatText);

            // The inner formatter appends to the existing mesh text, so it must start empty.
            trgTextMesh.text = "";

            if (mRichTexts == null)
            {
                // A showLength of -1 or 0 means the full text.
                if (showLength > 0 && showLength < formatText.Length)
                {
                    formatText = formatText.Substring(0, showLength);
                }
                return FormatString(formatText, trgTextMesh, size, isAsiaGrammarMode,isFixSize);
            }

            int pos = 0;
            for (int i = 0; i < mRichTexts.Count; i++)
            {
                RichText richText = mRichTexts[i];
                // Skips entries with no visible text, such as an opening tag followed directly by
                // its closing tag.
                if (string.IsNullOrEmpty(richText.text)) continue;
                formatText = richText.text;
                
                // Reaching showLength exactly also ends the loop after this run.
                bool releaseLoop = (pos + formatText.Length) == showLength;
                if (showLength > 0 && (pos + formatText.Length) > showLength)
                {
                    int showEndPos = showLength - pos;
                    formatText = formatText.Substring(0, showEndPos);
                    releaseLoop = true;
                }

                if (string.IsNullOrEmpty(richText.attribute))
                {
                    FormatString(formatText, trgTextMesh, size, isAsiaGrammarMode,isFixSize);
                }
                else
                {
                    // Records where this run starts so the opening tag goes in front of its
                    // wrapped text and the end tag after it. Tags are absent while the run is
                    // measured.
                    int insertStartPos = trgTextMesh.text.Length;
                    FormatString(formatText, trgTextMesh, size, isAsiaGrammarMode ,isFixSize);
                    trgTextMesh.text = trgTextMesh.text.Insert(insertStartPos, richText.attribute) + GetRichTextTypeEndTag(richText.attribute_type);
                }

                // Stops at the requested length or once the height overflowed, so later runs are
                // not appended.
                if (releaseLoop || mIsFormatOverflow)
                    break;
                pos = pos + formatText.Length;
            }
            return trgTextMesh.text;
        }

        /// <summary>
        /// Appends text to the mesh one piece at a time and re-measures after each piece. A piece
        /// that makes the line too wide moves to a new line. A piece that overflows the height ends
        /// formatting with truncation when isFixSize is true; when it is false, growth in height is
        /// allowed.
        /// </summary>
        private string FormatString(string text, TextMesh trgTextMesh, Vector2 size, bool isAsiaGrammarMode, bool isFixSize )
        {
            mIsFormatOverflow = false;
            string[] splitString = null;
            int length = 0;
            if (isAsiaGrammarMode)
            {
                // In Asia mode each character is a piece, except that runs of Latin letters are
                // gathered into one piece below.
                length = text.Length;
            }
            else
            {
                // Words are rejoined with single spaces, and a space is added before the first
                // word whenever the mesh already holds text from earlier runs.
                splitString = text.Split(' ');
                length = splitString.Length;
            }
            Vector2 textMesh = Vector2.zero;
            for (int i = 0; i < length; ++i)
            {
                string ascii;
                if (isAsiaGrammarMode)
                {
                    if (text[i] >= 'A' && text[i] <= 'Z' || text[i] >= 'a' && text[i] <= 'z')
                    {
                        ascii = "";
                        for (; i < length; i++)
                        {
                            if (text[i] == ' ') break;
                            if (!(text[i] >= 'A' && text[i] <= 'Z' || text[i] >= 'a' && text[i] <= 'z'))
                                break;
                            ascii = ascii + text[i];
                        }
                        // Steps back so the outer ++i lands on the character that ended the letter
                        // run instead of skipping it.
                        i--;
                    }
                    else
                    {
                        ascii = "" + text[i];
                    }
                    trgTextMesh.text = trgTextMesh.text + ascii;
                }
                else
                {

                    ascii = "" + splitString[i];

                    trgTextMesh.text = trgTextMesh.text + ((trgTextMesh.text.Length > 0) ? " " : "") + ascii;
                }
                Renderer txtMeshRenderer = trgTextMesh.GetComponent<Renderer>();
                textMesh = txtMeshRenderer.bounds.size;
                bool isReturn = false;
                // A wrapped line that is still wider than the box, for example a single word that
                // alone exceeds size.x, ends the loop after one pass.
                while (textMesh.x > size.x)
                {

                    if (textMesh.x > size.x)
                    {
                        // Takes the piece that caused the overflow back off the end.
                        trgTextMesh.text = trgTextMesh.text.Substring(0, trgTextMesh.text.Length - ascii.Length);
                        // Re-adds the piece on a new line if height still remains, or always when
                        // isFixSize is false.
                        if (textMesh.y < size.y || isFixSize == false)
                        {
                            if (ascii != "")
                            {
                                trgTextMesh.text = trgTextMesh.text + "\n" + ascii;
                            }
                            // Re-measures after the line break so the height check below sees the
                            // new line.
                            textMesh = (Vector2)txtMeshRenderer.bounds.size;
                        }
                    }
                    if (textMesh.y > size.y)
                    {
                        if (isFixSize)
                        {
                            // Drops the last piece; endpos is floored at 0 in case the piece is
                            // longer than the text.
                            int endpos = trgTextMesh.text.Length - ascii.Length;
                            if (endpos < 0)
                                endpos = 0;
                            trgTextMesh.text = trgTextMesh.text.Substring(0, endpos);
                            if (!string.IsNullOrEmpty(mReplaceText))
                            {
                                // The replacement covers exactly as many trailing characters as it
                                // has. For example, "..." removes the last three characters and
                                // appends "...". If the text left is shorter than the replacement,
                                // all of it is replaced.
                                int replaceLength = mReplaceText.Length;
                                string result = trgTextMesh.text.Substring(0, Math.Max(0, trgTextMesh.text.Length - replaceLength));
                                trgTextMesh.text = result + mReplaceText;
                            }
                            // Set before leaving so the run loop in the other overload stops as
                            // well.
                            mIsFormatOverflow = true;
                            isReturn = true;
                            break;
                        }
                    }
                    if (textMesh.x > size.x)
                        break;
                }
                if (isReturn) break;
            }
            // Goes through the private setter, which divides by ParentScale and raises
            // OnTextMeshSizeChanged.
            TextMeshSize = textMesh;
            return trgTextMesh.text;
        }


        /// <summary>
        /// Set by OnParseEnd; AutoRefreshGuiText does nothing until it is true.
        /// </summary>
        private bool mIsParseEnd = false;
        /// <summary>
        /// Set by OnInitEnd; OnParseEnd only refreshes when it is already true.
        /// </summary>
        private bool mIsInitEnd = false;
        /// <summary>
        /// 此元件全部解析完
        /// </summary>
        public void OnParseEnd()
        {
            mIsParseEnd = true;
            if (mIsInitEnd)
                AutoRefreshGuiText();
            // Reapplies visibility to a renderer that may have been created by the refresh above.
            IsVisible = IsVisible;
        }
        /// <summary>
        /// 此元件全部初始化完
        /// </summary>
        public void OnInitEnd()
        {
            // Refreshes immediately, but this still has no effect until OnParseEnd has run.
            mIsInitEnd = true;
            AutoRefreshGuiText();
        }


        void OnDrawGizmosSelected()
        {
            // In the editor, draws a red wire box around the child's renderer bounds while this
            // object is selected.
            if (mTextMesh == null)
            {
                return;
            }
            Renderer renderer = mTextMesh.GetComponent<Renderer>();
            Vector3 pos = renderer.bounds.center;
            Vector3 size = renderer.bounds.size;
            Gizmos.color = Color.red;
            Gizmos.DrawWireCube(pos, size);
        }

        private string GetRichTextTypeEndTag(RichTextType type)
        {
            // Gives the closing tag for a run type; unknown types get an empty string.
            switch (type)
            {
                case RichTextType.color:
                    return "</color>";
            } 
            return "";
        }

        private CyterixSTL.List<RichText> DeserializeRichText(string richText)
        {

            // The capture groups make Split keep the tags as separate elements. Only double-quoted
            // six-character color codes match.
            Regex regex = new Regex("(<color=\"#\\w{6}\">)|(</color>)");
            string[] values = regex.Split(richText);

            bool isColorItem = false;
            int colorItemIdx = 0;
            CyterixSTL.List<RichText> datas = new CyterixSTL.List<RichText>();

            for (int i = 0; i < values.Length; i++)
            {
                string val = values[i];
                // Whitespace-only pieces are dropped, including spaces that sit alone between
                // tags.
                if (val.Trim().Length == 0)
                    continue;

                if (!regex.IsMatch(val))  // not atribute
                {
                    // Text following an opening tag is stored on that tag's entry. For example,
                    // a<color="#ff0000">b</color>c produces the entries a, b with its tag, and c.
                    if (isColorItem)
                    {
                        RichText dataTxt = datas[colorItemIdx];
                        dataTxt.text = val;
                        datas[colorItemIdx] = dataTxt;
                    }
                    else
                    {
                        RichText dataNewTxt = new RichText();
                        dataNewTxt.text = val;
                        datas.Add(dataNewTxt);
                        colorItemIdx = datas.Count;
                    }
                }
                else
                {
                    if (val.Contains("</color>"))
                    {
                        // A closing tag ends the colored run, so the next text becomes a new
                        // untagged entry.
                        colorItemIdx = datas.Count;
                        isColorItem = false;
                    }
                    else if (Regex.IsMatch(val, "<color=\"#\\w{6}\">"))
                    {
                        RichText data2 = new RichText();
                        data2.attribute = val;
                        data2.attribute_type = RichTextType.color;
                        datas.Add(data2);
                        // Points at the new entry so the text that follows is attached to it.
                        colorItemIdx = datas.Count - 1;
                        isColorItem = true;
                    }
                }
            }
            return datas;
        }
    }
}
