/*
 * Shares UI materials between elements that ask for the same MUISpriteMaterialDesc. GetMaterial
 * either returns a cached material and counts the request, or builds a new one from one of five
 * source materials. ReleaseMaterial lowers the count, and at zero destroys the material and drops
 * the cache entry, so each GetMaterial should be paired with one ReleaseMaterial on the same
 * description.
 */
using UnityEngine;
using System.Collections.Generic;

public class MUIMaterialPtr
{
	public Material material;
	/// <summary>
	/// Starts at 1 because the entry is created by the GetMaterial call that first asks for it.
	/// </summary>
	public int refCount = 1;

	public MUIMaterialPtr(Material mat)
	{
		material = mat;
	}
}

public static class MUIMaterialManager 
{
	#region Source Materials
	private static Material spriteMaterial;
	private static Material opaqueSpriteMaterial;
	private static Material graySpriteMaterial;
	private static Material opaqueGraySpriteMaterial;
	private static Material textMaterial;
	private static bool initialized = false;

	/// <summary>
	/// Creates the source materials from shaders found by name; later calls do nothing once
	/// initialized is set.
	/// </summary>
	public static void Initialize()
	{
		if (initialized) return;

		spriteMaterial = new Material( Shader.Find("Particles/Alpha Blended Z-enabled") );
		opaqueSpriteMaterial = new Material( Shader.Find("Particles/UI Opaque") );
		graySpriteMaterial = new Material( Shader.Find("Particles/UI Desat") );
		opaqueGraySpriteMaterial = new Material( Shader.Find("Particles/UI Opaque Desat") );
		textMaterial = new Material( Shader.Find("GUI/FRG DistanceField") );

		initialized = true;
	}
	#endregion

	#region Material Manager
	/// <summary>
	/// Cache keyed by description; reuse depends on how MUISpriteMaterialDesc defines equality.
	/// </summary>
	static Dictionary<MUISpriteMaterialDesc, MUIMaterialPtr> materials = new Dictionary<MUISpriteMaterialDesc, MUIMaterialPtr>();

	#region Get Material
	public static Material GetMaterial( MUISpriteMaterialDesc matDesc ) 
	{
		// A destroyed source material compares equal to null in Unity, so losing the sprite, text
		// or opaque sprite material forces all source materials to be rebuilt.
		if( spriteMaterial == null || textMaterial == null || opaqueSpriteMaterial == null )
		{
			initialized = false;
		}

		if( !initialized )
		{
			Initialize();
		}

		MUIMaterialPtr mptr = null;
		materials.TryGetValue(matDesc, out mptr);

		Material newMat;
		// A missing entry or one whose material was destroyed gets a new material, stored with a
		// count of 1, replacing the old entry and its count.
		if(mptr == null || mptr.material == null)
		{
			// Text takes precedence over every other flag; opaque and gray together pick the
			// opaque gray source.
			if(matDesc.isText)
			{
				newMat = new Material( textMaterial );
				newMat.SetTexture("_ControlTex", matDesc.ctrlTexture);
                newMat.SetFloat("_AlphaMin", matDesc.distFieldAlphaMin);
                newMat.SetFloat("_AlphaMax", matDesc.distFieldAlphaMax);

                newMat.SetFloat("_OutlineAlphaMin", matDesc.distFieldOutlineMin);
                newMat.SetFloat("_OutlineAlphaMax", matDesc.distFieldOutlineMax);
                newMat.SetColor("_OutlineColor", matDesc.outlineColor);
			} else if(matDesc.isOpaque)
			{
				if(matDesc.isGray)
				{
					newMat = new Material( opaqueGraySpriteMaterial );
				} 
				else
				{
					newMat = new Material( opaqueSpriteMaterial );
				}
			} else if(matDesc.isGray)
			{
				newMat = new Material( graySpriteMaterial );
			} else
			{
				newMat = new Material( spriteMaterial );
			}

			newMat.mainTexture = matDesc.mainTexture;
			
			materials[matDesc] = new MUIMaterialPtr(newMat);

			newMat.hideFlags = HideFlags.HideInInspector;
			
		}
		else
		{
			mptr.refCount++;
			newMat = mptr.material;
		}

		return newMat;
	}
	#endregion

	#region Release Material
	public static void ReleaseMaterial(MUISpriteMaterialDesc matDesc)
	{
		if(materials.ContainsKey(matDesc))
		{
			MUIMaterialPtr matPtr = materials[matDesc];
			matPtr.refCount--;

			//destroy texture atlases when no more elements use them
			if( matPtr.refCount == 0 )
            {
                // Materials whose main texture is named "Uncompressed_0" are not destroyed here,
                // but their cache entry is still removed.
                bool hasTextureName = matDesc.mainTexture.name != "Uncompressed_0";
				if(  hasTextureName )
				{
                    // DestroyImmediate is used outside play mode because Unity's deferred Destroy
                    // is only allowed while playing.
                    if (Application.isPlaying == false)
                    {
                        GameObject.DestroyImmediate(matPtr.material);
                    }
                    else
                    {
                        GameObject.Destroy(matPtr.material);
                    }
				}
				materials.Remove(matDesc);
			}
		}
	}
	#endregion
	#endregion
}
