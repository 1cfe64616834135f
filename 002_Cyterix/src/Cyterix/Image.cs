/*
 * Draws one textured quad for a UI element, using a GUIQuadObj on the same game object and a
 * GUIQuadMgr fetched from GuiSpriteService. The image can come from an atlas frame
 * (TexturePackName, then TextureFrameName), a plain texture name, an http/https URL, or a
 * RemoteFileService download whose callback restores the real UV once the texture arrives.
 * RefreshGUIQuadObj does the central work: it waits until OnParseEnd, picks or swaps the manager,
 * applies shader, render queue and sorting order, then reapplies the UVs. Position, size, scale,
 * visibility and alpha changes from BaseUI become GUIQuadObj settings, and frame animations step
 * through atlas frames on a repeating Unity invoke.
 */
using System;
using UnityEngine;
using CyterixSTL;

namespace Cyterix
{
    public class Image: BaseUI
    {
        /// <summary>
        /// Quad component found in OnConstructor through GetComponent, which can return null, so
        /// nearly every member tests it before use.
        /// </summary>
        private GUIQuadObj mGUIQuadObj;
        /// <summary>
        /// Holds strings, resolved later through GuiService.GetType, and Type objects. OnInit turns
        /// each entry into a component on this object, so entries must be added before OnInit.
        /// </summary>
        private ArrayList mUserCompList;// 添加其它自定义脚本
        /// <summary>
        /// OnCompDestroy asks GuiSpriteService to destroy the manager only when this is false.
        /// </summary>
        private bool mIsShareGUIQuadObj = true;//保持共享：恢复GuiSpriteMgr使用另一个材质
        // 纹理压缩包
        private string mTexturePackName = "";
        private string mTextureFrameName = "";
        /// <summary>
        /// Argument the TextureFormatName setter substitutes into the {0} placeholder of
        /// TextureFrameName.
        /// </summary>
        private string mTextureFormatName = "";//纹理序号
        // 引擎使用
        private Vector2 mPosOffset = Vector2.zero;
        /// <summary>
        /// Trimmed frame size and untrimmed source size from the packer. When the frame size is
        /// non-zero, GUIQuadObjSize uses the ratio between them to size the quad.
        /// </summary>
        private Vector2 mTextureFrameSize = Vector2.zero;
        private Vector2 mTextureSourceSize = Vector2.zero;
        //////////////////////////////////////////////////////////////////////
        // Texture
        ////////////////////////////////////////////////////////////////////
        private string mTextureName = "";//纹理名字 
        private string mDefaultWhenFailedTextureName = "";     //下载失败时，默认图片
        private string mMaskTextureName = "";
        /// <summary>
        /// GUID created by ShaderName for non-shared shaders. With a TransparentLayer below zero,
        /// it gives this image a manager of its own instead of one shared with images using the
        /// same texture.
        /// </summary>
        private string mGUIQuadMgrKeySuffix = "";//特效后缀
        /// <summary>
        /// Appended to "GUIManager/" for Shader.Find. "Transparent", "SimpleAdditive" and "Mask"
        /// mark the material as not shared.
        /// </summary>
        private string mShaderName = "Default";
        /// <summary>
        /// When true, RefreshGUIQuadObj passes mUVDimensions, cast to Int2, to GetGUIQuadMgr as the
        /// absolute texture size; otherwise it passes Int2.zero.
        /// </summary>
        private bool mIsUseUrl = false;
        private bool mIsRemote = false;//是否从网上下载,使用之前先设置，再设置TextureName 
        private bool mIsAutoSize = false;//是否使用图片原有大小，只设置一次,目前只有加载网上时使用
        /// <summary>
        /// Set from a remote request until its callback or an immediate null result. While it is
        /// set, the UV setters show RemoteFileService's wait UV and dimensions instead of the real
        /// ones.
        /// </summary>
        private bool mIsDownloading = false;
        /// <summary>
        /// Atlas looked up when TexturePackName changes. While it is null, SetTextureFrameName does
        /// nothing and AutoSize reads the material's texture size instead.
        /// </summary>
        private TexturePacker mTexturePacker = null;
        private Texture mTexture = null;//OpenGLES 才需要，用于加载网上图片使用DDS格式
        //////////////////////////////////////////////////////////////////////
        // UV/MaskUV
        ////////////////////////////////////////////////////////////////////
        private Vector2 mNormalUV = Vector2.zero;//默认基础UV(左上角)
        /// <summary>
        /// Multiplier of the frame's UV size, added to NormalUV by ShiftUVStep; zero shows the
        /// plain NormalUV.
        /// </summary>
        private Vector2 mShiftUVStep = Vector2.zero;
        /// <summary>
        /// Last UV size requested through UVDimensions. It is kept while a download forces the wait
        /// dimensions, so OnPictureDownloadFinished can restore it.
        /// </summary>
        private Vector2 mUVDimensions = Vector2.zero;
        /// <summary>
        /// Set once GUIQuadObj.InitQuad has run; guards DestoryQuad so only a created quad is
        /// destroyed.
        /// </summary>
        private bool mIsQuadInited = false;
        /// <summary>
        /// Non-negative values give a fixed render-queue offset and a per-layer manager key.
        /// Negative values make the queue follow transform.position.z.
        /// </summary>
        private int mTransparentLayer = 0;//透明排序,可正负
        // 特效动画
        //////////////////////////////////////////////////////////////////////
        // Frame
        ////////////////////////////////////////////////////////////////////
        private int mFrameMaxCount = 0;
        private string mFrameName = "";
        private int mStartFrame = 0;
        private int mEndFrame = 0;
        private int mCurFrame = 0;
        /// <summary>
        /// Step added to mCurFrame on each FrameHandler tick, +1 or -1. Bounce flips it at each
        /// end.
        /// </summary>
        private int mFrameDir = 1;
        /// <summary>
        /// Mode of the running frame animation, copied from the StartFrameAnimation argument.
        /// </summary>
        private GUIQuadObj.FrameMode mFrameMode;
        /// <summary>
        /// Shared by UV and frame animations. Both Player methods may overwrite it from animation
        /// properties, and each starts playback only when it is not Stop.
        /// </summary>
        private GUIQuadObj.FrameMode mAnimMode = GUIQuadObj.FrameMode.Stop;
        /// <summary>
        /// -1 means unset. RefreshGUIQuadObj reapplies any non-negative value after each rebuild,
        /// because the renderer belongs to the manager, which may have changed.
        /// </summary>
        private int mSortingOrder = -1;

