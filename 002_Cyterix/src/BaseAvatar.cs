/*
 * Assembles a character from per-slot meshes through a CharacterGenerator and adds separately
 * loaded category models that hang off named bones. SetAvatar picks the character and clears the
 * slots. SetAvatarCategory(AvatarElementType, …) records slot choices, and OnUpdate submits them,
 * polls the generator's ConfigReady each frame, and then builds or rebuilds the character object.
 * Colour and texture requests that arrive before the character exists, or while a rebuild is
 * pending, are cached in arrays indexed by the enum and replayed after generation. Each
 * AvatarCategory loads its model asynchronously and calls back LoadAvatarCategoryModelComplete.
 * The character stays hidden, and the completion event waits, until no category with a model name
 * is still loading.
 */
using System.Collections.Generic;
using UnityEngine;
using Cyterix;

/// <summary>
/// 角色組合管理員
/// </summary>
public class BaseAvatar : AdvanceComponent
{
    #region Public variable
    /// <summary>
    /// 模型替換完成後觸發
    /// </summary>
    public OnLoadCharacterElementsCompleteFunPtr OnLoadCharacterElementsCompleteHandle;
    #endregion

    #region Private variable
    /// <summary>
    /// Avatar產生器
    /// </summary>
    private CharacterGenerator mGen;
    /// <summary>
    /// 角色設定值   key:status(Head、Body等)  value:角色設定值
    /// </summary>
    private Dictionary<string, CharacterElement> mCurrentUsedElements = new Dictionary<string, CharacterElement>();
    /// <summary>
    /// 替換角色組合
    /// </summary>
    private bool mIsChangeElements = false;
    /// <summary>
    /// 替換角色組合
    /// </summary>
    private bool mIsSetElements = false;
    /// <summary>
    /// 角色顏色清單
    /// </summary>
    private Color[] mChangeColorList;
    /// <summary>
    /// 角色貼圖清單
    /// </summary>
    private Texture[] mChangeTextureList;
    /// <summary>
    /// 是否替換過載入中的顏色
    /// </summary>
    private bool[] mIsChangeColorBeforeLoadComplete;
    /// <summary>
    /// 是否替換過載入中的貼圖
    /// </summary>
    private bool[] mIsChangeTextureBeforeLoadComplete;

    /// <summary>
    /// Names of dummy transforms that already received a gizmo cube, so a cube is created at most
    /// once per name; the list is created lazily on the first dummy.
    /// </summary>
    private CyterixSTL.List<string> mIsCreateDummyList = null;

    /// <summary>
    /// Set by SetAvatar and used as the prefix of every base mesh name built in SetAvatarCategory,
    /// so SetAvatar must come before slot changes.
    /// </summary>
    private string mCharacterName = "";
    #endregion

    #region Protected variable
    /// <summary>
    /// 角色模型
    /// </summary>
    protected GameObject mCharacterObj; // Character Loading
    /// <summary>
    /// 模型替換是否完成
    /// </summary>
    protected bool mLoadAvatarCategoryModelComplete = true; // 模型是否Load完成
    /// <summary>
    /// 設置骨架是否完成
    /// </summary>
    protected bool mIsSetAllBone = false;
    /// <summary>
    /// 程序動畫是否完成
    /// </summary>
    protected bool mIsOtherLoadComplete = true;
    /// <summary>
    /// Category models keyed by the names given to CreateAvatarCategory; loops walk them through
    /// SortedKey rather than by insertion order.
    /// </summary>
    protected CyterixSTL.Dictionary<string, AvatarCategory> mAvatarCategoryList = new CyterixSTL.Dictionary<string, AvatarCategory>();
    #endregion

    #region Important functions
    /// <summary>
    /// Its value is read by the generator in OnConstructor and passed to every CharacterElement,
    /// AvatarCategory and resource load, so an override must already give the right value when the
    /// component is constructed.
    /// </summary>
    protected virtual string GetVersion()
    {
        return null;
    }

    #region Get Function
    public string CharacterName
    {
        get { return mCharacterName; }
    }
    #endregion

    #endregion

    #region Virtual functions

    /// <summary>
    /// The four arrays have one slot per AvatarElementType value (seven, face = 0 to tail = 6), so
    /// (int)type is always a valid index into them.
    /// </summary>
    protected override void OnConstructor()
    {
        mGen = new CharacterGenerator(GetVersion());
        int length = System.Enum.GetValues(typeof(AvatarElementType)).Length;

        mChangeColorList = new Color[length];
        mChangeTextureList = new Texture[length];
        mIsChangeColorBeforeLoadComplete = new bool[length];
        mIsChangeTextureBeforeLoadComplete = new bool[length];
    }


    /// <summary>
    /// Releases the generator's data when the component is destroyed.
    /// </summary>
    protected override void OnCompDestroy()
    {
        mGen.ClearData();
    }

