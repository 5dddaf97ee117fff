using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Represents all the data & textures for a bitmap font (i.e. all characters/symbols with their uv coordinates, texture, offsets, kerning, etc).
/// </summary>
[System.Serializable]
public class BitmapFont
{
    #region Properties
        public const int DISTANCE_FIELD_FONT_SIZE = 192;
        public const int DISTANCE_FIELD_SCALE = 4;
        public const int DISTANCE_FIELD_SPREAD = 20;
    

        public string fontFace;
        public int fontSize;
        public Texture2D[] textures;
        public Texture2D[] controlTextures;
    
        public int baseLine; // The y value for the top of the line where all the characters sit
        public int lineSpacing;  // Distance between lines
        public int capToBaselineHeight;
        public int[] padding;
    

        public float texScale;

        public int numPages;
        public int originalFontSize = DISTANCE_FIELD_FONT_SIZE;

        // Mapping from character to its bitmap data
        public Dictionary<char, BitmapCharInfo> charInfos = new Dictionary<char, BitmapCharInfo>();
        public BitmapFontData fontData;
        public char[] characters;
    #endregion Properties
    
    
    #region Constructors

        public BitmapFont(BitmapFontData fontData, Texture2D[] fontTextures,  Texture2D[] controlTextures, int texScale, int originalFontSize)
        {
            Init(fontData, fontTextures, controlTextures, texScale, originalFontSize);
        }

    #endregion Constructors
    
    
    #region Methods

    public void Reload()
    {
        Init(fontData, this.textures, this.controlTextures, (int)texScale,originalFontSize);
    }


        /// <summary>
        /// Returns true if the character exists in this bitmap font.
        /// </summary>
        public bool HasCharacter(char character)
        {
            return charInfos.ContainsKey(character);
        }

    /// <summary> 
    /// Retrieves the character uv for the given character. 
    /// </summary> 
    /// <returns>
    /// The UV region or an empty rect if the character doesn't exist in this bitmap font.
    /// </returns>

    public Rect GetUVRegion(char character)
    {
        BitmapCharInfo charInfo;
        if (charInfos.TryGetValue(character, out charInfo))
            return charInfo.UVRegion;

        return new Rect();
    }
    
    /// <summary> 
    /// Retrieves the pixel region for the given character. 
    /// </summary> 
    /// <returns> 
    /// The pixel region or an empty rect if the character doesn't exist in this bitmap font. 
    /// </returns>
    
    public Rect GetRegion(char character) 
    { 
        BitmapCharInfo charInfo;
        if (charInfos.TryGetValue(character, out charInfo))
            return charInfo.Region;

        return new Rect();
    }

    /// <summary>
    /// Retrieves the character info for a given character.
    /// </summary>
    /// <returns>
    /// The char info or null if the character is not in this bitmap font
    /// </returns>
    /// 
    public BitmapCharInfo GetCharInfo(char character)
    {
        BitmapCharInfo charInfo;
        if (charInfos.TryGetValue(character, out charInfo))
            return charInfo;

        return null;
    }

        public void GetOffsets(char character, out int xOffset, out int yOffset, out int xAdvance)
        {
            BitmapCharInfo charInfo;
            if (charInfos.TryGetValue(character, out charInfo))
            {
                xOffset = charInfo.XOffset;
                yOffset = baseLine - ((int) (charInfo.UVRegion.height * texScale * (textures[charInfo.Page]).height) + charInfo.YOffset);
                xAdvance = charInfo.XAdvance;
            }
            else
            {
                xOffset = 0;
                yOffset = 0;
                xAdvance = 0;
            }
        }

    public int GetCharacterCount()
    {
        return characters.Length;
    }

    /// <summary>
    /// Retrieves the kerning amount for the given (ascii) character codes.
    /// </summary>
    /// <returns>
    /// The kerning amount.
    /// </returns>
    /// 
    public int GetKerningAmount(char leftChar, char rightChar)
    {
        BitmapCharInfo charInfo;
        if(charInfos.TryGetValue(leftChar, out charInfo) && charInfo.KerningPairs != null)
        {
            foreach(var pair in charInfo.KerningPairs)
            {
                if(pair.RightChar == rightChar)
                    return pair.Amount;
            }
        }
        return 0;
    }

    #endregion // Methods

    #region Private Methods
    
