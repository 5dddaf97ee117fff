/*
 * Sets up a hybrid texture on start. It copies the top mip of signedDistanceTexture into
 * normalMippedTexture, keeping that texture's smaller mips. It also builds a control texture that
 * is opaque white at full size and clear at every smaller mip, then binds both to this renderer's
 * material. Update then spins the object.
 */
using UnityEngine;

public class CreateHybridSignedDistanceTexture : MonoBehaviour
{
    public Texture2D signedDistanceTexture;
    public Texture2D normalMippedTexture;
    internal Texture2D controlTex;

    void Start()
    {
        // Both size checks run before returning, so a mismatch in both width and height logs both
        // errors; either one disables the component.
        if (signedDistanceTexture.width != normalMippedTexture.width)
        {
            GeneratedPlugin.DebugLogError("width needs to be the same");
            enabled = false;
        }

        if (signedDistanceTexture.height != normalMippedTexture.height)
        {
            GeneratedPlugin.DebugLogError("height needs to be the same");
            enabled = false;
        }

        if (!enabled)
        {
            return;
        }

        // SetPixels without a level writes mip 0 only, and Apply(false) keeps the existing smaller
        // mips instead of regenerating them from the copied pixels.
        normalMippedTexture.SetPixels(signedDistanceTexture.GetPixels(0));
        normalMippedTexture.Apply(false);

        controlTex = new Texture2D(signedDistanceTexture.width, signedDistanceTexture.height, TextureFormat.Alpha8, true);
        Color white = new Color(1, 1, 1, 1);
        Color clear = new Color(0f, 0f, 0f, 0f);
        Color[] colorArray = null;
        for (int i = 0; i < controlTex.mipmapCount; ++i)
        {
            colorArray = controlTex.GetPixels(i);
            for (int j = 0; j < colorArray.Length; ++j)
            {
                if (i == 0)
                {
                    colorArray[j] = white;
                }
                else
                {
                    colorArray[j] = clear;
                }
            }
            controlTex.SetPixels(colorArray, i);
        }

        controlTex.Apply(false);
        controlTex.filterMode = FilterMode.Trilinear;

        Material mat = renderer.material;
        mat.SetTexture("_MainTex", normalMippedTexture);
        mat.SetTexture("_ControlTex", controlTex);
    }

    void Update()
    {
        // Turns one degree about Y each frame, so the spin speed depends on frame rate.
        transform.Rotate(new Vector3(0, 1, 0));
    }
}
