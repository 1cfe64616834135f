/*
 * Serializable loading-screen text settings: visibility, anchor, alignment, font, size, style,
 * position, color, a count limit and content strings.
 */
using UnityEngine;

[System.Serializable]
public struct LoadingText
{
    public bool _IsShowText;

    public TextAnchor _TextAnchor;

    public TextAlignment _TextAlignment;
    public Font _Font;

    public int _TextFontSize;
    public FontStyle _TextFontStyle;

    public Vector2 _TextPos;

    public Color _TextColor;

    public int _TextCountLimit;

    public string[] _Contents;
}