        /// <summary>
        /// Shaders other than these three share a manager per texture and mask through an empty key
        /// suffix. The three named ones get keys that separate them by layer or by GUID.
        /// </summary>
        private bool IsSharedMaterial()
        {
            return mShaderName != "Transparent" && mShaderName != "SimpleAdditive" && mShaderName != "Mask";
        }
        protected override void OnConstructor()
        {
            base.OnConstructor();
            mGUIQuadObj = GetComponent(typeof(GUIQuadObj)) as GUIQuadObj;
            mUserCompList = new ArrayList();
        }
        // 非物理坐标的，自己只能添加到自己身上
        protected override void OnInit()
        {
            base.OnInit();
            // Each entry becomes a new component; strings go through GuiService.GetType first.
            // Entries added after OnInit are never applied.
            for (int i = 0; i < mUserCompList.Count; ++i)
            {
                if (mUserCompList[i] is string)
                {
                    gameObject.AddComponent(GuiService.GetType((string)mUserCompList[i]));
                }
                else
                {
                    gameObject.AddComponent((Type)mUserCompList[i]);
                }
            }
        }

        protected override void OnCompDestroy()
        {
            base.OnCompDestroy();
            // Shared managers are left alone. The IsNull check skips the call once the service
            // itself is gone.
            if (!mIsShareGUIQuadObj && !InstanceService<GuiSpriteService>.IsNull())//销毁可能会在卸载之后，这时候不用销毁了，已经销毁了
            {
                // The manager to destroy is identified by the game object's name together with
                // texture, mask and GuiLayer.
                string keyName = gameObject.name;
                InstanceService<GuiSpriteService>.Instance.DestoryGUIQuadMgr(mTexture, mTextureName, mMaskTextureName, keyName, GuiLayer);
            }
        }
        public bool IsShareGUIQuadObj
        {
            get { return mIsShareGUIQuadObj; }
            set { mIsShareGUIQuadObj = value; }
        }
		
        public bool IsUseUrl
        {
            get { return mIsUseUrl; }
            set { mIsUseUrl = value; }
        }
        
        public bool IsRemote
        {
            get { return mIsRemote; }
            set { mIsRemote = value; }
        }

        public bool IsAutoSize
        {
            get { return mIsAutoSize; }
            set { mIsAutoSize = value; }
        }
      
        //////////////////////////////////////////////////////////////////////
        // TexturePack
        ////////////////////////////////////////////////////////////////////
        public string TexturePackName
        {
            get
            {
                return mTexturePackName;
            }
            set
            {
                // The packer is re-fetched only when the name changes. The current frame is not
                // reapplied here, so set TextureFrameName afterwards.
                if (mTexturePackName != value)
                {
                    mTexturePackName = value;
                    mTexturePacker = Singleton<TexturePackService>.Instance.GetTexturePacker(mTexturePackName);
                }
            }
        }

        public string TextureFrameName
        {
            get
            {
                return mTextureFrameName;
            }
            set
            {
                if (mTextureFrameName != value)
                {
                    mTextureFrameName = value;
                    // Formatting with "" strips the {0} placeholder, so "btn_{0}" becomes "btn_",
                    // while a name without braces passes through unchanged. The raw name keeps its
                    // placeholder for TextureFormatName.
                    string frameName = string.Format(mTextureFrameName, "");
                    SetTextureFrameName(frameName);
                }
            }
        }
        //设置纹理时会同时设置offset和uv
        private void SetTextureFrameName(string textureFrameName)
        {
            if (mTexturePacker != null)
            {
                mPosOffset = mTexturePacker.GetPosOffset(textureFrameName);
                mTextureFrameSize = mTexturePacker.GetSpriteSourceSize(textureFrameName);
                mTextureSourceSize = mTexturePacker.GetSourceSize(textureFrameName);

                // Mirroring moves the trim offset to the opposite side: a source width of 100,
                // offset 10 and frame width 60 give 100 - 10 - 60 = 30. As written,
                // IsVerticalReverse mirrors x and IsHorizontalReverse mirrors y.
                if (mGUIQuadObj.IsVerticalReverse) mPosOffset.x = mTextureSourceSize.x - mPosOffset.x - mTextureFrameSize.x;
                if (mGUIQuadObj.IsHorizontalReverse) mPosOffset.y = mTextureSourceSize.y - mPosOffset.y - mTextureFrameSize.y;
                    
                // Converts the offset from source pixels to UI units: Size 200 wide over a
                // 100-wide source turns an x offset of 30 into 60. A zero source size skips this
                // and avoids a division by zero.
                if (mTextureSourceSize != Vector2.zero)
                {
                    Vector2 posFrameSizeAdjustPorp = Size;//缩放比
                    posFrameSizeAdjustPorp.x = Size.x / mTextureSourceSize.x;
                    posFrameSizeAdjustPorp.y = Size.y / mTextureSourceSize.y;
                    mPosOffset.x = mPosOffset.x * posFrameSizeAdjustPorp.x;
                    mPosOffset.y = mPosOffset.y * posFrameSizeAdjustPorp.y;
                }
                    
                // Assigning TextureName rebuilds the quad only when the atlas texture differs from
                // the current name.
                TextureName = mTexturePacker.GetTextureName();
                NormalUV = mTexturePacker.GetFrameUV(textureFrameName);
                UVDimensions = mTexturePacker.GetFrameSize(textureFrameName);
                // Turning off auto UV sizing stops OnSizeChanged from replacing the frame's UV
                // size with Size.
                mGUIQuadObj.IsAutoSetUVDimensions = false;//纹理压缩包，都是小图，不用下面方法

                if (mGUIQuadObj != null)
                {
                    mGUIQuadObj.IsUVRotated = mTexturePacker.GetRotated(textureFrameName);
                }

                // Both handlers run because the offset moves the centre and the frame ratio
                // changes the quad size.
                OnPositionChanged();
                OnSizeChanged();//因为坐标偏移会变动,所以两个都要调用
            }
        }

