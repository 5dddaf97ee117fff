/*
 * Lays out a string as bitmap-font glyph quads: four vertices, four UVs and four colors per
 * character, plus six triangle indices. Colored ranges come from inline <#RRGGBB> tags.
 * UpdateMeshBuffers calls GetScaledLines, which calls GetLines again and again, enlarging the
 * layout box until the wrapped lines fit its height. It then turns each line's glyph rectangles
 * into vertices, applies horizontal alignment, undoes the scale factors and centers the result.
 * Every LineDesc comes from a static pool and indexes shared static per-character arrays through a
 * running counter. So InitBuffers must run before any layout, ClearMemoryPool ends each pass, and
 * all BitmapText instances share this state.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// A colored character range [from, to) in the tag-free text. GetStyle returns the first style
/// whose range contains a character index.
/// </summary>
[System.Serializable]
public class TextStyle
{
    public int from;
    public int to;
    public string font;
    public string trueFont;
    public float size;
    /// <summary>
    /// Channels are on a 0–255 scale. UpdateMeshBuffers divides indexes 0 to 2 by 255, so at least
    /// three entries are needed.
    /// </summary>
    public float[] color;
    /// <summary>
    /// Zero means the font's lineSpacing is used. A nonzero value is multiplied by fontScale.y
    /// before additionalLineLeading is added.
    /// </summary>
    public float leading;
    /// <summary>
    /// Multiplied by fontSize/1000 and added to each glyph's advance; for example, font size 32 and
    /// tracking 50 add 1.6 units.
    /// </summary>
    public int tracking;
    /// <summary>
    /// Added to the glyph's y position in GenerateScreenCoordinates, after the font's own y offset.
    /// </summary>
    public float baselineShift;
    public bool allCaps;

    /// <summary>
    /// A percentage. GetLines divides the next character's value by 100 and uses it as the current
    /// character's horizontal scale, and treats 0 as 100 %.
    /// </summary>
    public float scaleHorz = 100f;
    public float scaleVert = 100f;

    public TextStyle()
    {

    }

    /// <summary>
    /// Copies color into a new array, so editing the copy's channels leaves the source unchanged. A
    /// null source color becomes three zeros, which is black.
    /// </summary>
    public TextStyle(TextStyle style)
    {
        from = style.from;
        to = style.to;
        font = style.font;
        size = style.size;
        if (style.color != null)
        {
            color = new float[style.color.Length];
            for (int i = 0; i < color.Length; ++i)
                color[i] = style.color[i];
        }
        else
        {
            color = new float[3];
        }
        leading = style.leading;
        tracking = style.tracking;
        baselineShift = style.baselineShift;
        allCaps = style.allCaps;
        scaleHorz = style.scaleHorz;
        scaleVert = style.scaleVert;
    }

    /// <summary>
    /// Truncates each channel to an int and writes it as two uppercase hex digits, so {255, 128.7,
    /// 0} gives "FF8000". Fewer than three channels gives "000000".
    /// </summary>
    public string GetColorHex()
    {
        if (color != null && color.Length > 2)
            return ((int)color[0]).ToString("X2") + ((int)color[1]).ToString("X2") + ((int)color[2]).ToString("X2");
        else
            return "000000";
    }
}

/// <summary>
/// Holds the layout inputs (font, box size, alignment, styles) and the outputs that
/// UpdateMeshBuffers fills in: mesh arrays, measured sizes and bounds.
/// </summary>
[System.Serializable]
public class BitmapText
{
    public BitmapFont font;

    
    /// <summary>
    /// The rgb values feed DefaultStyle only when it is first built and cached; later edits don't
    /// reach it. The alpha value goes into every vertex color.
    /// </summary>
    public Color color = Color.white;
    /// <summary>
    /// These multiply each vertex's offset from the (x, y) origin after layout. A value of 2
    /// doubles the distance from the origin.
    /// </summary>
    public float scaleX = 1.0f;
    public float scaleY = 1.0f;
    public TextAlignment align;
    public TextVAlignment vAlign;
    public TextStyle[] styles;

    /// <summary>
    /// The layout box before fontScale is applied. A width of zero turns off wrapping and makes
    /// actualWidth the widest line. A height of zero turns off both the shrink-to-fit loop and the
    /// cutoff of lines.
    /// </summary>
    public float width;
    public float height;

    public int numPrefixChars;
    public int textScrollStartIndex = -1;
    public bool scrollStartsFromRight = false;
    /// <summary>
    /// The layout box is multiplied by this and the vertices are divided by it afterwards. A value
    /// of 2 therefore lets twice as much text fit per line and draws it at half size.
    /// </summary>
    public Vector2 fontScale = Vector2.one;
    /// <summary>
    /// Added to the leading of every line, whether that leading comes from the style or from the
    /// font.
    /// </summary>
    public float additionalLineLeading;
    /// <summary>
    /// Passed to GetLines as dontLimitHeight. When true, no lines are dropped, so the shrink loop
    /// must make all of them fit. When false, lines past the height are cut before the fit check.
    /// </summary>
    public bool wrapThenScale;

    /// <summary>
    /// Measured in final units, after lineScale and fontScale have been undone.
    /// </summary>
    public float actualWidth;
    public float actualHeight;
    public float maxHeight;
    public float firstLineHeight;

    /// <summary>
    /// Slot indexes follow text positions: character k owns entries 4k to 4k+3. Characters that are
    /// never laid out keep zero vertices.
    /// </summary>
    public Vector3[] vertices;
    public Vector2[] UVs;
    public Color[] colors;
    public int[] triangles;
    /// <summary>
    /// Covers every vertex slot after centering, including the zeroed slots of characters that were
    /// not laid out.
    /// </summary>
    public Rect nonClippedBounds = new Rect();

    /// <summary>
    /// Cursor to the next free linePool entry while GetLines runs. GetLines sets it back to 0
    /// before returning.
    /// </summary>
    static int currentLineIndex = 0;
    /// <summary>
    /// Static, so it is shared by every instance. It must be created through InitBuffers before
    /// GetLines runs, because GetLines reads its Length.
    /// </summary>
    static LineDesc[] linePool = null;
    /// <summary>
    /// When false, characters are forced onto the current line without width wrapping, and the
    /// first line is squeezed horizontally to the box width.
    /// </summary>
    public bool AllowWordWrap;

    /// <summary>
    /// Built lazily by DefaultStyle.
    /// </summary>
    TextStyle _DefaultStyle = null;

    /// <summary>
    /// Rebuilds only when the requested sizes differ from the current pools. A rebuild replaces the
    /// shared character arrays, so it discards any layout still held in them.
    /// </summary>
    public static void InitBuffers(int maxNumChars, int maxNumLines)
    {
        if (linePool == null || maxNumLines != linePool.Length ||
            maxNumChars != LineDesc.GetCharPoolSize())
        {
            LineDesc.InitBuffers(maxNumChars);
            linePool = new LineDesc[maxNumLines];
            for (int i = 0; i < linePool.Length; ++i)
            {
                // The line is created at the current pool cursor. Init moves it again before each
                // use.
                linePool[i] = new LineDesc(0.0f);
            }
        }
    }
  
    /// <summary>
    /// Allocates buffers sized to the text. The text must already be free of tags, because style
    /// ranges and vertex slots are indexes into this exact string.
    /// </summary>
    public void UpdateMeshBuffers(string text, float x, float y)
    {
        vertices = new Vector3[text.Length * 4];
        UVs = new Vector2[text.Length * 4];
        colors = new Color[text.Length * 4];
        triangles = new int[text.Length * 6];
        UpdateMeshBuffers(text, x, y, vertices, UVs, colors, triangles);
    }

    /// <summary>
    /// The caller's buffers must hold at least text.Length*4 vertices, UVs and colors, and
    /// text.Length*6 triangle indexes. They are stored by reference and written in place.
    /// </summary>
    public void UpdateMeshBuffers(string text, float x, float y, Vector3[] vertexBuffer, Vector2[] uvBuffer, Color[] colorBuffer, int[] triangleBuffer)
    {
        vertices = vertexBuffer;
        UVs = uvBuffer;
        colors = colorBuffer;
        triangles = triangleBuffer;
        
        firstLineHeight = 0.0f;
        float lineScale;
        // lineScale comes back as 1 or higher: the factor by which the box had to grow for the
        // lines to fit. The vertices are divided by it later, which shrinks the text.
        int numLines = GetScaledLines(text, width * fontScale.x, height * fontScale.y, out lineScale);
        
        if (!AllowWordWrap && width * fontScale.x > 0.0f)
            linePool[0].AdjustWidth(width * fontScale.x);

        // if the string is empty, just bail here
        if (numLines == 0)
        {
            // Resets the shared character pool so the next layout starts at slot 0. The buffers
            // are left as they were.
            LineDesc.ClearMemoryPool();
             return;
        }

        // Triangles and vertices are zeroed first, so slots of characters dropped by the cutoff or
        // by pool overflow collapse to degenerate triangles at vertex 0.
        for (int i = 0; i < triangles.Length; ++i)
            triangles[i] = 0;

        for (int i = 0, iEnd = text.Length * 4; i < iEnd; ++i)
            vertices[i] = Vector3.zero;
        
        maxHeight = 0.0f;

        int numChars = 0;
        for (int i = 0; i < numLines; i++)
        {
            // Must run before GetScreenCoord, which reads the rectangles this fills in.
            linePool[i].GenerateScreenCoordinates();

            int lineCharCount = linePool[i].GetNumCharacters();
            for (int j = 0; j < lineCharCount; ++j)
            {
                // get the index of this character in the string
                int globalCharIndex = linePool[i].GetCharId(j);
                // Vertex slots follow the text index, while triangle slots (fillIndex) follow the
                // order of emission. For example, if the third emitted character has text index 5,
                // triangles 12 to 17 point at vertices 20 to 23.
                int charIndex = globalCharIndex * 4;                

                // Same style lookup as in GetLines, so allCaps picks the same glyph that was
                // measured.
                TextStyle style = GetStyle(globalCharIndex);

                char c = style.allCaps ? char.ToUpper(text[globalCharIndex]) : text[globalCharIndex];

                BitmapCharInfo charInfo = font.GetCharInfo(c);

                Rect uvRegion = new Rect();
                // A glyph missing from the font keeps an empty UV rectangle and so samples a
                // single texel corner.
                if (charInfo != null)
                {
                    uvRegion = charInfo.UVRegion;
                }

                int fillIndex = numChars * 6;
                ++numChars;

                // The vertex order is top-left, bottom-left, bottom-right, top-right, so these
                // index triples are TL-BR-BL and TR-BR-TL. With y pointing up, both wind
                // clockwise, which Unity draws as front-facing.
                triangles[fillIndex+0] = charIndex+0;
                triangles[fillIndex+1] = charIndex+2;
                triangles[fillIndex+2] = charIndex+1;
                triangles[fillIndex+3] = charIndex+3;
                triangles[fillIndex+4] = charIndex+2;
                triangles[fillIndex+5] = charIndex+0;


                Rect screenCoords = linePool[i].GetScreenCoord(j);

                // yMax is the top edge because y grows upward; each later line has a lower
                // lineYStart.
                Vector3 topLeft = new Vector3(screenCoords.xMin + x, screenCoords.yMax + y, 0.0f);
                Vector3 topRight = new Vector3(screenCoords.xMax + x, screenCoords.yMax + y, 0.0f);
                Vector3 bottomLeft = new Vector3(screenCoords.xMin + x, screenCoords.yMin + y, 0.0f);
                Vector3 bottomRight = new Vector3(screenCoords.xMax + x, screenCoords.yMin + y, 0.0f);

                vertices[charIndex] = topLeft;
                vertices[charIndex + 1] = bottomLeft;
                vertices[charIndex + 2] = bottomRight;
                vertices[charIndex + 3] = topRight;

                // V is flipped, so a region's yMin maps to the top vertices.
                UVs[charIndex] = new Vector2(uvRegion.xMin, 1.0f - uvRegion.yMin);
                UVs[charIndex + 1] = new Vector2(uvRegion.xMin, 1.0f - uvRegion.yMax);
                UVs[charIndex + 2] = new Vector2(uvRegion.xMax, 1.0f - uvRegion.yMax);
                UVs[charIndex + 3] = new Vector2(uvRegion.xMax, 1.0f - uvRegion.yMin);

                // The style's 0–255 channels become 0–1, and alpha comes from this object's color.
                Color charColor = new Color(style.color[0] / 255f, style.color[1] / 255f, style.color[2] / 255f, color.a);
                colors[charIndex] = charColor;
                colors[charIndex + 1] = charColor;
                colors[charIndex + 2] = charColor;
                colors[charIndex + 3] = charColor;

                maxHeight = Mathf.Max(linePool[i].MaxHeight, maxHeight);
            }
        }

        actualHeight = linePool[numLines - 1].lineYStart;
        // A nonzero box width is used as is. A zero width falls back to the widest line below.
        actualWidth = width * fontScale.x;

        if (actualWidth == 0.0f)
        {
            for (int i = 0; i < numLines; ++i)
            {
                float lineWidth = linePool[i].GetLineWidth();
                if (lineWidth > actualWidth)
                    actualWidth = lineWidth;
            }
        }

        int iterEnd = text.Length * 4;
        if (align == TextAlignment.Right || align == TextAlignment.Center)
        {
            for (int i = 0; i < numLines; ++i)
            {
                float shift = actualWidth - linePool[i].GetLineWidth();
                if (align == TextAlignment.Center)
                    shift = Mathf.Round(shift / 2.0f);

                int numCharsInLine = linePool[i].GetNumCharacters();
                for (int j = 0; j < numCharsInLine; ++j)
                {
                    int charIndex = linePool[i].GetCharId(j);
                    charIndex *= 4;

                    vertices[charIndex + 0].x += shift;
                    vertices[charIndex + 1].x += shift;
                    vertices[charIndex + 2].x += shift;
                    vertices[charIndex + 3].x += shift;
                }
            }
        }

        // Undoes fontScale and lineScale, then applies scaleX and scaleY around the origin. With
        // fontScale 1, lineScale 1.25 and scaleX 1, an offset of 100 becomes 80.
        float ilineScale = 1.0f / lineScale;
        float ifontScaleW = 1.0f / fontScale.x;
        float ifontScaleH = 1.0f / fontScale.y;
        for (int i = 0; i < iterEnd; ++i)
        {
            vertices[i].x = ((vertices[i].x * ifontScaleW - x) * scaleX * ilineScale) + x;
            vertices[i].y = ((vertices[i].y * ifontScaleH - y) * scaleY * ilineScale) + y;
            
        }

        float minX = float.MaxValue;
        float maxX = float.MinValue;
        float minY = float.MaxValue;
        float maxY = float.MinValue;

        // Every slot takes part, including zeroed slots of characters that were not laid out.
        for (int i = 0; i < iterEnd; ++i)
        {
            minX = Mathf.Min(minX, vertices[i].x);
            minY = Mathf.Min(minY, vertices[i].y);

            maxX = Mathf.Max(maxX, vertices[i].x);
            maxY = Mathf.Max(maxY, vertices[i].y);
        }

        // if there are no chars, just make it 0
        if (iterEnd == 0)
        {
            minX = 0;
            maxX = 0;
            minY = 0;
            maxY = 0;
        }

        // Puts the measurements in the same units as the rescaled vertices.
        actualWidth *= ilineScale * ifontScaleW;
        actualHeight *= ilineScale * ifontScaleH;
        maxHeight *= ilineScale * ifontScaleH;

        // Shifts the mesh left by half the width and down by half of maxHeight plus half of
        // actualHeight, so the text sits around the origin. The bounds are moved by the same
        // amounts.
        float offsetX = actualWidth / 2.0f;
        float offsetY = (maxHeight / 2.0f) + (actualHeight / 2.0f);
        for (int i = 0; i < iterEnd; ++i)
        {
            vertices[i].x -= offsetX;
            vertices[i].y -= offsetY;
        }                        
        minX -= offsetX;
        maxX -= offsetX;
        minY -= offsetY;
        maxY -= offsetY;

        nonClippedBounds = new Rect(minX, minY, maxX - minX, maxY - minY);

        LineDesc.ClearMemoryPool();
    }

    /// <summary>
    /// Counts two triangles per character for each font page, in the order pages first appear. A
    /// glyph missing from the font counts as page 0, and spaces and newlines count too. For
    /// example, "abc" with a and b on page 0 and c on page 1 gives [4, 2]; empty text gives {0}.
    /// allCaps is not applied here.
    /// </summary>
    public int[] GetNumTrianglesPerSubmesh(string text)
    {
        List<int> pages = new List<int>();
        List<int> numTrianglesPerPage = new List<int>();
        for (int i = 0; i < text.Length; ++i)
        {
            BitmapCharInfo charInfo = font.GetCharInfo(text[i]);
            int page = 0;
            if (charInfo != null)
                page = charInfo.Page;

            int index = pages.IndexOf(page);
            if (index == -1)
            {
                pages.Add(page);
                numTrianglesPerPage.Add(0);
                index = numTrianglesPerPage.Count - 1;
            }

            int count = numTrianglesPerPage[index];
            numTrianglesPerPage[index] = count + 2;
        }

        int numPages = pages.Count;
        if (numPages > 0)
            return numTrianglesPerPage.ToArray();

        return new int[1];
    }

    /// <summary>
    /// Grows the layout box by 5 % per pass until the lines' MaxHeight values add up to no more
    /// than the box height. It stops early when either size is zero or there is at most one line.
    /// For example, three 40-high lines in a 100-high box fit once the box reaches 120 (lineScale
    /// 1.2), provided the wider box doesn't rewrap them. The pool is cleared only before a retry,
    /// so the accepted layout stays in linePool for the caller.
    /// </summary>
    int GetScaledLines(string text, float width, float height, out float lineScale)
    {
        lineScale = 1;

        int numLines = 0;
        while (true)
        {
            float actualWidth = 0;
            float actualHeight = 0;

            actualWidth = width * lineScale;           
            actualHeight = height * lineScale;

            numLines = GetLines(text, actualWidth, actualHeight, wrapThenScale);

            if (actualHeight == 0.0f || actualWidth == 0.0f || numLines <= 1)
            {
                break;
            }

            float heightSum = 0.0f;
            for (int i = 0; i < numLines; i++)
            {
                heightSum += linePool[i].MaxHeight;

                if (heightSum > actualHeight)
                {
                    lineScale = lineScale + 0.05f;
                    LineDesc.ClearMemoryPool();
                    break;
                }
            }

            if (heightSum <= actualHeight)
            {
                break;
            }
        }
        return numLines;
    }

    /// <summary>
    /// Built once, from the current color's rgb scaled by 255. Its range stays 0–0 because GetStyle
    /// only falls back to it.
    /// </summary>
    public TextStyle DefaultStyle
    {
        get
        {
            if (_DefaultStyle == null)
            {
                _DefaultStyle = new TextStyle();
                _DefaultStyle.color = new float[3];
			    _DefaultStyle.color[0] = color.r * 255f;
                _DefaultStyle.color[1] = color.g * 255f;
                _DefaultStyle.color[2] = color.b * 255f;
            }
            return _DefaultStyle;
        }
    }

    /// <summary>
    /// Returns the first style whose range contains the index. An index outside every range gets
    /// the last style, not the default. DefaultStyle is used only when styles is null or empty.
    /// </summary>
    TextStyle GetStyle(int charIndex)
    {
        if (styles != null)
        {
            for (int i = 0; i < styles.Length; ++i)
            {
                if (charIndex >= styles[i].from && charIndex < styles[i].to)
                    return styles[i];
            }
            if (styles.Length > 0)
                return styles[styles.Length - 1];
        }        

        return DefaultStyle;
    }

    /// <summary>
    /// Fills linePool from slot 0 and returns the number of lines kept. Each line is at least one
    /// entry, even for empty text.
    /// </summary>
    int GetLines(string text, float width, float height, bool dontLimitHeight)
    {
        float baseFontSize = (float)font.fontSize;
        // Scale for tracking: font size divided by 1000.
        float baseScale = baseFontSize / 1000.0f;
        
        // Grows the line pool so every character could start its own line, keeping the current
        // character pool size.
        if (text.Length >= linePool.Length)
            InitBuffers(LineDesc.GetCharPoolSize(), text.Length + 1);
        linePool[currentLineIndex].Init(width);
        LineDesc currentLine = linePool[currentLineIndex];
        currentLineIndex++;

        for (int i = 0; i < text.Length; i++)
        {            
            TextStyle style = GetStyle(i);
            char c = style.allCaps ? char.ToUpper(text[i]) : text[i];
           
            
            Rect r = font.GetRegion(c);
            int left, top, right;
            font.GetOffsets(c, out left, out top, out right);

            int kerning = 0;
            float kerningScaleH = 1.0f;
            // Kerning uses the next character after its allCaps transform. The next character's
            // horizontal scale becomes this character's scale.
            if (i + 1 < text.Length)
            {
                TextStyle nextStyle = GetStyle(i+1);
                char nc = nextStyle.allCaps ? char.ToUpper(text[i + 1]) : text[i + 1];
                kerning = font.GetKerningAmount(c, nc);
                kerningScaleH = nextStyle.scaleHorz / 100.0f;
                if (kerningScaleH == 0.0f)
                    kerningScaleH = 1;
            }

            if (currentLine.GetNumCharacters() == 0)
            {
                // For example, style leading 20, fontScale.y 1.5 and additionalLineLeading 2 give
                // a leading of 32.
                currentLine.leading = (style.leading == 0 ? font.lineSpacing : style.leading * fontScale.y) + additionalLineLeading;
            }
            float tracking = (float)style.tracking * baseScale;
            float baselineShift = style.baselineShift;
            
            if (c == '\n')
            {
                // A newline is stored as a zero-size, forced character, so it always ends the
                // current line. The new line then takes its leading from the newline's style.
                currentLine.AddCharToLine(c, i, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, kerningScaleH, true);
                linePool[currentLineIndex].Init(width);
                currentLine = linePool[currentLineIndex];
                currentLineIndex++;
                currentLine.leading = (style.leading == 0 ? font.lineSpacing : style.leading * fontScale.y) + additionalLineLeading;
            }
            else
            {
                // The advance is kerning plus the right offset plus tracking. With wrapping on, a
                // non-space character that would pass maxWidth is refused.
                if (!currentLine.AddCharToLine(c, i, r.width, r.height, left, top, baselineShift, kerning + right + tracking, kerningScaleH, !AllowWordWrap))
                {
                    int numWords = currentLine.GetNumWords();
                    // The line holds a single word, so no wrap is possible. The refused character
                    // and the rest of its word are skipped up to the next space, which the loop's
                    // increment also skips. A fresh line starts, and skipped characters keep zero
                    // vertices. Without a later space, the rest of the text is skipped.
                    if (numWords <= 1)
                    {   // can't wrap,hacking here

                        for (; i < text.Length; ++i)
                        {
                            if (text[i] == ' ')
                            {    //we just have a space(or multiple), where line has no enough room
                                linePool[currentLineIndex].Init(width);
                                currentLine = linePool[currentLineIndex];
                                currentLineIndex++;
                                break;
                            }
                        }
                    }
                    else
                    {   // wrapping is posisble
                        // The partial last word moves to a new line, forced so it always fits.
                        // Then --i retries the refused character on that line.
                        LineDesc.CharDesc[] chars = currentLine.RemoveLastWord();
                        linePool[currentLineIndex].Init(width);
                        currentLine = linePool[currentLineIndex];
                        currentLineIndex++;
                        currentLine.leading = (style.leading == 0 ? font.lineSpacing : style.leading * fontScale.y) + additionalLineLeading;
                        currentLine.AddWordToLine(chars, true);
                        --i;
                    }
                }
            }
        }

        for (int i = 0; i < currentLineIndex; ++i)
        {
            for (int j = 1; j <= i; ++j)
            {
                float leading = linePool[j].leading;
                if (leading == 0)
                    leading = linePool[j - 1].MaxHeight;
                linePool[i].lineYStart -= leading;
            }
        }

        // Top moves every line down by the last line's offset, and Bottom moves every line up by
        // the same amount, so the last line starts at 0.
        if (currentLineIndex > 0)
        {
            float shiftY = 0.0f;
            LineDesc lastLine = linePool[currentLineIndex - 1];
            if (vAlign == TextVAlignment.Top)
            {
                shiftY = lastLine.lineYStart;
            }
            else if (vAlign == TextVAlignment.Bottom)
            {
                shiftY = -lastLine.lineYStart;
            }
            if (shiftY != 0.0f)
            {
                for (int i = 0; i < currentLineIndex; ++i)
                    linePool[i].lineYStart += shiftY;
            }
        }

        if (!dontLimitHeight && height != 0.0f && currentLineIndex > 1)
        {
            // cut off lines that are outside the required height

            float currY = 0.0f;
            for (int i = 0; i < currentLineIndex; i++)
            {
                currY += linePool[i].MaxHeight;
                if (currY > height)
                {
                    int cutoff = currentLineIndex - i;
                    if (i != 0)
                        currentLineIndex -= cutoff;
                    else if (cutoff > 1)
                        currentLineIndex -= (cutoff - 1);

                    break;
                }
            }
        }

        int ret = currentLineIndex;
        // Reset so the next call starts at linePool[0] again.
        currentLineIndex = 0;
        return ret;
    }

    /// <summary>
    /// The tallest glyph height plus top offset before the first newline. Only the height is
    /// truncated to int. Styles and allCaps are ignored, and empty text gives 0.
    /// </summary>
    public static int GetHeightOfFirstLine(string text, BitmapFont font)
    {
        int height = 0;
        for (int i = 0; i < text.Length; ++i)
        {
            if (text[i] == '\n')
                break;

            Rect r = font.GetRegion(text[i]);
            int left, top, right;
            font.GetOffsets(text[i], out left, out top, out right);
            int h = (int)r.height + top;
            if (h > height)
                height = h;
        }

        return height;
    }

    /// <summary>
    /// A tag is exactly nine characters: '&lt;', '#', six characters, '&gt;'. A '&lt;' anywhere
    /// restarts the match. Ranges are given in tag-free indexes by subtracting 9 for each earlier
    /// tag. For example, "ab&lt;#FF0000&gt;cd" gives the default style over 0–2 and a copy colored
    /// 255,0,0 over 2–4. The defaultStyle object itself is changed and returned as the first
    /// element. int.Parse throws FormatException if the six characters aren't hex.
    /// </summary>
    public static TextStyle[] ParseFormatting(string text, TextStyle defaultStyle)
    {
        int tagStart = -1;
        int tagCharCount = 0;
        int segmentStart = 0;
        List<TextStyle> parsedStyles = null;

        for (int i = 0; i < text.Length; i++)
        {
            if (tagStart != -1)
            {
                if (tagCharCount == 0)
                {
                    if (text[i] == '#')
                    {
                        tagCharCount++;
                    }
                    else
                    {
                        tagCharCount = 0;
                        tagStart = -1;
                    }
                }
                else if (tagCharCount == 7)
                {
                    if (text[i] == '>')
                    {
                        if (parsedStyles == null)
                        {
                            parsedStyles = new List<TextStyle>();
                            parsedStyles.Add(defaultStyle);
                        }

                        int lastIndex = parsedStyles.Count - 1;
                        parsedStyles[lastIndex].from = segmentStart - (parsedStyles.Count - 1) * 9;
                        parsedStyles[lastIndex].to = tagStart - (parsedStyles.Count - 1) * 9;

                        TextStyle newStyle = new TextStyle(defaultStyle);
                        newStyle.color = new float[3];
                        newStyle.color[0] = int.Parse(text.Substring(tagStart + 2, 2), NumberStyles.HexNumber);
                        newStyle.color[1] = int.Parse(text.Substring(tagStart + 4, 2), NumberStyles.HexNumber);
                        newStyle.color[2] = int.Parse(text.Substring(tagStart + 6, 2), NumberStyles.HexNumber);
                        parsedStyles.Add(newStyle);

                        segmentStart = tagStart + 9;
                    }
                    tagCharCount = 0;
                    tagStart = -1;
                }
                else
                {
                    tagCharCount++;
                }
            }

            // This runs after the tag state update, so a '<' inside a half-matched tag starts a
            // new match at that position.
            if (text[i] == '<')
            {
                tagStart = i;
                tagCharCount = 0;
            }
        }

        if (parsedStyles != null)
        {
            parsedStyles[parsedStyles.Count - 1].from = segmentStart - (parsedStyles.Count - 1) * 9;
            parsedStyles[parsedStyles.Count - 1].to = text.Length - (parsedStyles.Count - 1) * 9;
            return parsedStyles.ToArray();
        }

        defaultStyle.from = 0;
        defaultStyle.to = text.Length;
        return new TextStyle[] { defaultStyle };
    }

    /// <summary>
    /// Uses the same nine-character tag scanner as ParseFormatting, so the indexes agree. It copies
    /// the text between tags; for example, "ab&lt;#FF0000&gt;cd" becomes "abcd". Text without tags
    /// is returned as the same instance.
    /// </summary>
    public static string RemoveFormatting(string text)
    {
        int tagStart = -1;
        int tagCharCount = 0;
        int segmentStart = 0;
        StringBuilder builder = null;

        for (int i = 0; i < text.Length; i++)
        {
            if (tagStart != -1)
            {
                if (tagCharCount == 0)
                {
                    if (text[i] == '#')
                    {
                        tagCharCount++;
                    }
                    else
                    {
                        tagCharCount = 0;
                        tagStart = -1;
                    }
                }
                else if (tagCharCount == 7)
                {
                    if (text[i] == '>')
                    {
                        if (builder == null)
                            builder = new StringBuilder();

                        for (int j = segmentStart; j < tagStart; j++)
                            builder.Append(text[j]);

                        segmentStart = tagStart + 9;
                    }
                    tagCharCount = 0;
                    tagStart = -1;
                }
                else
                {
                    tagCharCount++;
                }
            }

            if (text[i] == '<')
            {
                tagStart = i;
                tagCharCount = 0;
            }
        }

        if (builder != null)
        {
            for (int j = segmentStart; j < text.Length; j++)
                builder.Append(text[j]);
            return builder.ToString();
        }

        return text;
    }

    /// <summary>
    /// Reads the first six characters as three hex pairs, with no '#' allowed, so "FF8000" gives
    /// {255, 128, 0}. A shorter string makes Substring throw.
    /// </summary>
    public static float[] ColorFromHEX(string hexColor)
    {
        float[] result = new float[3];
        for (int i = 0; i < 3; i++)
        {
            result[i] = int.Parse(hexColor.Substring(i * 2, 2), NumberStyles.HexNumber);
        }
        return result;
    }

    /// <summary>
    /// A line is a window [firstCharPoolIndex, firstCharPoolIndex + numChars) into the shared
    /// static arrays. Its start is the pool cursor when Init runs, and every added character moves
    /// that cursor, so only the newest line may grow. Removing characters does not give slots back.
    /// A wrapped word is therefore copied into fresh slots, and the CharDesc references
    /// RemoveLastWord returned still hold their values while AddWordToLine reads them.
    /// </summary>
    class LineDesc
    {
        public float lineYStart;
        public float leading;

        /// <summary>
        /// The count of runs of non-space characters on the line; it decides whether GetLines can
        /// wrap.
        /// </summary>
        int numWords;
        /// <summary>
        /// Zero means no width limit.
        /// </summary>
        float maxWidth;

        static int charPoolSize;
        static int[] characterIds;
        static CharDesc[] characters;
        static Rect[] screenCoords;
        /// <summary>
        /// The next free slot, shared by every line. ClearMemoryPool sets it back to 0.
        /// </summary>
        static int itemsInPool;

        int firstCharPoolIndex;
        int numChars;
        float lineWidth;

        public LineDesc(float maxWidth)
        {
            this.maxWidth = maxWidth;
            firstCharPoolIndex = itemsInPool;
        }

        /// <summary>
        /// The tallest height plus y offset among the line's characters. A line with no glyph
        /// height, such as an empty line between two newlines, falls back to its leading.
        /// </summary>
        public float MaxHeight
        {
            get
            {
                float max = 0.0f;
                for (int i = firstCharPoolIndex, iEnd = firstCharPoolIndex + numChars; i < iEnd; ++i)
                {
                    if (characters[i].Height + characters[i].YOffset > max)
                        max = characters[i].Height + characters[i].YOffset;
                }
                return max == 0.0f ? leading : max;
            }
        }

        /// <summary>
        /// The CharDesc objects are allocated once here and overwritten by later layouts.
        /// </summary>
        public static void InitBuffers(int maxNumChars)
        {
            charPoolSize = maxNumChars;
            characterIds = new int[charPoolSize];
            characters = new CharDesc[charPoolSize];
            screenCoords = new Rect[charPoolSize];
            for (int i = 0; i < charPoolSize; ++i)
            {
                characters[i] = new CharDesc();
                screenCoords[i] = new Rect();
            }
        }

        public static int GetCharPoolSize()
        {
            return charPoolSize;
        }

        public void Init(float maxWidth)
        {
            this.maxWidth = maxWidth;
            firstCharPoolIndex = itemsInPool;
            numChars = 0;
            lineWidth = 0.0f;
            lineYStart = 0.0f;
            leading = 0.0f;
            numWords = 0;
        }

        public static void ClearMemoryPool()
        {
            itemsInPool = 0;
        }

        /// <summary>
        /// Stops at the first character the line refuses and returns false. Characters added before
        /// that one stay on the line.
        /// </summary>
        public bool AddWordToLine(CharDesc[] word, bool force)
        {
            for (int i = 0; i < word.Length; ++i)
            {
                if (!AddCharToLine(word[i].Character, word[i].ID, word[i].Width, word[i].Height, word[i].XOffset, word[i].YOffset, word[i].BaselineShift, word[i].XAdvance, word[i].HorzScale, force))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// A character is refused only when not forced, the line has a width limit, the scaled
        /// advance would pass it and the character isn't a space. Spaces always fit, so they can
        /// hang past the edge; with maxWidth 100 and width 95, a 10-wide 'a' is refused but a space
        /// brings the width to 105. On pool overflow the character is dropped with an error log,
        /// but true is returned so the caller does not try to wrap.
        /// </summary>
        public bool AddCharToLine(char character, int charId, float charWidth, float charHeight, float xOffset, float yOffset, float baselineShift, float xAdvance, float horzScale, bool force)
        {
            float scaledAdvance = xAdvance * horzScale;
            if (!force && maxWidth != 0.0f && GetLineWidth() + scaledAdvance > maxWidth && character != ' ')
                return false;

            lineWidth += scaledAdvance;
            int poolIndex = firstCharPoolIndex + numChars;
            numChars++;
            itemsInPool++;

            if (poolIndex >= charPoolSize)
            {
                numChars--;
                itemsInPool--;
                lineWidth -= scaledAdvance;
                GeneratedPlugin.DebugLogError("out of char buffer space - cutoff string: " + GetText());
                return true;
            }

            CharDesc desc = characters[poolIndex];
            desc.ID = charId;
            desc.Character = character;
            desc.Width = charWidth;
            desc.Height = charHeight;
            desc.XOffset = xOffset;
            desc.YOffset = yOffset;
            desc.XAdvance = xAdvance;
            desc.BaselineShift = baselineShift;
            desc.HorzScale = horzScale;
            characterIds[poolIndex] = charId;

            // A non-space character starts a new word when it opens the line or follows a space.
            if (character != ' ')
            {
                if (numChars > 1)
                {
                    if (characters[poolIndex - 1].Character == ' ')
                        numWords++;
                }
                else
                {
                    numWords++;
                }
            }
            return true;
        }

        /// <summary>
        /// Subtracts the character's scaled advance, and lowers the word count when the removed
        /// non-space character began a word. Its pool slot is not freed.
        /// </summary>
        public void RemoveLastCharFromLine()
        {
            if (numChars <= 0)
                return;

            int lastIndex = firstCharPoolIndex + numChars - 1;
            CharDesc desc = characters[lastIndex];
            lineWidth -= desc.XAdvance * desc.HorzScale;
            numChars--;

            bool startsWord = false;
            if (lastIndex - 1 > 0)
            {
                if (characters[lastIndex - 1].Character == ' ')
                    startsWord = true;
            }
            else
            {
                startsWord = true;
            }

            if (desc.Character != ' ' && startsWord)
                numWords--;
        }

        /// <summary>
        /// Assumes the line's text indexes run in sequence from its first character. For example,
        /// if the first id is 10, id 13 gives local index 3; anything outside the line gives -1.
        /// </summary>
        public int GetCharacterIndex(int id)
        {
            if (numChars <= 0)
                return -1;

            int index = id - characterIds[firstCharPoolIndex];
            if (index < 0 || index >= numChars)
                return -1;

            return index;
        }

        public bool IsCharOnLine(int index)
        {
            if (index >= 0 && index < numChars)
                return true;
            return false;
        }

        public int GetCharId(int index)
        {
            return characterIds[firstCharPoolIndex + index];
        }

        public int GetGlobalIndex(int localIndex)
        {
            return firstCharPoolIndex + localIndex;
        }

        /// <summary>
        /// Runs an x cursor from 0 across the line. Offsets, widths and advances are multiplied by
        /// HorzScale, so a squeeze from AdjustWidth shows up here. Each rectangle's y is lineYStart
        /// plus the y offset and baseline shift, and its height is not scaled.
        /// </summary>
        public void GenerateScreenCoordinates()
        {
            float xPos = 0.0f;
            for (int i = firstCharPoolIndex, iEnd = firstCharPoolIndex + numChars; i < iEnd; ++i)
            {
                screenCoords[i] = new Rect(xPos + characters[i].XOffset * characters[i].HorzScale,
                    lineYStart + characters[i].YOffset + characters[i].BaselineShift,
                    characters[i].Width * characters[i].HorzScale,
                    characters[i].Height);
                xPos += characters[i].XAdvance * characters[i].HorzScale;
            }
        }

        public Rect GetScreenCoord(int index)
        {
            return screenCoords[firstCharPoolIndex + index];
        }

        /// <summary>
        /// Walks back from the end to the last space, removing the trailing non-space characters
        /// and returning them in text order. A line ending in a space gives an empty array.
        /// </summary>
        public CharDesc[] RemoveLastWord()
        {
            List<CharDesc> removed = new List<CharDesc>();
            int lastIndex = firstCharPoolIndex + numChars - 1;
            for (int i = lastIndex; i >= firstCharPoolIndex; --i)
            {
                if (characters[i].Character == ' ')
                    break;

                removed.Add(characters[i]);
                RemoveLastCharFromLine();
            }

            CharDesc[] word = new CharDesc[removed.Count];
            for (int i = 0; i < removed.Count; ++i)
                word[i] = removed[removed.Count - 1 - i];

            return word;
        }

        /// <summary>
        /// The summed scaled advances of the first limit characters, with limit capped at the
        /// character count.
        /// </summary>
        public float GetLineWidth(int limit)
        {
            limit = Mathf.Min(limit, numChars);
            float sum = 0.0f;
            for (int i = firstCharPoolIndex, iEnd = firstCharPoolIndex + limit; i < iEnd; ++i)
                sum += characters[i].XAdvance * characters[i].HorzScale;
            return sum;
        }

        /// <summary>
        /// Squeezes the line in proportion when it is too wide; a 250-wide line fitted to 200
        /// multiplies every HorzScale by 0.8.
        /// </summary>
        public void AdjustWidth(float width)
        {
            if (GetLineWidth() > width)
            {
                int lastIndex = firstCharPoolIndex + numChars - 1;
                float scale = width / GetLineWidth();
                lineWidth *= scale;
                for (int i = firstCharPoolIndex; i <= lastIndex; ++i)
                    characters[i].HorzScale *= scale;
            }
        }

        /// <summary>
        /// Leaves out a trailing space, so wrapping checks and alignment ignore a space hanging
        /// past the edge.
        /// </summary>
        public float GetLineWidth()
        {
            return GetLineWidth(true);
        }

        float GetLineWidth(bool ignoreLastSpace)
        {
            float result = lineWidth;
            if (numChars > 0)
            {
                int lastIndex = firstCharPoolIndex + numChars - 1;
                if (characters[lastIndex].Character == ' ' && ignoreLastSpace)
                    result -= characters[lastIndex].XAdvance * characters[lastIndex].HorzScale;
            }
            return result;
        }

        public bool IsCharSpace(int charIndex)
        {
            return characters[firstCharPoolIndex + charIndex].Character == ' ';
        }

        public int GetNumCharacters()
        {
            return numChars;
        }

        public int GetNumWords()
        {
            return numWords;
        }

        /// <summary>
        /// Rebuilds the line's characters, used in the overflow error message.
        /// </summary>
        public string GetText()
        {
            StringBuilder builder = new StringBuilder();
            for (int i = firstCharPoolIndex, iEnd = firstCharPoolIndex + numChars; i < iEnd; ++i)
                builder.Append(characters[i].Character);
            return builder.ToString();
        }

        /// <summary>
        /// Layout metrics for one glyph slot in the shared pool. The objects are reused across
        /// layouts.
        /// </summary>
        public class CharDesc
        {
            public int ID;
            public char Character;
            public float Width;
            public float Height;
            public float XOffset;
            public float YOffset;
            public float XAdvance;
            public float BaselineShift;
            public float HorzScale;
        }
    }
}
