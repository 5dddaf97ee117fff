/*
 * Describes a UI texture with its optional atlas region and nine-slice borders, and turns the
 * region into normalized UV coordinates.
 */
using UnityEngine;

public class MUITextureAsset : ScriptableObject
{
    public Texture2D texture = null;

    public bool isUsingAtlas = false;
	public MUIAtlasData atlasData;

    public int scale9GridBorderLeft = 0;
    public int scale9GridBorderRight = 0;
    public int scale9GridBorderTop = 0;
    public int scale9GridBorderBottom = 0;

    public bool useOpaqueShader = false;
    public bool scale9GridHideCenter = false;

    public Rect GetTexCoord()
    {
        if (isUsingAtlas && atlasData != null)
        {
            Rect rt = atlasData.GetTexCoord(this.name);
            // Flips y to be measured from the bottom edge: with texture height 512 and a rect at y
            // 0 of height 64, y becomes 448 and normalizes to 0.875.
            rt.y = texture.height - rt.y - rt.height;
            return new Rect(rt.x / texture.width, rt.y / texture.height, rt.width / texture.width, rt.height / texture.height);
        }
        else
        {
            // Without an atlas, the whole texture is used.
            return new Rect(0.0f, 0.0f, 1.0f, 1.0f);
        }
    }
}
