// Stand-in for NGUI (Tasharen's UI kit): UILabel, NGUIText, UIBasicSprite, UISprite, UISpriteData, UIAtlas, UITexture, UI2DSprite. Text, sprite names and textures kept as plain values.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class NGUIText
{
	public enum Alignment { Automatic, Left, Center, Right, Justified }

	/// <summary>Removes NGUI's inline codes: [rrggbb], [-], [b], [/b], [i], [u], [s], [sub], [sup], [url=..], [c], [/c].</summary>
	public static string StripSymbols(string text)
	{
		if (string.IsNullOrEmpty(text)) return text;
		var sb = new StringBuilder(text.Length);
		for (int i = 0; i < text.Length; i++)
		{
			if (text[i] == '[')
			{
				int end = text.IndexOf(']', i);
				if (end > i && IsSymbol(text.Substring(i + 1, end - i - 1))) { i = end; continue; }
			}
			sb.Append(text[i]);
		}
		return sb.ToString();
	}

	static bool IsSymbol(string s)
	{
		if (s == "-" || s == "b" || s == "/b" || s == "i" || s == "/i" || s == "u" || s == "/u" || s == "s" || s == "/s"
			|| s == "c" || s == "/c" || s == "sub" || s == "/sub" || s == "sup" || s == "/sup" || s == "/url" || s.StartsWith("url=")) return true;
		if (s.Length != 6 && s.Length != 8) return false;
		foreach (char ch in s) if (!System.Uri.IsHexDigit(ch)) return false;
		return true;
	}
}

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline, Outline8 }

	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	public NGUIText.Alignment alignment = NGUIText.Alignment.Automatic;
	public Effect effectStyle = Effect.None;
	public Color effectColor = Color.black;
	public bool applyGradient = false;
	public Color gradientTop = Color.white;
	public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f);
	public int spacingY = 0;
	public bool supportEncoding = true;

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}

	public int fontSize
	{
		get { return mFontSize; }
		set { mFontSize = Mathf.Clamp(value, 0, 256); }
	}

	/// <summary>The text as drawn: NGUI's inline codes removed when encoding is on.</summary>
	public string processedText { get { return supportEncoding ? NGUIText.StripSymbols(mText) : mText; } }
}

public abstract class UIBasicSprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled, Filled, Advanced }

	[SerializeField] protected Type mType = Type.Simple;
	[SerializeField] protected float mFillAmount = 1f;
	public bool applyGradient = false;
	public Color gradientTop = Color.white;
	public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f);

	public Type type { get { return mType; } set { mType = value; } }
	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

/// <summary>One sprite of an atlas: its rectangle and padding in pixels.</summary>
[System.Serializable]
public class UISpriteData
{
	public string name = "Sprite";
	public int x, y;
	public int width, height;
	public int paddingLeft, paddingRight, paddingTop, paddingBottom;
}

/// <summary>Sprite atlas: a list of named sprites (no texture pixels).</summary>
public class UIAtlas : MonoBehaviour
{
	[SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();

	public List<UISpriteData> spriteList
	{
		get { return mSprites; }
		set { mSprites = value ?? new List<UISpriteData>(); }
	}

	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		foreach (UISpriteData s in spriteList) if (s.name == name) return s;
		return null;
	}
}

public class UISprite : UIBasicSprite
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName = "";

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { mAtlas = value; }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value ?? ""; }
	}

	/// <summary>The atlas entry of the current sprite, or null when the atlas does not hold it.</summary>
	public UISpriteData GetAtlasSprite()
	{
		return mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
	}

	/// <summary>Takes the sprite's own pixel size (simple and filled sprites).</summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		UISpriteData sp = GetAtlasSprite();
		if (sp == null || (mType != Type.Simple && mType != Type.Filled)) return;
		width = Mathf.Max(2, sp.width + sp.paddingLeft + sp.paddingRight);
		height = Mathf.Max(2, sp.height + sp.paddingTop + sp.paddingBottom);
	}
}

public class UITexture : UIBasicSprite
{
	[SerializeField] Texture mTexture;

	public override Texture mainTexture
	{
		get { return mTexture != null ? mTexture : (material != null ? material.mainTexture : null); }
		set { mTexture = value; }
	}

	/// <summary>Takes the texture's pixel size.</summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		Texture tex = mainTexture;
		if (tex == null || (mType != Type.Simple && mType != Type.Filled)) return;
		if (tex.width > 0) width = Mathf.Max(2, tex.width);
		if (tex.height > 0) height = Mathf.Max(2, tex.height);
	}
}

/// <summary>A widget drawing a Unity sprite; only its material is used here.</summary>
public class UI2DSprite : UIBasicSprite { }
