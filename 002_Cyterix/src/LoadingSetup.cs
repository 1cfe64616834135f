/*
 * Holds inspector-set data for a loading screen: textures with rects and depths for a bar, its
 * base and its top, a sized and offset spot, decor images, text entries, frame names, loading
 * types and per-frame step times.
 */
using Cyterix;
using CyterixSTL;
using UnityEngine;

public class LoadingSetup : CyterixComponent
{
    public Texture _BarTexture;
    public Rect _BarRect;
    public int _BarDepth = 0;

    public Texture _BarBaseTexture;
    public Rect _BarBaseRect;

    public Texture _BarTopTexture;
    public Rect _BarTopRect;

    public Texture _LoadingSpotTexture;
    public Vector2 _LoadingSpotSize;
    public Vector2 _LoadingSpotOffset;

    public LoadingText[] _LoadingTexts;
    public string[] _FrameList;
    public Texture[] _LoadingDecorTextures;
    public Rect[] _LoadingTextureRects;
    public int[] _LoadingTextureDepth;

    public LoadingType[] _LoadingTypeList;
    public float[] _FrameStepTimeList;
}