        public string TextureFormatName
        {
            get { return mTextureFormatName; }
            set
            {
                // Reapplies even an unchanged value: TextureFrameName "icon_{0}" with "7" selects
                // frame "icon_7".
                mTextureFormatName = value;
                string frameName = string.Format(TextureFrameName, mTextureFormatName);
                SetTextureFrameName(frameName);
            }
        }

        //////////////////////////////////////////////////////////////////////
        // Texture
        ////////////////////////////////////////////////////////////////////
        public string TextureName
        {
            get { return mTextureName; }
            set
            {
                // An unchanged name returns here, so toggling IsRemote alone does not reload; set
                // IsRemote before the name.
                if (mTextureName != value)
                {
                    mTextureName = value;
                    // Clearing first means a plain texture name leaves mTexture null, and the
                    // manager is then chosen by name alone.
                    mTexture = null;
                    if (!String.IsNullOrEmpty(mTextureName))
                    {
                        if (mTextureName.StartsWith("http://") || mTextureName.StartsWith("https://"))
                        {
                            // URL names load through TextureService with the current UV size and
                            // the failure fallback name, so DefaultWhenFailedTextureName must be
                            // set beforehand.
                            mTexture = InstanceService<TextureService>.Instance.LoadUrlTexture(mTextureName, (Int2)mUVDimensions, mDefaultWhenFailedTextureName, false);
                        }
                    }

                    // With IsRemote set, the remote request replaces any texture from the URL
                    // branch and registers the completion callback.
                    if (mIsRemote)
                    {
                        mIsDownloading = true;
						mTexture = InstanceService<RemoteFileService>.Instance.GetTexture(value,  new RemoteFileService.OnPictureDownloadFinishFunPtr(OnPictureDownloadFinished));
                        // A null result means nothing is pending, so the wait state is dropped at
                        // once.
                        if (mTexture == null)
                        {
                            mIsDownloading = false;
                        }
                        //刚开始不可显示
                        if (mIsDownloading && mGUIQuadObj != null && mGUIQuadObj.UVDimensions != RemoteFileService.WaitTextureUVDimensions)
                        {
                            mGUIQuadObj.UVDimensions = RemoteFileService.WaitTextureUVDimensions;
                        }
                    }
                    // Does nothing before OnParseEnd, which performs the first build.
                    RefreshGUIQuadObj();
                }
            }
        }
        
        //下载失败时使用的图片，只需要设置一次就可以，以后自动使用
        public string DefaultWhenFailedTextureName
        {
            get
            {
                return mDefaultWhenFailedTextureName;
            }
            set
            {
                mDefaultWhenFailedTextureName = value;
            }
        }
        //因下载图片是启用另一个线程进行的，这会需要重新设置纹理UV,避免异步问题
        private void OnPictureDownloadFinished(Texture tex)
        {
            // The flag is cleared on every callback. The UV and manager are refreshed only when
            // tex is still this image's texture, so a late result for an older name does not
            // replace the current picture.
            mIsDownloading = false; 
            if (mTexture == tex)
            {
                // When the stored size differs from the wait dimensions the quad still holds, the
                // setter's equality check passes and the real UV rectangle and NormalUV come back.
                UVDimensions = mUVDimensions;
                RefreshGUIQuadObj();
            }
        }

