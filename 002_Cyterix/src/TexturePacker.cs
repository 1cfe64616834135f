/*
 * Reads a sprite-atlas description stored as a JSON text resource and answers per-frame queries
 * about position, size, trim and rotation. Load fills a name-keyed frame table from the JSON's
 * frames object and marks the packer as loaded. Every getter then looks a frame up by name and
 * returns zero, false or an empty vector when the packer is not loaded or the name is unknown.
 * Callers must run Load first, and should read a zero result as either a missing frame or an
 * untrimmed one, depending on the getter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TexturePacker
{
    public class Frame
    {
        public string name;
        public FrameValue value;
    }

    public class Meta
    {
        public string app, version, image, format;
        public Size size;
        public string scale, smartupdate;
    }

    public struct FrameValue
    {
        public Range frame;
        public bool rotated, trimmed;
        public Range spriteSourceSize;
        public Size sourceSize;
    }

    public struct Range
    {
        public int x, y, w, h;
    }

    public struct Size
    {
        public int w, h;
    }

    public void Load(string packName)
    {
        Object oTexPack = Cyterix.InstanceService<Cyterix.ResourceGroupService>.Instance.LoadResource(Cyterix.ResourceGroupService.ResourceGroup.Text, packName);

        // Only an asset whose exact type is TextAsset is used; any other result leaves the
        // previous table, name and loaded flag untouched. A successful load clears the old frames
        // first, so loading a second pack replaces the first rather than merging with it. If the
        // JSON has no frames key, the table stays empty but the packer still counts as loaded.
        if (oTexPack && oTexPack.GetType() == typeof(TextAsset))
        {
            m_lstFrames.Clear();

            TextAsset txt = oTexPack as TextAsset;
            
            Hashtable hash = (Hashtable)CyterixJson.JSON.JsonDecode(txt.text);

            if (null != hash && hash.ContainsKey("frames"))
            {
                Hashtable fs = (Hashtable)hash["frames"];

                foreach (DictionaryEntry vFrame in fs)
                {
                    Frame fm = new Frame();
                    fm.name = vFrame.Key.ToString();
                    // Each frame entry must hold frame, rotated, trimmed, spriteSourceSize and
                    // sourceSize, because the casts and conversions below read them without any
                    // checks.
                    Hashtable sf = (Hashtable)vFrame.Value;

                    fm.value.frame.x = System.Convert.ToInt32(((Hashtable)sf["frame"])["x"]);
                    fm.value.frame.y = System.Convert.ToInt32(((Hashtable)sf["frame"])["y"]);
                    fm.value.frame.w = System.Convert.ToInt32(((Hashtable)sf["frame"])["w"]);
                    fm.value.frame.h = System.Convert.ToInt32(((Hashtable)sf["frame"])["h"]);

                    fm.value.rotated = (bool)sf["rotated"];
                    fm.value.trimmed = (bool)sf["trimmed"];

                    fm.value.spriteSourceSize.x = System.Convert.ToInt32(((Hashtable)sf["spriteSourceSize"])["x"]);
                    fm.value.spriteSourceSize.y = System.Convert.ToInt32(((Hashtable)sf["spriteSourceSize"])["y"]);
                    fm.value.spriteSourceSize.w = System.Convert.ToInt32(((Hashtable)sf["spriteSourceSize"])["w"]);
                    fm.value.spriteSourceSize.h = System.Convert.ToInt32(((Hashtable)sf["spriteSourceSize"])["h"]);

                    fm.value.sourceSize.w = System.Convert.ToInt32(((Hashtable)sf["sourceSize"])["w"]);
                    fm.value.sourceSize.h = System.Convert.ToInt32(((Hashtable)sf["sourceSize"])["h"]);

                    m_lstFrames.Add(fm.name, fm);
                }
            }
            m_textureName = packName;
            mIsLoaded = true;
        }
    }

    /// <summary>
    /// Returns the trim offset taken from spriteSourceSize x and y for trimmed frames. An untrimmed
    /// frame yields zero, as does an unknown name.
    /// </summary>
    public Vector2 GetPosOffset(string frameName)
    {
        Vector2 vecOffset = Vector2.zero;
        Frame frame;

        if (mIsLoaded && m_lstFrames.TryGetValue(frameName, out frame))
        {
            if (frame.value.trimmed)
            {
                vecOffset.x = frame.value.spriteSourceSize.x;
                vecOffset.y = frame.value.spriteSourceSize.y;
            }
        }

        return vecOffset;
    }

    public Vector2 GetSpriteSourceSize(string frameName)
    {
        Vector2 vecSize = Vector2.zero;
        Frame frame;

        if (mIsLoaded && m_lstFrames.TryGetValue(frameName, out frame))
        {
            if (frame.value.trimmed)
            {
                vecSize.x = frame.value.spriteSourceSize.w;
                vecSize.y = frame.value.spriteSourceSize.h;
            }
        }

        return vecSize;
    }

    /// <summary>
    /// Returns the frame's x and y exactly as stored in the JSON, not divided by any texture size.
    /// </summary>
    public Vector2 GetFrameUV(string frameName)
    {
        Vector2 vecUV = Vector2.zero;
        Frame frame;

        if (mIsLoaded && m_lstFrames.TryGetValue(frameName, out frame))
        {
            vecUV.x = frame.value.frame.x;
            vecUV.y = frame.value.frame.y;
        }

        return vecUV;
    }

    /// <summary>
    /// Swaps width and height for rotated frames, so a frame stored with w 40, h 20 and rotated
    /// true returns (20, 40).
    /// </summary>
    public Vector2 GetFrameSize(string frameName)
    {
        Vector2 vecSize = Vector2.zero;
        Frame frame;

        if (mIsLoaded && m_lstFrames.TryGetValue(frameName, out frame))
        {
            if (frame.value.rotated)
            {
                vecSize.x = frame.value.frame.h;
                vecSize.y = frame.value.frame.w;
            }
            else
            {
                vecSize.x = frame.value.frame.w;
                vecSize.y = frame.value.frame.h;
            }
        }

        return vecSize;
    }

    /// <summary>
    /// Like the other trim getters, this gives the untrimmed source size only when the frame is
    /// trimmed, and zero otherwise.
    /// </summary>
    public Vector2 GetSourceSize(string frameName)
    {
        Vector2 vecSize = Vector2.zero;
        Frame frame;

        if (mIsLoaded && m_lstFrames.TryGetValue(frameName, out frame))
        {
            if (frame.value.trimmed)
            {
                vecSize.x = frame.value.sourceSize.w;
                vecSize.y = frame.value.sourceSize.h;
            }
        }

        return vecSize;
    }

    public bool GetRotated(string frameName)
    {
        bool ret = false;
        Frame frame;

        if (mIsLoaded && m_lstFrames.TryGetValue(frameName, out frame))
        {
            ret = frame.value.rotated;
        }

        return ret;
    }

    public string GetTextureName()
    {
        return m_textureName;
    }

    private bool mIsLoaded = false;
    private CyterixSTL.Dictionary<string, Frame> m_lstFrames = new CyterixSTL.Dictionary<string, Frame>();
    private string m_textureName = "";
}
