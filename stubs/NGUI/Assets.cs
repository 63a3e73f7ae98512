// Stand-in for NGUI's UIAtlas, UISpriteData, UIFont, BMFont, BMGlyph and NGUIText (NGUI plugin): the
// atlas lists its sprites, the font its glyphs; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class UISpriteData
{
    public string name = "Sprite";
    public int x, y, width, height;
}

public class UIAtlas : MonoBehaviour
{
    [SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();
    [SerializeField] Material mMaterial;

    public List<UISpriteData> spriteList { get { return mSprites; } set { mSprites = value; } }
    public Material spriteMaterial { get { return mMaterial; } set { mMaterial = value; } }
    public Texture texture { get { return mMaterial != null ? mMaterial.mainTexture : null; } }

    public UISpriteData GetSprite(string name)
    {
        if (string.IsNullOrEmpty(name)) return null;
        foreach (var s in mSprites) if (s.name == name) return s;
        return null;
    }
}

[System.Serializable]
public class BMGlyph
{
    public int index, x, y, width, height;
}

[System.Serializable]
public class BMFont
{
    [SerializeField] List<BMGlyph> mSaved = new List<BMGlyph>();

    public List<BMGlyph> glyphs { get { return mSaved; } }
    public bool isValid { get { return mSaved.Count > 0; } }

    /// <summary>The glyph of a character. A blank font (a placeholder for the font that is not written) has every printable one.</summary>
    public BMGlyph GetGlyph(int index)
    {
        foreach (var g in mSaved) if (g.index == index) return g;
        if (mSaved.Count == 0 && !char.IsControl((char)index)) return new BMGlyph { index = index };
        return null;
    }
}

public class UIFont : MonoBehaviour
{
    [SerializeField] BMFont mFont = new BMFont();
    public BMFont bmFont { get { return mFont; } set { mFont = value; } }
}

public static class NGUIText
{
    public enum Alignment { Automatic, Left, Center, Right, Justified }
}