    /// <summary>
    /// 創造角色組合類別
    /// </summary>
    /// <param name="categorys"></param>
    protected void CreateAvatarCategory(params string[] categorys)
    {
        // Each name gets a new AvatarCategory wired to LoadAvatarCategoryModelComplete; afterwards
        // the load-complete flag is false until one of those callbacks sets it again.
        for (int step = categorys.Length, i = 0; i < step; i++)
        {
            AvatarCategory avatarCategory = new AvatarCategory(categorys[i], gameObject, this.GetVersion());
            avatarCategory.OnLoadComplete = LoadAvatarCategoryModelComplete;
            mAvatarCategoryList.Add(categorys[i], avatarCategory);
        }
        mLoadAvatarCategoryModelComplete = false;
    }
    #endregion

    #region Virtual functions
    /// <summary>
    /// Draw骨架
    /// </summary>
    protected void OnDrawGizmosSelected()
    {
        // Editor gizmo callback that draws the skeleton starting at the child named "Bip01";
        // nothing is drawn when it is absent.
        Transform trans = CyterixComponent.FindChild(transform, "Bip01");
        GetTotalChild(trans);
    }

    /// <summary>
    /// 提取角色物件骨架結構
    /// </summary>
    /// <param name="trans">提取目標</param>
    private void GetTotalChild(Transform trans)
    {
        // Walks the hierarchy depth-first. Each child is visited before the line from its parent
        // is drawn. Children whose names contain "Bip" get a green line from the parent, and other
        // children whose names contain "dummy" get a marker cube. The matches are case-sensitive.
        if (trans == null)
        {
            return;
        }
        Gizmos.color = Color.green;

        int childNumber = trans.childCount;
        if (childNumber > 0)
        {
            for (int i = 0; i < childNumber; i++)
            {
                GetTotalChild(trans.GetChild(i));
                if (trans.GetChild(i).name.Contains("Bip"))
                {
                    Gizmos.DrawLine(trans.position, trans.GetChild(i).position);
                }
                else if (trans.GetChild(i).name.Contains("dummy"))
                {
                    DrawDummy(trans.GetChild(i));
                }
            }
        }
    }

    private void DrawDummy(Transform trans)
    {
        if (mIsCreateDummyList != null && mIsCreateDummyList.Contains(trans.name))
        {
            return;
        }
        if (mIsCreateDummyList == null)
        {
            mIsCreateDummyList = new CyterixSTL.List<string>();
        }
        mIsCreateDummyList.Add(trans.name);
        // Adds a real primitive, not just a gizmo: a cube at one-tenth scale parented at the
        // dummy's origin. Its name "_cube" matches neither filter, so later walks skip it.
        GameObject gameObj = GameObject.CreatePrimitive(PrimitiveType.Cube);
        gameObj.name = "_cube";
        gameObj.transform.parent = trans;
        gameObj.transform.localPosition = Vector3.zero;
        gameObj.transform.localRotation = Quaternion.identity;
        gameObj.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
    }
    #endregion

