/*
 * Writes a mip-dependent alpha into six faces and eight mips of the cubemap, then repeatedly ramps
 * a material float from 0 to 1.
 */
using UnityEngine;

public class RuntimeCubemapCreator : MonoBehaviour
{
    public Cubemap cubeToConvert;
    public Material testMat;

    float time = 0;

    void Awake()
    {
        for (int face = 0; face < 6; ++face)
        {
            for (int level = 0; level < 8; ++level)
            {
                Color[] colorArray = cubeToConvert.GetPixels((CubemapFace)face, level);

                for (int c = 0; c < colorArray.Length; ++c)
                {
                    // Level 3 gives 48/255, about 0.19.
                    colorArray[c].a = level * 16 / 255f;
                }

                cubeToConvert.SetPixels(colorArray, (CubemapFace)face, level);
            }
        }

        // Passing false keeps these hand-written mips instead of recomputing them.
        cubeToConvert.Apply(false);
    }

    void Update()
    {
        time += Time.deltaTime;
        if (time > 1.0)
        {
            time = 0;
        }
        testMat.SetFloat("_SpecPower", time);
    }
}
