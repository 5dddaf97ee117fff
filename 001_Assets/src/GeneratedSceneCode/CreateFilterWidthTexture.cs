using UnityEngine;

public class CreateFilterWidthTexture
{
    public static Texture2D CreateTexture()
    {
        // Create a texture for use by custom filters in the grass
        // Stores "coverage" factor in channels of different mips

        int maxLevel = 10;

        // 1 << 9 = 512, so levels run 512, 256 … 1, exactly ten mip levels.
        int size = 1 << (maxLevel - 1);

        Texture2D tex = new Texture2D(size, size, TextureFormat.Alpha8, true);

        //start at the smallest level, which has the largest coverage %
        for (int i = 0; i < maxLevel; ++i)
        {
            Color[] colorArray = tex.GetPixels(i);
            int rank = maxLevel - 1 - i;
            // Integer product first: level 0 gives 16*9/255 ≈ 0.565, level 9 gives 0.
            float value = 16 * rank / 255f;
            GeneratedPlugin.DebugLog("setting level " + i + " " + value);

            for (int p = 0; p < colorArray.Length; ++p)
            {
                colorArray[p] = new Color(value, value, value, value);
            }

            tex.SetPixels(colorArray, i);
        }

        tex.filterMode = FilterMode.Trilinear;

        // false keeps the hand-written mip levels instead of regenerating them from level 0.
        tex.Apply(false);

        for (int i = 0; i < maxLevel; ++i)
        {
            Color[] colorArray = tex.GetPixels(i);
            GeneratedPlugin.DebugLog("level " + i + " " + colorArray[0]);
        }


        //so it can be used from a coroutine
        Object.DontDestroyOnLoad(tex);

        //set it as global so custom grass shaders will be able to use it
        Shader.SetGlobalTexture("_FILTER_WIDTH_TEX", tex);

        return tex;
    }
}