    #region 其他Function
    #region Set function
    /// <summary>
    /// 替換角色於遊戲世界(每禎呼叫一次 同時會檢查狀態是否完畢)
    /// </summary>
    protected override void OnUpdate(float dt)
    {
        // Rebuild cycle: it starts only after SetAvatarCategory has flagged a change, submits the
        // slot table once, and then waits frame by frame for the generator.
        if (mIsChangeElements)
        {
            // mIsSetElements is reset by every SetAvatarCategory change, so a change made while
            // waiting resubmits the whole table on the next frame.
            if (!mIsSetElements)
            {
                mGen.SetCurrentConfiguration(mCurrentUsedElements);
                mIsSetElements = true;
            }

            if (mGen.ConfigReady)
            {
                // The first build creates the object. Later builds pass the existing object so the
                // generator works on it instead of creating another.
                mCharacterObj = mCharacterObj == null ? mGen.Generate() : mGen.Generate(mCharacterObj);
                mIsChangeElements = false;
                // Only an unparented object, which is a freshly created one, is moved under this
                // object at local origin and given this object's layer.
                if (mCharacterObj != null && mCharacterObj.transform.parent == null)
                {
                    mCharacterObj.transform.parent = gameObject.transform;
                    mCharacterObj.transform.localPosition = Vector3.zero;
                    mCharacterObj.transform.localRotation = Quaternion.identity;
                    CyterixComponent.SetObjectLayer(gameObject, gameObject.layer);
                }
                if (mCharacterObj != null && mCharacterObj.GetComponent<AnimationPlayer>() == null)
                {
                    CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Warning, "Character not have AnimationPlayer   CharacterName = " + CharacterName);
                }

                // Bones are bound once per character; SetAvatar clears the flag so the next
                // generation rebinds them on the new skeleton.
                if (!mIsSetAllBone)
                {
                    SetAllAvatarCategoryTypeBone();
                    mIsSetAllBone = true;
                }
                if (mCharacterObj != null)
                {
                    Renderer newRenderer = mCharacterObj.GetComponent<Renderer>();
                    if (newRenderer != null)
                    {
                        // The renderer is switched off first. SetVisible(true) turns it back on
                        // only when all category models have loaded and IsVisible is true, so a
                        // half-loaded character stays hidden.
                        newRenderer.enabled = false;
                    }

                    // Pending textures and colours are replayed only after mIsChangeElements was
                    // cleared above; otherwise SetAvatarTexture and SetAvatarColor would just
                    // queue them again.
                    LoadCharacterElementsComplete();

                    SetVisible(true);

                    // While category models are still loading, the event is left to
                    // LoadAvatarCategoryModelComplete, which raises it once the last one finishes.
                    if (mIsOtherLoadComplete && mCharacterObj != null && OnLoadCharacterElementsCompleteHandle != null)
                    {
                        OnLoadCharacterElementsCompleteHandle();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Visibility requested by callers; SetVisible can show the character only while this is true.
    /// </summary>
    bool mIsVisible = true;
    public bool IsVisible
    {
        get { return mIsVisible; }
        set { mIsVisible = value; SetVisible(value); }
    }

    /// <summary>
    /// A false IsVisible overrides the argument. Nothing changes until the character exists and no
    /// category is loading; after that, the character renderer and every category follow the
    /// result.
    /// </summary>
    protected virtual void SetVisible(bool isVisible)
    {
        if (!mIsVisible)
        {
            isVisible = false;
        }
        if (mIsOtherLoadComplete && mCharacterObj != null)
        {
            Renderer renderer = mCharacterObj.GetComponent<Renderer>();
            if (renderer != null)
            {
                renderer.enabled = isVisible;
            }

            for (int i = 0; i < mAvatarCategoryList.Count; i++)
            {
                mAvatarCategoryList[mAvatarCategoryList.SortedKey[i]].IsVisible = isVisible;
            }
        }
    }

    /// <summary>
    /// Reapplies the current character name, which clears all slots as well.
    /// </summary>
    public void SetAvatar()
    {
        SetAvatar(mCharacterName);
    }
    /// <summary>
    /// Clears every slot but does not start a rebuild; the next SetAvatarCategory call does that,
    /// using the new name as the mesh prefix and rebinding bones after generation.
    /// </summary>
    public void SetAvatar(string characterName)
    {
        mCharacterName = characterName;
        mGen.SetCurrentCharacter(characterName);

        mCurrentUsedElements.Clear();
        mIsSetAllBone = false;
    }

    /// <summary>
    /// 設置角色組合(Head,Body...)
    /// </summary>
    /// <param name="type">AvatarElementType</param>
    /// <param name="baseName">素材名稱</param>
    public void SetAvatarCategory(AvatarElementType type, string baseName)
    {
        // The stored name is the part after the first underscore. "x_hat01" gives "hat01", and
        // "a_b_c" gives "b_c". With no underscore, IndexOf returns -1, the +1 makes it 0, and the
        // whole name is kept. With character "hero", "x_hat01" becomes base mesh "hero_hat01".
        string name = string.IsNullOrEmpty(baseName) ? "" : baseName.Substring(baseName.IndexOf("_") + 1);
        string baseMeshName = mCharacterName + "_" + name;

        // An empty name removes the slot, and a rebuild is flagged even when the slot was already
        // empty.
        if (string.IsNullOrEmpty(baseName))
        {
            if (mCurrentUsedElements.ContainsKey(type.ToString()))
            {
                mCurrentUsedElements.Remove(type.ToString());
            }
        }
        else if (!mCurrentUsedElements.ContainsKey(type.ToString()))
        {
            mCurrentUsedElements.Add(type.ToString(), new CharacterElement(CharacterName, name, baseMeshName, GetVersion()));
        }
        else
        {
            // Choosing the same part again returns before the flags, so no rebuild is triggered.
            if (mCurrentUsedElements[type.ToString()].name == name)
            {
                return;
            }

            mCurrentUsedElements[type.ToString()] = new CharacterElement(CharacterName, name, baseMeshName, GetVersion());
        }

        // Together these flags make OnUpdate resubmit the slot table on the next frame.
        mIsChangeElements = true;
        mIsSetElements = false;
    }

    /// <summary>
    /// Pushes every cached colour back through SetAvatarColor, so each one is applied now or queued
    /// again if the character is not ready.
    /// </summary>
    private void UpdateColor()
    {
        foreach (AvatarElementType avatarType in System.Enum.GetValues(typeof(AvatarElementType)))
        {
            SetAvatarColor(avatarType, mChangeColorList[(int)avatarType]);
        }
    }

    /// <summary>
    /// 設置角色組合(Head,Body...)  (Mesh、貼圖、Color)
    /// </summary>
    /// <param name="typeName">type名稱</param>
    /// <param name="modelFileName">Mesh素材名稱</param> 
    public void SetAvatarCategory(string typeName, string modelFileName)
    {
        // Unknown category names are only logged. A non-empty name clears mIsOtherLoadComplete,
        // which hides the character in SetVisible until the load callback finds every category
        // loaded.
        if (mAvatarCategoryList.ContainsKey(typeName))
        {
            // An empty name only removes the model, so no load completion follows.
            if (!string.IsNullOrEmpty(modelFileName))
                mIsOtherLoadComplete = false;
            mAvatarCategoryList[typeName].ModelFileName = modelFileName;
        }
        else
        {
            CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Warning, "SetAvatarCategory fail!! avatarCategory = null  type = " + typeName);
        }
    }

    /// <summary>
    /// 取得角色組合(Mesh素材名稱)
    /// </summary>
    /// <param name="type">AvatarElementType</param>
    public string GetAvatarCategory(AvatarElementType type)
    {
        // Returns the stored suffix, not the full name passed in; for example, "x_hat01" yields
        // "hat01". An unset slot returns "".
        if (mCurrentUsedElements.ContainsKey(type.ToString()))
        {
            return mCurrentUsedElements[type.ToString()].name;
        }

        return "";
    }

    /// <summary>
    /// 取得角色組合(Mesh素材名稱)
    /// </summary>
    /// <param name="typeName">typeName</param>
    public string GetAvatarCategory(string typeName)
    {
        // Reads the model name from the category's CyterixModel; an unregistered name gives "".
        if (mAvatarCategoryList.ContainsKey(typeName))
        {
            return mAvatarCategoryList[typeName].ModelFileName;
        }

        return "";
    }

    /// <summary>
    /// 取得角色組合(GameObject)
    /// </summary>
    /// <param name="typeName">typeName</param>
    public GameObject GetAvatarCategoryModel(string typeName)
    {
        // Returns null for a category name that was never created.
        if (mAvatarCategoryList.ContainsKey(typeName))
        {
            return mAvatarCategoryList[typeName].CyterixModel.Model;
        }

        return null;
    }

    /// <summary>
    /// 設置角色組合(Head,Body...)顏色
    /// </summary>
    /// <param name="type">AvatarElementType</param>
    /// <param name="color">顏色</param>
    public void SetAvatarColor(AvatarElementType type, Color color)
    {
        // The colour is cached before any check so GetAvatarColor can return it before the
        // character exists. Without a character, or while a rebuild is pending, it is only flagged
        // for replay.
        mChangeColorList[(int)type] = color;
        //已Load中才換模型
        if (mCharacterObj == null || mIsChangeElements)
        {
            mIsChangeColorBeforeLoadComplete[(int)type] = true;
            return;
        }

        Renderer renderer = mCharacterObj.GetComponent<Renderer>();
        if (renderer != null)
        {
            foreach (Material mat in renderer.materials)
            {
                // A material matches when its name contains the enum name, such as "hand_l".
                // Materials with "weapon" in the name match both hand_l and hand_r, since both
                // enum names contain "hand".
                if (mat.name.Contains(type.ToString()) ||
                    (mat.name.Contains("weapon") && type.ToString().Contains("hand")))
                {
                    mat.SetColor("_BaseColor", color);
                }
            }
        }
        else
        {
            CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Warning, "SetAvatarColor fail!! mCharacterObj renderer = null  type = " + type);
        }
    }

    /// <summary>
    /// Applies at once with no caching. It calls into mCharacterObj without a check, so it is for
    /// use only after generation. colorType is the shader property name and materailName is a
    /// substring to match.
    /// </summary>
    public void SetAvatarColor(string materailName, string colorType, Color color)
    {
        Renderer renderer = mCharacterObj.GetComponent<Renderer>();
        if (renderer != null)
        {
            foreach (Material mat in renderer.materials)
            {
                if (mat.name.Contains(materailName))
                {
                    mat.SetColor(colorType, color);
                }
            }
        }
        else
        {
            CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Warning, "SetAvatarColor fail!! mCharacterObj renderer = null  materailName = " + materailName);
        }
    }

    /// <summary>
    /// 設置角色組合(Head,Body...)顏色
    /// </summary>
    /// <param name="typeName">typeName</param>
    /// <param name="color">顏色</param>
    public void SetAvatarColor(string typeName, Color color)
    {
        // The category keeps the colour and applies it when its model has finished loading.
        if (mAvatarCategoryList.ContainsKey(typeName))
        {
            mAvatarCategoryList[typeName].SetColor(color);
        }
        else
        {
            CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Warning, "SetAvatarColor fail!! avatarCategory = null  type = " + typeName);
        }
    }