        //////////////////////////////////////////////////////////////////////
        // MaskTexture ，对mIsShareGUIQuadObj 影响这里不判断优先级， mIsShareGUIQuadObj 默认true 如果要使用Mask一定要先手动修改关键字，自己保证基于Mask的关键字的唯一性
        ////////////////////////////////////////////////////////////////////
        public string MaskTextureName
        {
            get
            {
                return mMaskTextureName;
            }

            set
            {
                if (mMaskTextureName != value)
                {
                    // The mask name is part of the manager lookup, so a new mask can select
                    // another manager.
                    mMaskTextureName = value;
                    RefreshGUIQuadObj();
                }
            }
        }
        /// <summary>
        /// Selects the manager for the current texture, mask, key and layer and recreates the quad
        /// when the manager changes. It then reapplies shader, render queue, sorting order, UV and
        /// mask UV. With no texture at all, it destroys the quad.
        /// </summary>
        private void RefreshGUIQuadObj()
        {
            // The hierarchy is not final before parsing ends, so every build before that is
            // deferred to OnParseEnd.
            if (mGUIQuadObj == null || !IsParseEnd) return;

            GUIQuadMgr previousMgr = mGUIQuadObj.QuadManager;
            // A texture object alone is enough, as with a URL texture; an empty name with no
            // texture falls to the destroy branch.
            if (mTextureName != "" || mTexture != null)
            {
                Int2 textureAbsSize = Int2.zero;
                if (mIsUseUrl)
                {
                    textureAbsSize = (Int2)mUVDimensions;
                }
                GUIQuadMgr curMgr = null;
                if (!IsSharedMaterial())
                {
                    // With shader "Transparent" and layer 2 the key is "Transparent_2", shared by
                    // every such image. With layer -1 it is this image's GUID suffix.
                    curMgr = InstanceService<GuiSpriteService>.Instance.GetGUIQuadMgr(mTexture, mTextureName, mMaskTextureName, mTransparentLayer < 0 ? mGUIQuadMgrKeySuffix : mShaderName + "_" + mTransparentLayer, textureAbsSize , GuiLayer);
                }
                else
                {
                    curMgr = InstanceService<GuiSpriteService>.Instance.GetGUIQuadMgr(mTexture, mTextureName, mMaskTextureName, "", textureAbsSize, GuiLayer);
                }
                // AutoSize takes the packer's frame size, or without a packer the material's main
                // texture size in pixels, and uses it for both Size and UVDimensions.
                if (mIsAutoSize)//不可设置mTextureFrameSize，没有压缩包
                {
                    Vector2 textureSize;
                    if (mTexturePacker != null)
                    {
                        textureSize = mTexturePacker.GetFrameSize(mTextureFrameName);
                    }
                    else
                    {
                        textureSize = new Vector2(curMgr.MainMaterial.mainTexture.width, curMgr.MainMaterial.mainTexture.height);
                    }
                    Size = textureSize;
                    UVDimensions = textureSize;
                }
                try
                {
                    // A different manager needs a new quad. The old quad is destroyed first, and
                    // visibility is then re-evaluated through OnParentVisibleChanged.
                    if (curMgr != previousMgr)
                    {
                        if (mIsQuadInited)
                        {
                            mGUIQuadObj.DestoryQuad();
                            mIsQuadInited = false;
                            OnParentVisibleChanged(null);
                        }
                        mGUIQuadObj.InitQuad(curMgr);
                    }

                    mGUIQuadObj.QuadManager.MainMaterial.shader = Shader.Find("GUIManager/" + mShaderName);
					// With a shader queue of 3000 and layer 5 the result is 3000 - (-5) = 3005.
					// With layer -1 at z 12.7 it is 3000 - 12 = 2988, so a smaller z gives a
					// higher queue.
					mGUIQuadObj.QuadManager.MainMaterial.renderQueue = mGUIQuadObj.QuadManager.MainMaterial.shader.renderQueue - (mTransparentLayer < 0 ? (int)transform.position.z : -mTransparentLayer);
                    if (mSortingOrder >= 0)
                    {
                        SortingOrder = mSortingOrder;
                    }
                }
                catch (System.Exception e)
                {
                    // Failures in shader or material access are logged, not rethrown, and the quad
                    // is still marked initialised below.
                    CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Error, "RefreshGUIQuadObj Error " + e.Message);
                }
                mIsQuadInited = true;
                // A zero NormalUV skips this UV reapplication entirely.
                if (mNormalUV != Vector2.zero)
                {
                    if (mIsDownloading)
                    {
                        UV = RemoteFileService.WaitTextureUV;
                    }
                    else if (ShiftUVStep == Vector2.zero)
                    {
                        UV = mNormalUV;
                    }
                    else
                    {
                        // Reassigning the step recomputes the shifted UV from NormalUV against the
                        // new quad.
                        ShiftUVStep = mShiftUVStep;//这样也可以即时刷新
                    }
                }
                
                if (MaskUVDimensions != Vector2.zero)
                {
                    // Self-assignment pushes the current mask UV into the rebuilt quad.
                    mGUIQuadObj.MaskUV = mGUIQuadObj.MaskUV;
                }
            }
            else
            {
                if (mIsQuadInited)
                {
                    // With no texture left, the existing quad is torn down and visibility
                    // re-evaluated.
                    mGUIQuadObj.DestoryQuad();
                    mIsQuadInited = false;
                    OnParentVisibleChanged(null);
                }
            }
        }
        //最后解析时生成Quad,先保证父子节点的正确性
        protected override void OnParseEnd()
        {
            // First point at which RefreshGUIQuadObj does any work, since it checks IsParseEnd.
            RefreshGUIQuadObj();
        }

        public string ShaderName
        {
            get { return mShaderName; }
            set
            {
                // Names that Shader.Find cannot resolve are ignored, leaving the previous shader
                // and skipping the refresh.
                Shader curShader = Shader.Find("GUIManager/" + value);
                if (curShader != null)
                {
                    mShaderName = value;
                    // A GUID suffix is created at most once per image and is kept even if a shared
                    // shader is chosen later.
                    if (!IsSharedMaterial() && mGUIQuadMgrKeySuffix == "")
                    {
                        mGUIQuadMgrKeySuffix = System.Guid.NewGuid().ToString();
                    }
                    RefreshGUIQuadObj();
                }
            }
        }

        //这个不能马上生效，要刷新一下
        public int TransparentLayer
        {
            set 
            {
                // The layer feeds both the manager key and the render queue, so a rebuild is
                // needed.
                mTransparentLayer = value;
                RefreshGUIQuadObj();
            }
            get { return mTransparentLayer; }
        }

        //////////////////////////////////////////////////////////////////////
        // UV
        ////////////////////////////////////////////////////////////////////
        public Vector2 NormalUV
        {
            get
            {
                return mNormalUV;
            }
            set
            {
                if (mNormalUV != value)
                {
                    mNormalUV = value;
                    // During a download only the wait UV is shown. The new NormalUV is applied
                    // when the callback reassigns UVDimensions.
                    if (mIsDownloading)
                    {
                        UV = RemoteFileService.WaitTextureUV;
                    }
                    else
                    {
                        UV = mNormalUV;
                        // AnimUV is reset to the same origin so a UV animation starts from this
                        // frame.
                        AnimUV = mNormalUV;
                    }
                }
            }
        }
        