    private void Init(BitmapFontData fontData, Texture2D[] fontTextures, Texture2D[] controlTextures, int texScale, int originalFontSize)
    {
        if (fontData == null)
        {
            return;
        }

        // Gets these directly from serializable font data object
        int baseLine = fontData.baseLine;
        int lineSpacing = fontData.lineSpacing;
        int numPages = fontData.numPages;
        int fontSize = fontData.fontSize;
        string fontFace = fontData.fontFace;
        int[] padding = fontData.padding;
        this.originalFontSize = originalFontSize;

        this.fontData = fontData;
        // Setup the character primitives
        char[] characters = new char[fontData.charInfos.Length];
        Dictionary<char, BitmapCharInfo> charInfos = new Dictionary<char, BitmapCharInfo>();
        int capToBaselineHeight = baseLine;
        for (int i = 0; i < fontData.charInfos.Length; i++)
        {
            char character = (char)fontData.charInfos[i].Character;
            characters[i] = character;

            Rect texRegion = fontData.charInfos[i].Region;

            int page = fontData.charInfos[i].Page;

            Rect uvRegion = new Rect(texRegion.x / texScale / fontTextures[page].width,
                                     texRegion.y / texScale / fontTextures[page].height,
                                     texRegion.width / texScale / fontTextures[page].width,
                                     texRegion.height / texScale / fontTextures[page].height);

            BitmapCharInfo info = new BitmapCharInfo();
            info.UVRegion = uvRegion;
            info.Region = texRegion;
            info.Character = character;
            info.XOffset = fontData.charInfos[i].XOffset;
            info.YOffset = fontData.charInfos[i].YOffset;
            info.XAdvance = fontData.charInfos[i].XAdvance;
            info.Page = page;

            if(character == 'A')
            {
                int h = (int)info.Region.height;
                capToBaselineHeight = (h + baseLine) - (h + info.YOffset);
            }

            if (fontData.charInfos[i].KerningPairs != null)
            {
                info.KerningPairs = new KerningPair[fontData.charInfos[i].KerningPairs.Length];
                for (int j = 0; j < fontData.charInfos[i].KerningPairs.Length; j++)
                {
                    SerializableKerningPair checkedPair = fontData.charInfos[i].KerningPairs[j];
                    info.KerningPairs[j] = new KerningPair((char) checkedPair.LeftChar, (char) checkedPair.RightChar, checkedPair.Amount);
                }
            }

            charInfos.Add(character, info);
        }

        // Done setting up data; copy into properties
        this.fontFace = fontFace;
        this.fontSize = fontSize;
        this.textures = fontTextures;
        this.controlTextures = controlTextures;
        this.characters = characters;
        this.charInfos = charInfos;
        this.baseLine = baseLine;
        this.lineSpacing = lineSpacing;
        this.padding = padding;
        this.capToBaselineHeight = capToBaselineHeight;
        this.texScale = texScale;
	    this.numPages = numPages;
    }
    #endregion // Private Methods
}

public class BitmapCharInfo
{
    public char Character;
    
    public Rect UVRegion; // UV coordinates into the texture
    public Rect Region; // Pixel coordinates in the texture
    
    public int XOffset;
    public int YOffset;
    public int XAdvance;
    
    public int Page; // I.e. which page/texture it is in

    public KerningPair[] KerningPairs;
}

public struct KerningPair
{
    public char LeftChar;
    public char RightChar;
    public int Amount;
    
    public KerningPair(char leftChar, char rightChar, int amount)
    {
        LeftChar = leftChar;
        RightChar = rightChar;
        Amount = amount;
    }
}




[System.Serializable]
public class BitmapFontData : ScriptableObject
{
    public int baseLine;
    public int lineSpacing;
    public int fontSize;
    public string fontFace;
    public int[] padding;
    public int numPages;
    public SerializableBitmapCharInfo[] charInfos;
}

[System.Serializable]
public class SerializableBitmapCharInfo
{
    public int Character;
    public Rect Region;
    public int XOffset;
    public int YOffset;
    public int XAdvance;
    public int Page;
    public SerializableKerningPair[] KerningPairs;
}

[System.Serializable]
public class SerializableKerningPair
{
    public int LeftChar;
    public int RightChar;
    public int Amount;
    
    public SerializableKerningPair(char leftChar, char rightChar, int amount)
    {
        LeftChar = leftChar;
        RightChar = rightChar;
        Amount = amount;
    }
}