    /// <summary>
    /// 取得角色組合(Head,Body...)顏色
    /// </summary>
    /// <param name="type">AvatarElementType</param>
    public Color GetAvatarColor(AvatarElementType type)
    {
        // With no character it returns the cached colour. Otherwise it returns _BaseColor from the
        // first matching material, or white with a warning when nothing matches.
        if (mChangeColorList == null || mChangeColorList.Length == 0)
        {
            return Color.white;
        }

        if (mCharacterObj == null)
        {
            return mChangeColorList[(int)type];
        }

        Renderer renderer = mCharacterObj.GetComponent<Renderer>();
        foreach (Material mat in renderer.materials)
        {
            if (mat.name.Contains(type.ToString()) ||
                (mat.name.Contains("weapon") && type.ToString().Contains("hand")))
            {
                return mat.GetColor("_BaseColor");
            }
        }
        CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Warning, "Not found avatar color type = " + type);

        return Color.white;
    }

    /// <summary>
    /// 取得角色組合(Head,Body...)顏色
    /// </summary>
    /// <param name="typeName">typeName</param>
    public Color GetAvatarColor(string typeName)
    {
        if (mAvatarCategoryList.ContainsKey(typeName))
        {
            return mAvatarCategoryList[typeName].ModelColor;
        }

        CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Warning, "Not found avatar color type = " + typeName);
        return Color.white;
    }

    /// <summary>
    /// 設置角色組合(Head,Body...)貼圖
    /// </summary>
    /// <param name="assetBundleType">AssetBundleType</param>
    /// <param name="type">AvatarElementType</param>
    /// <param name="fileName">貼圖名稱</param>
    public void SetAvatarTexture(string assetBundleType, AvatarElementType type, string fileName)
    {
        // Loads the texture in a coroutine. If the loaded object is null, it loads again by file
        // name through LoadResource, then applies the result through the enum overload.
        StartCoroutine(InstanceService<ResourceGroupService>.Instance.LoadResourceFromUrl(assetBundleType, ResourceGroupService.ResourceGroup.Texture, fileName, GetVersion(), (Object res, ResourceGroupService.ResourceGroup group, string file) =>
        {
            Texture texture = (Texture)res;
            if (texture == null)
            {
                texture = (Texture)InstanceService<ResourceGroupService>.Instance.LoadResource(ResourceGroupService.ResourceGroup.Texture, file);
            }
            SetAvatarTexture(type, texture);
        }));
    }

    public void SetAvatarTexture(string assetBundleType, string typeName, string fileName)
    {
        // This variant always takes the texture from LoadResource by file name, whatever the URL
        // load returned, and hands it to the named category.
        StartCoroutine(InstanceService<ResourceGroupService>.Instance.LoadResourceFromUrl(assetBundleType, ResourceGroupService.ResourceGroup.Texture, fileName, GetVersion(), (Object res, ResourceGroupService.ResourceGroup group, string file) =>
        {
            Texture texture = (Texture)InstanceService<ResourceGroupService>.Instance.LoadResource(ResourceGroupService.ResourceGroup.Texture, file);
            SetAvatarTexture(typeName, texture);
        }));
    }

    /// <summary>
    /// 設置角色組合(Head,Body...)貼圖
    /// </summary>
    /// <param name="type">AvatarElementType</param>
    /// <param name="texture">貼圖</param>
    public void SetAvatarTexture(AvatarElementType type, Texture texture)
    {
        //已Load中才換模型
        if (mCharacterObj == null || mIsChangeElements)
        {
            // Unlike colours, textures are cached only on this deferred path, so they are replayed
            // by LoadCharacterElementsComplete after generation.
            mChangeTextureList[(int)type] = texture;
            mIsChangeTextureBeforeLoadComplete[(int)type] = true;

            return;
        }

        Renderer renderer = mCharacterObj.GetComponent<Renderer>();
        Renderer characterRenderer = renderer.GetComponent<Renderer>();
        foreach (Material mat in renderer.materials)
        {
            if (mat.name.Contains(type.ToString()) ||
                (mat.name.Contains("weapon") && type.ToString().Contains("hand")))
            {
                mat.mainTexture = texture;
                // The slot for this type must have been set through SetAvatarCategory, because the
                // Dictionary indexer throws KeyNotFoundException for an absent key.
                mCurrentUsedElements[type.ToString()].SetTexture(texture);

                // A null texture makes the part invisible through alpha 0; any texture restores
                // alpha 1.
                if (texture == null)
                {
                    Color color = mat.color;
                    color.a = 0;
                    mat.color = color;
                }
                else
                {
                    Color color = mat.color;
                    color.a = 1;
                    mat.color = color;
                }

                if (texture != null && mat.shader.name.Contains("Rim"))
                {
                    // The spec mask name inserts "_spec" before the last hyphen; for example,
                    // "armor01-a" becomes "armor01_spec-a". This applies only to shaders whose
                    // name contains "Rim".
                    var name = texture.name;
                    name = name.Insert(name.LastIndexOf("-"), "_spec");
                    Texture tex = (Texture)InstanceService<ResourceGroupService>.Instance.LoadResource(ResourceGroupService.ResourceGroup.Texture, name);
                    mat.SetTexture("_SpecMaskTex", tex);
                    mCurrentUsedElements[type.ToString()].SetTexture("_SpecMaskTex", tex);
                }
            }
        }
    }

    /// <summary>
    /// 設置角色組合(Head,Body...)貼圖
    /// </summary>
    /// <param name="typeName">type名稱</param>
    /// <param name="texture">貼圖</param>
    public void SetAvatarTexture(string typeName, Texture texture)
    {
        // The category keeps the texture until its model has loaded.
        if (mAvatarCategoryList.ContainsKey(typeName))
        {
            mAvatarCategoryList[typeName].SetTexture(texture);
        }
        else
        {
            CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Warning, "SetAvatarTexture fail!! avatarCategory = null  type = " + typeName);
        }
    }

    /// <summary>
    /// 取得角色組合(Head,Body...)貼圖
    /// </summary>
    /// <param name="type">AvatarElementType</param>
    public Texture GetAvatarTexture(AvatarElementType type)
    {
        // Mirrors GetAvatarColor: cached value before generation, then the main texture of the
        // first matching material, or null with a warning.
        if (mChangeTextureList == null || mChangeTextureList.Length == 0)
        {
            return null;
        }

        if (mCharacterObj == null)
        {
            return mChangeTextureList[(int)type];
        }

        Renderer renderer = mCharacterObj.GetComponent<Renderer>();
        foreach (Material mat in renderer.materials)
        {
            if (mat.name.Contains(type.ToString()) ||
                (mat.name.Contains("weapon") && type.ToString().Contains("hand")))
            {
                return mat.mainTexture;
            }
        }
        CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Warning, "Not found avatar texture type = " + type);

        return null;
    }

    /// <summary>
    /// 取得角色組合(Head,Body...)貼圖
    /// </summary>
    /// <param name="typeName">typeName</param>
    public Texture GetAvatarTexture(string typeName)
    {
        // Returns the texture last given to the category, even if its model has not loaded yet.
        if (mAvatarCategoryList.ContainsKey(typeName))
        {
            return mAvatarCategoryList[typeName].ModelTexture;
        }

        CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Warning, "Not found avatar texture type = " + typeName);
        return null;
    }

    #endregion Set function

    /// <summary>
    /// 角色替換完成
    /// </summary>
    private void LoadCharacterElementsComplete()
    {
        // Replays textures first and then colours. The running index turns each array position
        // back into its AvatarElementType. Writing to an array inside its own foreach is allowed.
        int index = 0;
        foreach (bool isChangeTextureBeforeLoadComplete in mIsChangeTextureBeforeLoadComplete)
        {
            if (isChangeTextureBeforeLoadComplete)
            {
                SetAvatarTexture((AvatarElementType)index, mChangeTextureList[index]);
                mIsChangeTextureBeforeLoadComplete[index] = false;
            }
            index++;
        }

        index = 0;
        foreach (bool isChangeColorBeforeLoadComplete in mIsChangeColorBeforeLoadComplete)
        {
            if (isChangeColorBeforeLoadComplete)
            {
                SetAvatarColor((AvatarElementType)index, mChangeColorList[index]);
                mIsChangeColorBeforeLoadComplete[index] = false;
            }
            index++;
        }
    }

    /// <summary>
    /// ModelLoad完成
    /// </summary>
    protected void LoadAvatarCategoryModelComplete()
    {
        // Any category that finishes makes this check run. Categories with an empty model name
        // never block it.
        mLoadAvatarCategoryModelComplete = true;
        // Category loads may overlap; the character waits for the last one still loading.
        for (int i = 0; i < mAvatarCategoryList.Count; i++)
        {
            AvatarCategory category = mAvatarCategoryList[mAvatarCategoryList.SortedKey[i]];
            if (!category.IsLoadComplete && !string.IsNullOrEmpty(category.ModelFileName))
                return;
        }
        mIsOtherLoadComplete = true;
        // If a rebuild is pending, OnUpdate shows the character and raises the event after
        // generation instead.
        if (!mIsChangeElements && mCharacterObj != null)
        {
            SetVisible(true);
            if (OnLoadCharacterElementsCompleteHandle != null)
            {
                OnLoadCharacterElementsCompleteHandle();
            }
        }
    }

    /// <summary>
    /// 設置所有角色骨架結構
    /// </summary>
    protected virtual void SetAllAvatarCategoryTypeBone() { }

    /// <summary>
    /// 設置單一角色骨架結構
    /// </summary>
    /// <param name="typeName"></param>
    /// <param name="boneName"></param>
    protected void SetAvatarCategoryBone(string typeName, string boneName)
    {
        // Searches the generated character by bone name, so it needs mCharacterObj to exist. It
        // only records the bone; parenting happens later in AvatarCategory.UpdateAttach.
        Transform trans = CyterixComponent.FindChild(mCharacterObj.transform, boneName);
        if (trans != null)
        {
            if (mAvatarCategoryList.ContainsKey(typeName))
            {
                mAvatarCategoryList[typeName].Bone = trans.gameObject;
            }
            else
            {
                CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Warning, "SetAvatarCategoryBone boneName = " + boneName + " AvatarCategory = null type = " + typeName + "  mCharacterName = " + mCharacterName);
            }
        }
        else
        {
            CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Warning, "SetAvatarCategoryBone boneName = " + boneName + " FindChild Obj = null type = " + typeName + "  mCharacterName = " + mCharacterName);
        }
    }
    #endregion Other functions

    #region Other Classes
    /// <summary>
    /// Raised once the character is generated and every category model has loaded.
    /// </summary>
    public delegate void OnLoadCharacterElementsCompleteFunPtr();

    /// <summary>
    /// The values 0–6 index the per-type arrays, and the names are matched as substrings of
    /// material names, so renaming a member changes which materials it affects.
    /// </summary>
    public enum AvatarElementType
    {
        face = 0,
        hand_l = 1,
        hand_r = 2,
        leg = 3,
        armor = 4,
        body = 5,
        tail = 6,
    }

    /// <summary>
    /// 角色組合類別元素
    /// </summary>
    public class AvatarCategory
    {
        #region Public variable
        /// <summary>
        /// Used in this class's warning messages.
        /// </summary>
        public string mTypeName = "";

        /// <summary>
        /// 模型掛載完成
        /// </summary>
        public OnLoadCompleteFunPtr OnLoadComplete;
        #endregion

        #region Private variable
        GameObject mBone; // 掛接骨架

        /// <summary>
        /// Set when a model load starts and cleared only when UpdateAttach succeeds.
        /// </summary>
        bool mIsNeedUpdate = false; // 模型掛載
        bool mIsLoadComplete = false; // 模型是否Load完成

        CyterixModel mCyterixModel;
        Color mColor = Color.white;
        Texture mTexture;

        /// <summary>
        /// 是否替換過之前的顏色
        /// </summary>
        bool mIsChangeColorBeforeLoadComplete = false;
        /// <summary>
        /// 是否替換過之前的貼圖
        /// </summary>
        bool mIsChangeTextureBeforeLoadComplete = false;

        /// <summary>
        /// 是否設可視狀態
        /// </summary>
        bool mIsVisible = false;

        /// <summary>
        /// 版本號
        /// </summary>
        private string mVersion;
        #endregion

        #region Import functions
        public AvatarCategory(string typeName, GameObject obj, string version)
        {
            mTypeName = typeName;
            // mCyterixModel is still null in the constructor, so every category always adds its
            // own new CyterixModel to the shared object.
            mCyterixModel = mCyterixModel == null ? obj.AddComponent<CyterixModel>() : obj.GetComponent<CyterixModel>();
            mVersion = version;
        }
        #endregion

        #region Get Set Function
        /// <summary>
        /// The bone the model is parented to by UpdateAttach, assigned by SetAvatarCategoryBone.
        /// </summary>
        public GameObject Bone
        {
            get { return mBone; }
            set { mBone = value; }
        }

        /// <summary>
        /// 是否需要更新
        /// </summary>
        public bool IsNeedUpdate
        {
            get { return mIsNeedUpdate; }
        }

        /// <summary>
        /// 是否Load完成
        /// </summary>
        public bool IsLoadComplete
        {
            get { return mIsLoadComplete; }
        }

        public CyterixModel CyterixModel
        {
            get { return mCyterixModel; }
        }

        public Color ModelColor
        {
            get { return mColor; }
        }

        public Texture ModelTexture
        {
            get { return mTexture; }
        }

        /// <summary>
        /// The stored value starts false, so a loaded model stays hidden until the owner sets it.
        /// The setter enables or disables every renderer under the loaded model.
        /// </summary>
        public bool IsVisible
        {
            get { return mIsVisible; }

            set
            {
                mIsVisible = value;
                if (mCyterixModel.Model != null)
                {
                    foreach (Renderer renderer in mCyterixModel.Model.GetComponentsInChildren<Renderer>())
                    {
                        renderer.GetComponent<Renderer>().enabled = value;
                    }
                }
            }
        }

        public string Version
        {
            get { return mVersion; }
            set { mVersion = value; }
        }

        public string ModelFileName
        {
            // Getter and setter both go through the CyterixModel; setting a name starts a load or,
            // when empty, destroys the model.
            get { return mCyterixModel.ModelName; }
            set
            {
                // An empty name destroys the current model and clears the load-complete flag.
                if (string.IsNullOrEmpty(value))
                {
                    mIsLoadComplete = false;
                    mCyterixModel.DestroyModel();
                }
                else
                {
                    // Marks the model as needing attachment and not loaded. It then loads from the
                    // InitGame bundle with this category's version; OnLoadModelCompleted is the
                    // callback.
                    mIsNeedUpdate = true;
                    mIsLoadComplete = false;

                    mCyterixModel.LoadModel(AssetBundleType.InitGame.ToString(), value, mVersion, OnLoadModelCompleted, true);
                }
            }
        }
        #endregion

        #region Other functions
        /// <summary>
        /// Places the model at the bone's origin. If the bone or model is missing, it only logs,
        /// and IsNeedUpdate stays true.
        /// </summary>
        public void UpdateAttach()
        {
            if (mBone != null && mCyterixModel.Model != null)
            {
                mCyterixModel.Model.transform.parent = mBone.transform;
                mCyterixModel.Model.transform.localPosition = Vector3.zero;
                mCyterixModel.Model.transform.localRotation = Quaternion.identity;
                mIsNeedUpdate = false;
            }
            else
            {
                CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Warning, "Update mBone = null or Model = null  mBone = " + mBone + " Model = " + mCyterixModel.Model + "  mTypeName = " + mTypeName);
            }
        }

        /// <summary>
        /// 設置模型色彩
        /// </summary>
        /// <param name="color"></param>
        public void SetColor(Color color)
        {
            // The colour is always kept. Before loading completes, it is flagged for replay;
            // afterwards it sets _BaseColor on the first renderer found under the model.
            mColor = color;
            if (!mIsLoadComplete)
            {
                mIsChangeColorBeforeLoadComplete = true;
                return;
            }

            Renderer renderer = mCyterixModel.Model.GetComponentInChildren<Renderer>();
            if (renderer != null)
            {
                renderer.material.SetColor("_BaseColor", color);
            }
            else
            {
                CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Warning, "Get meshRenderer faile mTypeName = " + mTypeName + "  mCyterixModel.Model = " + mCyterixModel.Model.name);
            }
        }

        /// <summary>
        /// 設置模型貼圖
        /// </summary>
        /// <param name="texture">貼圖</param>
        public void SetTexture(Texture texture)
        {
            // Same deferral as SetColor. After loading, it sets the main texture, sets alpha to 0
            // for null or 1 otherwise, and for "Rim" shaders loads a spec mask named with "_spec"
            // appended, for example "boots" becomes "boots_spec".
            mTexture = texture;
            if (!mIsLoadComplete)
            {
                mIsChangeTextureBeforeLoadComplete = true;
                return;
            }

            Renderer renderer = mCyterixModel.Model.GetComponentInChildren<Renderer>();
            if (renderer != null)
            {
                Renderer characterRenderer = renderer.GetComponent<Renderer>();
                characterRenderer.material.mainTexture = texture;
                if (texture == null)
                {
                    Color color = characterRenderer.material.color;
                    color.a = 0;
                    characterRenderer.material.color = color;
                }
                else
                {
                    Color color = characterRenderer.material.color;
                    color.a = 1;
                    characterRenderer.material.color = color;
                }

                string name = texture != null ? texture.name : null;
                if (texture != null && renderer.material.shader.name.Contains("Rim"))
                {
                    name = name + "_spec";
                    Texture texSpec = (Texture)InstanceService<ResourceGroupService>.Instance.LoadResource(ResourceGroupService.ResourceGroup.Texture, name);
                    characterRenderer.material.SetTexture("_SpecMaskTex", texSpec);
                }
            }
            else
            {
                CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Warning, "Get meshRenderer faile mTypeName = " + mTypeName);
            }
        }
        #endregion

        #region On Event
        /// <summary>
        /// With no model present it returns early, leaving the category unloaded and the owner
        /// unnotified, so the owner keeps waiting.
        /// </summary>
        private void OnLoadModelCompleted()
        {
            if (mCyterixModel.Model == null)
            {
                return;
            }

            // Set before the replays below so SetTexture and SetColor apply directly instead of
            // deferring again.
            mIsLoadComplete = true;

            CyterixComponent.SetObjectLayer(mCyterixModel.Model, mCyterixModel.gameObject.layer);
            // Reassigning the property re-runs its setter, which pushes the stored visibility onto
            // the renderers of the new model.
            IsVisible = IsVisible;

            if (mIsChangeTextureBeforeLoadComplete)
            {
                SetTexture(mTexture);
                mIsChangeTextureBeforeLoadComplete = false;
            }
            if (mIsChangeColorBeforeLoadComplete)
            {
                SetColor(mColor);
                mIsChangeColorBeforeLoadComplete = false;
            }

            // In BaseAvatar this is LoadAvatarCategoryModelComplete, which checks whether the
            // other categories have finished too.
            if (OnLoadComplete != null)
            {
                OnLoadComplete();
            }
        }
        #endregion

        /// <summary>
        /// Raised after a model has loaded and its pending texture and colour have been applied.
        /// </summary>
        public delegate void OnLoadCompleteFunPtr();
    }
    #endregion
}
