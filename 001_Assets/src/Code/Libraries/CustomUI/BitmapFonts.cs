/*
 * Keeps a list of font style definitions in a ScriptableObject loaded from Resources, and builds
 * BitmapFont objects from them on demand. GetFont looks a style name up first in an in-memory
 * cache and then in the configured list. On a list hit it loads the font data asset, one texture
 * per page named after the font and its bold and italic flags, and a control texture named by each
 * page's pixel size, then caches the result. Style definitions compare and hash by styleName
 * alone, so a params object holding only a style name can act as the lookup key for both the list
 * and the cache.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BitmapFonts : ScriptableObject
{
    public const string RESOURCE_NAME = "MUIBitmapFonts";
    public const string FONT_OUTPUT_FOLDER = "Assets/Resources/BitmapFonts";
    public const string FONT_RES_FOLDER = "BitmapFonts";

    /// <summary>
    /// Entries are matched by styleName only; if two entries share a styleName, IndexOf in GetFont
    /// always finds the first one.
    /// </summary>
    public List<BitmapFontCreationParams> fonts = new List<BitmapFontCreationParams>();
    /// <summary>
    /// Unity does not serialize dictionaries, so this cache starts empty whenever the asset is
    /// loaded and fills only through GetFont.
    /// </summary>
    private Dictionary<BitmapFontCreationParams, BitmapFont> loadedFonts = new Dictionary<BitmapFontCreationParams, BitmapFont>();
    
    public static BitmapFonts instance
    {
        get
        {
            if (_instance == null)
            {
                // If this load yields null, _instance stays null and the next access tries the
                // load again.
                _instance = (BitmapFonts) Util.ResourcesLoad(RESOURCE_NAME, typeof(BitmapFonts));
            }
            return _instance;
        }
    }

    private static BitmapFonts _instance;

    /// <summary>
    /// Returns the live cache, so callers that add or remove entries change what GetFont returns.
    /// </summary>
    public Dictionary<BitmapFontCreationParams, BitmapFont> GetLoadedFonts()
    {
        return loadedFonts;
    }

    /// <summary>
    /// Retrieves the font based on the style name
    /// </summary>
    /// <param name="fontStyle"></param>
    public BitmapFont GetFont(string fontStyle)
    {
        // Only styleName takes part in Equals and GetHashCode, so this bare key matches any cached
        // font or list entry with the same style name.
        BitmapFontCreationParams checkParam = new BitmapFontCreationParams(fontStyle);

        // check already loaded fonts first
        BitmapFont bitmapFont;
        if (loadedFonts.TryGetValue(checkParam, out bitmapFont))
        {
            return bitmapFont;
        }

        // List.IndexOf uses the Equals override, so the first definition with a matching styleName
        // is chosen.
        int fontIdx = fonts.IndexOf(checkParam);
        if (fontIdx != -1)
        {
            // Asset names are built from the font name and flags: font "Sans" with bold set and
            // italic clear gives "Sans_Bold", loaded from "BitmapFonts/Sans_Bold", with page
            // textures "Sans_Bold_0", "Sans_Bold_1" and so on.
            string fontName = fonts[fontIdx].name;
            bool bold = fonts[fontIdx].bold;
            bool italic = fonts[fontIdx].italic;
            
            // we need to load from resources
            string compiledFontName = fontName + (bold ? "_Bold" : string.Empty) + (italic ? "_Italic" : string.Empty);
            
            // first, load the font data
            BitmapFontData fontData = (BitmapFontData) Util.ResourcesLoad(FONT_RES_FOLDER + "/" + compiledFontName, typeof(BitmapFontData));
            // Nothing is cached on this path, so every later call for the same style retries the
            // load and logs again.
            if (fontData == null)
            {
                GeneratedPlugin.DebugLog("FONT ERROR: Cannot load font data file \"" + FONT_RES_FOLDER + "/" + compiledFontName + "\"!");
                return null;
            }

            // we should have all the textures in the same folder
            Texture2D[] fontTextures = new Texture2D[fontData.numPages];
            Texture2D[] controlTextures = new Texture2D[fontData.numPages];
            for (int i = 0; i < fontData.numPages; ++i)
            {
                string pageNameMain = compiledFontName + "_" + i;
                fontTextures[i] = (Texture2D) Util.ResourcesLoad(FONT_RES_FOLDER + "/" + pageNameMain, typeof(Texture2D));
                if (fontTextures[i] != null)
                {
                    // Control textures are named only by page size and shared by every font whose
                    // pages have that size, e.g. a 512x256 page uses "BitmapFonts/512_256_Ctrl".
                    string controlTextureName = fontTextures[i].width + "_" + fontTextures[i].height + "_Ctrl";
                    controlTextures[i] = Util.ResourcesLoad(FONT_RES_FOLDER + "/" + controlTextureName, typeof(Texture2D)) as Texture2D;
                }
            }

            // Non-positive stored values fall back to the BitmapFont defaults, so a texScale of 0
            // becomes 4 and a font size of 0 becomes 192.
            int texScale = fonts[fontIdx].distanceFieldTexScale <= 0 ? BitmapFont.DISTANCE_FIELD_SCALE : fonts[fontIdx].distanceFieldTexScale;

            int originalFontSize = fonts[fontIdx].distanceFieldFontSize <= 0 ? BitmapFont.DISTANCE_FIELD_FONT_SIZE : fonts[fontIdx].distanceFieldFontSize;

            bitmapFont = new BitmapFont(fontData, fontTextures, controlTextures, texScale, originalFontSize);
            // Cached under the lookup key, so later calls with the same style name return this
            // same instance without loading anything.
            loadedFonts[checkParam] = bitmapFont;

            return bitmapFont;
        }

        GeneratedPlugin.DebugLog("FONT ERROR: Cannot find wanted font style \"" + fontStyle + "\"!");
        return null;
    }

    /// <summary>
    /// Linear search on the same styleName that Equals compares, returning the definition rather
    /// than a loaded font; null when nothing matches.
    /// </summary>
    public BitmapFontCreationParams GetFontParams(string fontStyle)
    {
        for (int i = 0; i < fonts.Count; ++i)
        {
            if (fonts[i].styleName == fontStyle)
            {
                return fonts[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Appends without checking for an existing entry with the same styleName.
    /// </summary>
    public void AddNewFont(BitmapFontCreationParams fontParams)
    {
        fonts.Add(fontParams);
    }

    /// <summary>
    /// Out-of-range indices are ignored. Removing a definition does not evict a font already in
    /// loadedFonts, so GetFont keeps returning that font.
    /// </summary>
    public void RemoveFont(int idx)
    {
        if (idx >= 0 && idx < fonts.Count)
        {
            fonts.RemoveAt(idx);
        }
    }
}

/// <summary>
/// Per-style settings for generating and loading a bitmap font. Identity is the styleName alone,
/// which is what lets it key both the list and the cache in BitmapFonts.
/// </summary>
[System.Serializable]
public class BitmapFontCreationParams : IEquatable<BitmapFontCreationParams>
{
    public string styleName = null; // the main key to identify fonts
    public string name = null;
    public bool bold = false;
    public bool italic = false;
    public float alphaMin = 0.46f;
    public float alphaMax = 0.54f;
    public float outlineMin = 0.46f;
    public float outlineMax = 0.54f;
    public Color color = Color.white;
    public Color outlineColor = Color.white;
    public float scale = 18.0f;
    /// <summary>
    /// These distance-field defaults match the BitmapFont constants, and GetFont also treats any
    /// value of zero or below as these defaults.
    /// </summary>
    public int distanceFieldFontSize = BitmapFont.DISTANCE_FIELD_FONT_SIZE;
    public int distanceFieldTexScale = BitmapFont.DISTANCE_FIELD_SCALE;
    public int distanceFieldPixelSpread = BitmapFont.DISTANCE_FIELD_SPREAD;
    public SystemLanguage language = SystemLanguage.Unknown;

    public BitmapFontCreationParams(string styleName)
    {
        this.styleName = styleName;
    }

    public BitmapFontCreationParams(string styleName, string fontName, bool bold, bool italic, float alphaMin,
                                    float alphaMax, float outlineMin, float outlineMax, Color color,
                                    Color outlineColor, float scale, int distanceFieldFontSize, 
                                    int distanceFieldTexScale, int distanceFieldPixelSpread, 
                                    SystemLanguage language)
    {
        this.styleName = styleName;
        this.name = fontName;
        this.bold = bold;
        this.italic = italic;
        this.alphaMin = alphaMin;
        this.alphaMax = alphaMax;
        this.outlineMin = outlineMin;
        this.outlineMax = outlineMax;
        this.color = color;
        this.outlineColor = outlineColor;
        this.scale = scale;
        this.distanceFieldFontSize = distanceFieldFontSize;
        this.distanceFieldTexScale = distanceFieldTexScale;
        this.distanceFieldPixelSpread = distanceFieldPixelSpread;
        this.language = language;
    }

    /// <summary>
    /// Delegates to the typed overload; a null obj fails the type test and returns false.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj is BitmapFontCreationParams)
        {
            return Equals(obj as BitmapFontCreationParams);
        }
        return false;
    }

    public bool Equals(BitmapFontCreationParams other)
    {
        if (other == null)
        {
            return false;
        }
        // Two definitions with different fonts or flags but the same styleName are equal, and two
        // with null styleName are equal too.
        return styleName == other.styleName;
    }

    public override int GetHashCode()
    {
        // A null styleName hashes to 0, which stays consistent with Equals treating two null names
        // as equal.
        return styleName == null ? 0 : styleName.GetHashCode();
    }
}