        /// <summary>
        /// The quad stores y plus the current UV height, and this property strips that height
        /// again. Setting (0.25, 0.5) with a height of 0.25 stores (0.25, 0.75).
        /// </summary>
        public Vector2 UV
        {
            get
            {
                if (mGUIQuadObj != null)
                {
                    return new Vector2(mGUIQuadObj.UV.x, mGUIQuadObj.UV.y - mGUIQuadObj.UVDimensions.y);
                }
                return Vector2.zero;
            }
            set
            {
                if (mGUIQuadObj != null)
                {
                    value.y += mGUIQuadObj.UVDimensions.y;
                    mGUIQuadObj.UV = value;
                }
            }
        }

        /// <summary>
        /// UV relative to NormalUV; setting (0, 0) shows the base frame.
        /// </summary>
        public Vector2 OppositeUV
        {
            get { return UV - NormalUV; }
            set { UV = NormalUV + value; }
        }

        /// <summary>
        /// Shifts by whole frames: NormalUV (0, 0.5), UV size (0.25, 0.25) and step (2, 0) give UV
        /// (0.5, 0.5).
        /// </summary>
        public Vector2 ShiftUVStep
        {
            get { return mShiftUVStep; }
            set
            {
                mShiftUVStep = value;
                if (mGUIQuadObj != null)
                {
                    Vector2 shiftUV = NormalUV;
                    shiftUV.x += (Size.x != mUVDimensions.x ? mUVDimensions.x : Size.x) * mShiftUVStep.x;
					shiftUV.y += (Size.y != mUVDimensions.y ? mUVDimensions.y : Size.y) * mShiftUVStep.y;
                    // An equal UV is not written again.
                    if (UV != shiftUV)
                    {
                        UV = shiftUV;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same y convention as UV, but with the mask's UV height.
        /// </summary>
        public Vector2 MaskUV
        {
            get
            {
                if (mGUIQuadObj != null)
                {
                    return new Vector2(mGUIQuadObj.MaskUV.x, mGUIQuadObj.MaskUV.y - mGUIQuadObj.MaskUVDimensions.y);
                }
                return Vector2.zero;
            }
            set
            {
                if (mGUIQuadObj != null)
                {
                    value.y += mGUIQuadObj.MaskUVDimensions.y;
                    mGUIQuadObj.MaskUV = value;
                }
            }
        }

        /// <summary>
        /// Setting the size also turns off auto sizing and reapplies NormalUV, because the quad's
        /// stored y depends on the height.
        /// </summary>
        public Vector2 UVDimensions
        {
            get
            {
                if (mGUIQuadObj != null)
                {
                    return mGUIQuadObj.UVDimensions;
                }
                return Vector2.zero;
            }
            set
            {
                if (mGUIQuadObj != null)
                {
                    if (mGUIQuadObj.UVDimensions == value)
                    {
                        return;
                    }
                    mGUIQuadObj.UVDimensions = value;
                    mGUIQuadObj.IsAutoSetUVDimensions = false;
                    // UV is assigned after the quad's dimensions change, so its y uses the new
                    // height.
                    UV = mNormalUV;//重置为默认的右上角
                    mUVDimensions = value;
                    // During a download the quad shows the wait rectangle, while mUVDimensions
                    // keeps the requested size for OnPictureDownloadFinished.
                    if (mIsDownloading)
                    {
                        mGUIQuadObj.UVDimensions = RemoteFileService.WaitTextureUVDimensions;
                        UV = RemoteFileService.WaitTextureUV;
                    }
                }
                else
                {
                    CyterixDebug.Log(CyterixDebug.Type.Info, CyterixDebug.Level.Normal, "mGUIQuadObj is null in Image");
                }
            }
        }
        
        public Vector2 MaskUVDimensions
        {
            get
            {
                if (mGUIQuadObj != null)
                {
                    return mGUIQuadObj.MaskUVDimensions;
                }
                return Vector2.zero;
            }
            set
            {
                if (mGUIQuadObj != null)
                {
                    if (mGUIQuadObj.MaskUVDimensions == value)
                    {
                        return;
                    }
                    // Runs while the old height is still in place, so the quad's stored mask y
                    // rises by the new height: stored 0.2, old 0.1 and new 0.3 give 0.5.
                    MaskUV = new Vector2(MaskUV.x, MaskUV.y + value.y);
                    mGUIQuadObj.MaskUVDimensions = value;
                }
                else
                {
                    CyterixDebug.Log(CyterixDebug.Type.Info, CyterixDebug.Level.Normal, "mGUIQuadObj is null in Image");
                }
            }
        }

        /// <summary>
        /// SetTextureFrameName reads this when mirroring the atlas offset, so set it before
        /// choosing a frame.
        /// </summary>
        public bool IsVerticalReverse
        {
            get { return mGUIQuadObj != null && mGUIQuadObj.IsVerticalReverse; }
            set
            {
                if (mGUIQuadObj != null)
                {
                    mGUIQuadObj.IsVerticalReverse = value;
                }
            }
        }

        /// <summary>
        /// Mirrors the atlas y offset in SetTextureFrameName; that offset effect applies at the
        /// next frame assignment.
        /// </summary>
        public bool IsHorizontalReverse
        {
            get { return mGUIQuadObj != null && mGUIQuadObj.IsHorizontalReverse; }
            set
            {
                if (mGUIQuadObj != null)
                {
                    mGUIQuadObj.IsHorizontalReverse = value;
                }
            }
        }
        //////////////////////////////////////////////////////////////////////
        // GUIQuadObj
        ////////////////////////////////////////////////////////////////////
        public Color Color
        {
            get
            {
                if (mGUIQuadObj != null)
                {
                    return mGUIQuadObj.Tint;
                }
                return Color.white;
            }
            set
            {
                if (mGUIQuadObj != null)
                {
                    // When the alpha component changes, it is also assigned to Alpha; an RGB-only
                    // change leaves Alpha untouched.
                    bool diff = mGUIQuadObj.Tint.a != value.a;
                    mGUIQuadObj.Tint = value;
                    if (diff)
                    {
                        Alpha = mGUIQuadObj.Tint.a;
                    }
                }
            }
        }

        public GUIQuadObj.ColliderType Collider
        {
            get
            {
                if (mGUIQuadObj != null)
                {
                    return mGUIQuadObj.Collider;
                }
                return GUIQuadObj.ColliderType.None;
            }
            set
            {
                if (mGUIQuadObj != null)
                {
                    mGUIQuadObj.Collider = value;
                }
            }
        }

        /// <summary>
        /// Quad size in UI units. An atlas frame of 60x40 from a 100x80 source at Size 200x160
        /// gives 120x80; without atlas frame data it is simply Size.
        /// </summary>
        Vector2 GUIQuadObjSize
        {
            get
            {
                Vector2 size = Size;
                if (mTextureFrameSize != Vector2.zero)
                {
                    size = mTextureFrameSize;
                    Vector2 posFrameSizeAdjustPorp = Size;
                    size.x *= posFrameSizeAdjustPorp.x / mTextureSourceSize.x;
                    size.y *= posFrameSizeAdjustPorp.y / mTextureSourceSize.y;
                }
                return size;
            }
        }
        protected override void OnPositionChanged()
        {
            // A zero Size skips placement.
            if (mGUIQuadObj != null && Size != Vector2.zero)
            {
                // Places the quad by its centre: Pos (10, 20), offset (60, 0) and quad size (120,
                // 80) give (130, 60).
                Vector2 pos = Pos + mPosOffset;
                Vector2 size = GUIQuadObjSize;
                pos.x += size.x / 2;
                pos.y += size.y / 2;
                mGUIQuadObj.Location = pos;
            }
        }

        /// <summary>
        /// A parent move only requires the quad to recompute its transform.
        /// </summary>
        protected override void OnParentPositionChanged(BaseUI parent)
        {
            if (mGUIQuadObj != null)
            {
                mGUIQuadObj.UpdateTransform();
            }
        }

        protected override void OnRotationChanged()
        {
            if (mGUIQuadObj != null)
            {
                mGUIQuadObj.Rotation = Rotation;
            }
        }

        protected override void OnParentRotationChanged(BaseUI parent)
        {
            if (mGUIQuadObj != null)
            {
                mGUIQuadObj.UpdateTransform();
            }
        }

        protected override void OnSizeChanged()
        {
            if (mGUIQuadObj != null)
            {
                // A loaded texture, as in the URL case, is resized to the UI size in pixels,
                // truncated to whole numbers.
                if (mTexture != null)
                {
                    mTexture.height = (int)Size.y;
                    mTexture.width = (int)Size.x;
                }

                Vector2 curSize = GUIQuadObjSize;
                mGUIQuadObj.Size = curSize;
                // With auto UV sizing the UV size follows Size. The UVDimensions setter turns the
                // flag off, so it is switched back on to stay in auto mode.
                if (mGUIQuadObj.IsAutoSetUVDimensions)
                {
                    UVDimensions = Size;
                    mGUIQuadObj.IsAutoSetUVDimensions = true;
                }
                else
                {
                    // Without auto sizing, NormalUV is reapplied because the quad's stored y
                    // depends on the current height.
                    UV = mNormalUV;
                }
            }
        }
        //缩放前保留以前的大小镜头，背景按照bitch添加(100x100缩放成200x200，则镜头范围200x200),缩放指的是镜头缩放指标
        protected override void OnScaleChanged()
        {
            if (mGUIQuadObj != null)
            {
                Vector2 scalePro = Scale;
                // Only a top-level object, with no transform parent, multiplies in ParentScale.
                if (transform.parent == null)
                {//顶层
                    scalePro.x *= ParentScale.x;
                    scalePro.y *= ParentScale.y;
                }
                mGUIQuadObj.Scale = scalePro;
            }
        }

        protected override void OnParentScaleChanged()
        {
            base.OnParentScaleChanged();
            if (mGUIQuadObj != null)
            {
                mGUIQuadObj.UpdateTransform();
            }
        }
        // 重写相对坐标，保持localPosition不变
        protected override void RefreshRealPosition()
        {
            // Whatever the base call does to transform.localPosition is undone here; the quad is
            // placed through Location instead.
            Vector3 localPosition = transform.localPosition;
            base.RefreshRealPosition();
            transform.localPosition = localPosition;
        }

        protected override void OnVisibleChanged()
        {
            if (mGUIQuadObj != null)
            {
                // The quad shows only when both this element and its parent are visible, while
                // hiding always applies at once.
                if (IsVisible)
                {
                    if (IsParentVisible)
                    {
                        mGUIQuadObj.Visible = IsVisible;
                    }
                }
                else
                {
                    mGUIQuadObj.Visible = IsVisible;
                }
            }
        }

        /// <summary>
        /// RefreshGUIQuadObj also calls this with a null parent after destroying a quad, to reapply
        /// the same rule.
        /// </summary>
        protected override void OnParentVisibleChanged(BaseUI parent)
        {
            if (mGUIQuadObj == null) return;
            if (IsParentVisible)
            {
                mGUIQuadObj.Visible = IsVisible;
            }
            else
            {
                mGUIQuadObj.Visible = false;
            }
        }

        protected override void OnAlphaChanged()
        {
            if (mGUIQuadObj != null)
            {
                Color curColor = mGUIQuadObj.Tint;
                curColor.a = Alpha;
                mGUIQuadObj.Tint = curColor;
            }
        }

        /// <summary>
        /// Refreshes the manager and render queue, which depend on transform.position.z when
        /// TransparentLayer is negative, then updates the transform.
        /// </summary>
        public override void OnDepthChanged(int depth)
        {
            //相同GUI的sh，需要重新分配sh
            RefreshGUIQuadObj();
            if (mGUIQuadObj != null)
            {
                mGUIQuadObj.UpdateTransform();
            }
        }
        //////////////////////////////////////////////////////////////////////
        // Animation 数值的变化播放区域处理
        ////////////////////////////////////////////////////////////////////
        protected override void PlayerUVAnimation(Animator.AnimationObj anim)
        {
            // Any running UV animation stops first, so a zero or negative Duration only stops it.
            if (mGUIQuadObj == null) return;
            mGUIQuadObj.StopFPS();
            if (anim.Duration <= 0) return;
            // Known keys set the UV origin, column count, frame count and mode; other keys are
            // ignored.
            System.Collections.IDictionaryEnumerator it = anim.Properties.GetEnumerator();
            while (it.MoveNext())
            {
                string text = (string)it.Key;
                switch (text)
                {
                    case "AnimUV":
                        AnimUV = (Vector2)it.Value;
                        break;
                    case "AnimCols":
                        AnimCols = (int)it.Value;
                        break;
                    case "AnimMaxFrames":
                        AnimMaxFrames = (int)it.Value;
                        break;
                    case "AnimMode":
                        AnimMode = (GUIQuadObj.FrameMode)it.Value;
                        break;
                }

            }
            if (mAnimMode != GUIQuadObj.FrameMode.Stop)
            {
                // Rate is the reciprocal of Duration, so 2 seconds gives 0.5, and the Max guard
                // keeps it finite. Frames run from 1 to AnimMaxFrames.
                float rate = 1.0f / Math.Max(anim.Duration, 0.000001f);
                mGUIQuadObj.StartFPS(1, AnimMaxFrames, rate, AnimMode);
            }
        }
        /// <summary>
        /// Stops the current frame animation, then reads frame count, name pattern and mode and
        /// plays frames 1 to FrameMaxCount over Duration. For example, "fx_{0}" with 4 frames shows
        /// fx_1 to fx_4.
        /// </summary>
        protected override void PlayerFrameAnimation(Animator.AnimationObj anim)
        {
            StopFrameAnimationFPS();
            if (anim.Duration <= 0) return;
            System.Collections.IDictionaryEnumerator it = anim.Properties.GetEnumerator();
            while (it.MoveNext())
            {
                string text = (string)it.Key;
                switch (text)
                {
                    case "FrameMaxCount":
                        FrameMaxCount = (int)it.Value;
                        break;
                    case "FrameName":
                        FrameName = (string)it.Value;
                        break;
                    case "AnimMode":
                        AnimMode = (GUIQuadObj.FrameMode)it.Value;
                        break;
                }

            }
            if (mAnimMode != GUIQuadObj.FrameMode.Stop)
                StartFrameAnimation(1, FrameMaxCount, anim.Duration, AnimMode, FrameName);
        }

        /// <summary>
        /// Queued names and types take effect only if added before OnInit runs.
        /// </summary>
        public void AddUserComp(string userComp)
        {
            mUserCompList.Add(userComp);
        }

        public void AddUserComp(Type userComp)
        {
            mUserCompList.Add(userComp);
        }
        //////////////////////////////////////////////////////////////////////
        // UVAnimation
        ////////////////////////////////////////////////////////////////////
        public Vector2 AnimUV
        {
            get
            {
                if (mGUIQuadObj != null)
                {
                    return new Vector2(mGUIQuadObj.AnimUV.x, mGUIQuadObj.AnimUV.y - mGUIQuadObj.UVDimensions.y);
                }
                return Vector2.zero;
            }
            set
            {
                if (mGUIQuadObj != null)
                {
                    value.y += mGUIQuadObj.UVDimensions.y;
                    mGUIQuadObj.AnimUV = value;
                }
            }
        }

        public int AnimCols
        {
            get
            {
                if (mGUIQuadObj != null)
                {
                    return mGUIQuadObj.AnimCols;
                }
                return 0;
            }
            set
            {
                if (mGUIQuadObj != null)
                {
                    mGUIQuadObj.AnimCols = value;
                }
            }
        }

        public int AnimMaxFrames
        {
            get
            {
                if (mGUIQuadObj != null)
                {
                    return mGUIQuadObj.AnimMaxFrames;
                }
                return 0;
            }
            set
            {
                if (mGUIQuadObj != null)
                {
                    mGUIQuadObj.AnimMaxFrames = value;
                }
            }
        }
        //////////////////////////////////////////////////////////////////////
        // FrameAnimation
        ////////////////////////////////////////////////////////////////////
        public int FrameMaxCount
        {
            get { return mFrameMaxCount; }
            set { mFrameMaxCount = value; }
        }

        public string FrameName
        {
            get { return mFrameName; }
            set { mFrameName = value; }
        }

        public GUIQuadObj.FrameMode AnimMode
        {
            set { mAnimMode = value; }
            get { return mAnimMode; }
        }

        /// <summary>
        /// Reads the manager material's queue as set by RefreshGUIQuadObj; returns 0 without a
        /// manager.
        /// </summary>
        public int RenderQueue
        {
            get
            {
                if (mGUIQuadObj != null && mGUIQuadObj.QuadManager != null)
                {
                    return mGUIQuadObj.QuadManager.MainMaterial.renderQueue;
                }
                return 0;
            }
        }

        public int SortingOrder
        {
            set
            {
                mSortingOrder = value;
                // Negative values are stored but not applied.
                if (mSortingOrder < 0) return;
                if (mGUIQuadObj != null && mGUIQuadObj.QuadManager != null && mSortingOrder >= 0)
                {
                    // The renderer belongs to the manager, so the order applies to every image
                    // sharing that manager.
                    Renderer r = mGUIQuadObj.QuadManager.GetComponent<Renderer>();
                    if (r != null)
                    {
                        r.sortingLayerName = "Default";
                        r.sortingOrder = value;
                    }
                }
            }
        }
        //UV Animation动画
        public void StopUVAnimation()
        {
            // Stops only the quad's UV animation; frame animations use the separate invoke timer.
            if (mGUIQuadObj == null) return;
            mGUIQuadObj.StopFPS();
        }
        // Frame动画相关
        public void StopFrameAnimationFPS()
        {
            // Cancels the repeating FrameHandler invoke and leaves the current frame shown.
            CancelInvoke("FrameHandler");
        }
        /// <summary>
        /// Plays atlas frames StartVal through EndVal by formatting frameName with each frame
        /// number. Returns false when StartVal exceeds EndVal.
        /// </summary>
        public bool StartFrameAnimation(int StartVal, int EndVal, float Duration, GUIQuadObj.FrameMode AnimMode, string frameName)
        {
            switch (AnimMode)
            {
                case GUIQuadObj.FrameMode.ForwardOneShot:
                    // These guards test the new StartVal/EndVal. Every mode needs StartVal <= EndVal;
                    // the backward modes begin at EndVal and step down to StartVal.
                    if (StartVal > EndVal)
                        return false;
                    mFrameDir = 1;
                    break;
                case GUIQuadObj.FrameMode.ForwardLoop:
                    if (StartVal > EndVal)
                        return false;
                    mFrameDir = 1;
                    break;
                case GUIQuadObj.FrameMode.BackwardOneShot:
                    if (StartVal > EndVal)
                    {
                        Debug.Log("return false");
                        return false;
                    }
                    mFrameDir = -1;
                    break;
                case GUIQuadObj.FrameMode.BackwardLoop:
                    if (StartVal > EndVal)
                        return false;
                    mFrameDir = -1;
                    break;
                case GUIQuadObj.FrameMode.Bounce:
                    if (StartVal > EndVal)
                        return false;
                    mFrameDir = 1;
                    break;
            }

            // Modes outside the switch keep the previous direction.
            mStartFrame = StartVal;
            mEndFrame = EndVal;
            mCurFrame = StartVal;
            mFrameMode = AnimMode;
            // Per-step interval: Duration 0.9 over frames 1 to 10 gives 0.1 seconds, so the last
            // frame appears at Duration.
            float duration = Duration / (EndVal - StartVal);

            if (mFrameMode == GUIQuadObj.FrameMode.BackwardOneShot || mFrameMode == GUIQuadObj.FrameMode.BackwardLoop)
                mCurFrame = EndVal;

            // The first frame shows at once; the timer then advances from it.
            ShowFrameAnimation(mCurFrame);

            // Cancelling first ensures a single repeating timer drives the frames.
            CancelInvoke("FrameHandler");
            InvokeRepeating("FrameHandler", duration, duration);
            return true;
        }

        /// <summary>
        /// Called by name through InvokeRepeating, so the name strings in StartFrameAnimation and
        /// StopFrameAnimationFPS must match this method.
        /// </summary>
        public void FrameHandler()
        {
            mCurFrame += mFrameDir;
            switch (mFrameMode)
            {
                case GUIQuadObj.FrameMode.ForwardOneShot:
                    // A one-shot stops once past the end, leaving EndVal shown.
                    if (mCurFrame > mEndFrame)
                    {
                        StopFrameAnimationFPS();
                    }
                    else
                        ShowFrameAnimation(mCurFrame);
                    break;
                case GUIQuadObj.FrameMode.ForwardLoop:
                    if (mCurFrame > mEndFrame)
                    {
                        // Loop example: frames 1 to 3 play 1, 2, 3, 1, 2, and so on.
                        mCurFrame = mStartFrame;
                    }
                    ShowFrameAnimation(mCurFrame);
                    break;
                case GUIQuadObj.FrameMode.BackwardOneShot:
                    if (mCurFrame < mStartFrame)
                    {
                        StopFrameAnimationFPS();
                    }
                    else
                        ShowFrameAnimation(mCurFrame);
                    break;
                case GUIQuadObj.FrameMode.BackwardLoop:
                    if (mCurFrame < mStartFrame)
                    {
                        mCurFrame = mEndFrame;
                    }
                    ShowFrameAnimation(mCurFrame);
                    break;
                case GUIQuadObj.FrameMode.Bounce:

                    // On overshoot Bounce steps back by two so no end frame shows twice: 1 to 3
                    // plays 1, 2, 3, 2, 1, 2, 3.
                    if (mFrameDir > 0)
                    {
                        if (mCurFrame > mEndFrame)
                        {
                            mCurFrame = mCurFrame - 2;
                            mFrameDir = -1;
                        }
                    }
                    else
                    {
                        if (mCurFrame < mStartFrame)
                        {
                            mCurFrame = mCurFrame + 2;
                            mFrameDir = 1;
                        }
                    }
                    ShowFrameAnimation(mCurFrame);
                    break;
            }
        }

        private void ShowFrameAnimation(int frameNum)
        {
            // "fx_{0}" with 3 gives "fx_3". TextureFrameName applies it only if it differs from
            // the current name.
            TextureFrameName = string.Format(mFrameName, frameNum);
        }
    }
}
