/*
 * Draws a textured quad, or a nine-slice grid when the texture asset defines borders, as a mesh on
 * this object's MeshRenderer and MeshFilter, in the editor as well as in play mode. A texture
 * asset arrives through the inspector, SetImageTexture or Replace; InitTextureFromTexAsset copies
 * its texture, UV rectangle and border sizes, swaps the shared material from MUIMaterialManager
 * and flags a rebuild. Setters mostly just raise needsRebuild, and LateUpdate calls SpriteUpdate,
 * which creates the renderer, filter and mesh on first use and rebuilds at most once per frame.
 * Materials are fetched and released with a descriptor built from texture, isOpaque and isGray, so
 * a release has to happen before any of those change.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class MUIImage : Replaceable
{
    public MUITextureAsset textureAsset;
    Texture2D texture;
    public bool isOpaque;
    /// <summary>
    /// Overwritten by InitTextureFromTexAsset: true when any of the asset's four borders is
    /// nonzero.
    /// </summary>
    public bool isScale9;
    /// <summary>
    /// Part of the material descriptor; change it through SetGray so the old material is released
    /// first.
    /// </summary>
    public bool isGray;
    /// <summary>
    /// Tint written into vertex colours on rebuild; its alpha is replaced by the alpha field.
    /// </summary>
    Color color = Color.white;
    /// <summary>
    /// UV sub-rectangle of the texture taken from the asset; defaults to the whole texture.
    /// </summary>
    [SerializeField]
    Rect texCoords = new Rect(0, 0, 1, 1);

    public float alpha = 1.0f;

    public MeshRenderer mr;
    public MeshFilter mf;
    Mesh mesh;
    /// <summary>
    /// Starts at zero so the first LateUpdate of a nine-slice image with any nonzero scale triggers
    /// a rebuild.
    /// </summary>
    Vector3 lastScale = Vector3.zero;

    /// <summary>
    /// Mesh size in local units; a zero width or height is derived from the texture on the next
    /// rebuild.
    /// </summary>
    public float width;
    public float height;
    private int scale9borderLeft;
    private int scale9borderRight;
    private int scale9borderTop;
    private int scale9borderBottom;
    /// <summary>
    /// Border sizes in local units at 0.01 per pixel, e.g. a 20 px border becomes 0.2.
    /// </summary>
    private float scale9borderLeftAdjusted;
    private float scale9borderRightAdjusted;
    private float scale9borderTopAdjusted;
    private float scale9borderBottomAdjusted;
    private bool scale9hideCenter;
    bool hasMaterial;
    /// <summary>
    /// Set once SpriteOnEnable has created the renderer, filter and mesh.
    /// </summary>
    bool initialized;

    /// <summary>
    /// Dirty flag consumed by SpriteUpdate; setters raise it so several changes in one frame cost
    /// one rebuild.
    /// </summary>
    private bool _needsRebuild;
    bool needsRebuild
    {
        get
        {
            return _needsRebuild;
        }
        set
        {
            _needsRebuild = value;
        }
    }

    public Rect clippingRect;

    /// <summary>
    /// Asset in place at the first Replace call, restored by the mui_show command.
    /// </summary>
    private MUITextureAsset originalTexAsset;

    /// <summary>
    /// A null asset leaves the current texture and mesh as they are, since InitTextureFromTexAsset
    /// skips null.
    /// </summary>
    public void SetImageTexture(MUITextureAsset textureAssetIn)
    {
        textureAsset = textureAssetIn;
        InitTextureFromTexAsset();
    }

    protected void OnEnable()
    {
        InitTextureFromTexAsset();
    }

    public void LateUpdate()
    {
        // Scale9Grid meshes depend on a proper object scale of scale=(1,1,1).
        // Redo mesh if the scale changes
        if (isScale9 && transform.lossyScale != lastScale)
        {
            lastScale = transform.lossyScale;
            needsRebuild = true;
        }

        // Runs every frame, so a rebuild flagged by any setter is applied here.
        SpriteUpdate();
    }

    void InitTextureFromTexAsset()
    {
        if (textureAsset != null)
        {
            // Must come before texture is reassigned: the release descriptor is built from the
            // current texture, isOpaque and isGray and has to match the one the old material was
            // fetched with.
            ReleaseMaterial();
            texture = textureAsset.texture;
            texCoords = textureAsset.GetTexCoord();

            // setup scale 9 grid settings
            scale9borderLeft = textureAsset.scale9GridBorderLeft;
            scale9borderLeftAdjusted = (float)scale9borderLeft * 0.01f;

            scale9borderRight = textureAsset.scale9GridBorderRight;
            scale9borderRightAdjusted = (float)scale9borderRight * 0.01f;

            scale9borderTop = textureAsset.scale9GridBorderTop;
            scale9borderTopAdjusted = (float)scale9borderTop * 0.01f;

            scale9borderBottom = textureAsset.scale9GridBorderBottom;
            scale9borderBottomAdjusted = (float)scale9borderBottom * 0.01f;

            scale9hideCenter = textureAsset.scale9GridHideCenter;

            // Copied before GetMaterial below because the opaque setting is part of the material
            // descriptor.
            isOpaque = textureAsset.useOpaqueShader;
            
            // Any nonzero border selects the 16-vertex nine-slice mesh; all four zero gives the
            // plain quad.
            isScale9 = !(scale9borderLeft == 0 && scale9borderRight == 0 && scale9borderTop == 0 && scale9borderBottom == 0);

            // The renderer has to exist before its material is assigned below; the mesh filter is
            // created later by SpriteOnEnable.
            SetupMeshRenderer();

            mr.sharedMaterial = MUIMaterialManager.GetMaterial(new MUISpriteMaterialDesc(texture, isOpaque, isGray));

            needsRebuild = true; 
        }
    }

    /// <summary>
    /// The first call runs SpriteOnEnable, which rebuilds on its own; after that a rebuild happens
    /// only when flagged.
    /// </summary>
    public void SpriteUpdate()
    {
        if (!initialized)
        {
            SpriteOnEnable();
        }

        // Rebuild if we need to
        if (needsRebuild)
        {
            RebuildMesh();
            needsRebuild = false;
        }
    }

    /// <summary>
    /// Keeps an already set mr, otherwise reuses the object's MeshRenderer or adds one when there
    /// is none.
    /// </summary>
    void SetupMeshRenderer()
    {
        if (mr != null)
        {
            return;
        }
        // Look for a mesh renderer
        mr = GetComponent(typeof(MeshRenderer)) as MeshRenderer;
        // Add a mesh renderer
        if (mr == null)
        {
            mr = gameObject.AddComponent<MeshRenderer>();
        }

        mr.hideFlags = HideFlags.None;
    }

    /// <summary>
    /// In play mode this runs once; in the editor it reruns on every call because the check also
    /// requires Application.isPlaying. Replace calls it for mui_hide so the renderer exists before
    /// it is disabled.
    /// </summary>
    void SpriteOnEnable()
    {
        // Already did initialization
        if (initialized && Application.isPlaying)
        {
            return;
        }

        SetupMeshRenderer();
        // Make sure it's active and visible always
        mr.enabled = true;

        if (mf == null)
        {
            // Look for a mesh filter
            mf = GetComponent(typeof(MeshFilter)) as MeshFilter;
            // Add a mesh filter
            if (mf == null)
            {
                mf = gameObject.AddComponent<MeshFilter>();
            }
        }

        mr.hideFlags = HideFlags.None;

        // Create the mesh we need
        RebuildMesh();
        needsRebuild = false;

        initialized = true;
    }

    void OnDestroy()
    {
        // Releases the shared material while mr and texture are still set, since ReleaseMaterial
        // needs both.
        ReleaseMaterial();
        originalTexAsset = null;
        textureAsset = null;
        texture = null;
        mr = null;
        mf = null;
        mesh = null;
    }

    /// <summary>
    /// Has no effect without a renderer material or a texture, so it can be called before any
    /// material was assigned.
    /// </summary>
    void ReleaseMaterial()
    {
        if (mr != null && mr.sharedMaterial != null)
        {
            if (texture != null)
            {
                MUIMaterialManager.ReleaseMaterial(new MUISpriteMaterialDesc(texture, isOpaque, isGray));
            }
        }
    }

    /// <summary>
    /// Requires texture to be set; resets width and height to the texture region's size and
    /// rebuilds at once rather than waiting for LateUpdate.
    /// </summary>
    public void ResizeToTexture()
    {
        MakeSpriteSizeBasedOnTextureSize();
        RebuildMesh();
    }

    void MakeSpriteSizeBasedOnTextureSize()
    {
        // Scale the size based on the texture size and texCoords scale
        width = texture.width * texCoords.width * 0.01f * 10;
        height = texture.height * texCoords.height * 0.01f * 10;
    }

    /// <summary>
    /// Bakes localScale into width and height and resets the scale to one, e.g. width 10 at scale.x
    /// 2 becomes 20 at scale 1; the z scale is discarded.
    /// </summary>
    public void ApplyTransform()
    {
        Vector3 scale = transform.localScale;
        width *= scale.x;
        height *= scale.y;
        transform.localScale = Vector3.one;
        needsRebuild = true;
    }

    public void RebuildMesh()
    {
        // Nothing happens until SpriteOnEnable has set mr and mf.
        if (mf == null || mr == null)
        {
            return;
        }

        // Recreates the mesh if it was lost or the filter's mesh was cleared, and hands it to the
        // filter.
        if (mesh == null || mf.sharedMesh == null)
        {
            mesh = new Mesh();
            mesh.name = "Sprite";
            if (mf != null)
                mf.sharedMesh = mesh;
        }

        if (texture != null)
        {
            if (width == 0 || height == 0)
            {
                MakeSpriteSizeBasedOnTextureSize();
            }

            // World scale is used only by the nine-slice borders, which are divided by it so they
            // keep a fixed world size.
            Vector3 scale = transform.lossyScale;

            float left = 0.0f;
            float right = 0.0f;
            float bottom = 0.0f;
            float top = 0.0f;

            float uvLeft = 0.0f;
            float uvRight = 1.0f;
            float uvBottom = 0.0f;
            float uvTop = 1.0f;

            // With uvLeft 0 and uvRight 1 the quad is centred on the pivot: width 10 gives left -5
            // and right 5.
            left = uvLeft * width - width * 0.5f;
            right = uvRight * width - width * 0.5f;
            bottom = uvBottom * height - height * 0.5f;
            top = uvTop * height - height * 0.5f;

            // Maps the 0..1 quad range into the asset's UV rectangle; texCoords (0.5, 0, 0.5, 1)
            // gives u from 0.5 to 1.
            float uvMinX = texCoords.xMin + uvLeft * texCoords.width;
            float uvMaxX = texCoords.xMin + uvRight * texCoords.width;
            float uvMinY = texCoords.yMin + uvBottom * texCoords.height;
            float uvMaxY = texCoords.yMin + uvTop * texCoords.height;

            Vector3[] newVerts;
            int[] newTris;
            Vector2[] newUV;
            Color[] newCol;
            // The tint with the alpha field as its alpha, applied to every vertex by the loop
            // below.
            Color vertColor = new Color(this.color.r, this.color.g, this.color.b, alpha);


            if( !isScale9 )
            {
                newVerts = new Vector3[4];
                newTris = new int[6];
                newUV = new Vector2[4];
                newCol = new Color[4];

                // 2D mesh, symmetrical in X and Y, flat panel
                newVerts[0] = new Vector3(left, bottom, 0f);			// BL
                newVerts[1] = new Vector3(right, bottom, 0f);			// BR
                newVerts[2] = new Vector3(right, top, 0f);				// TR
                newVerts[3] = new Vector3(left, top, 0f);				// TL

                // Indices
                newTris[0] = 1;
                newTris[1] = 0;
                newTris[2] = 3;
                newTris[3] = 1;
                newTris[4] = 3;
                newTris[5] = 2;

                // UVs
                newUV[0] = new Vector2(uvMinX, uvMinY);
                newUV[1] = new Vector2(uvMaxX, uvMinY);
                newUV[2] = new Vector2(uvMaxX, uvMaxY);
                newUV[3] = new Vector2(uvMinX, uvMaxY);
            }
            // create vertex/index/uv data for scale9grid
            else
            {
                // Vertices form a 4x4 grid read by rows from the top: 0 1 4 5, then 2 3 6 7, then
                // 8 9 12 13, then 10 11 14 15, so each corner cell's four vertices are numbered
                // consecutively.
                newVerts = new Vector3[16];

                // Scale9Grid meshes depend on a proper object scale of scale=(1,1,1)
                newVerts[0] = new Vector3(left, top, 0f);								// BL
                // A 0.2 border at lossyScale.x 2 becomes 0.1 locally and still renders 0.2 wide,
                // which is why LateUpdate rebuilds when the scale changes.
                newVerts[1] = new Vector3(left + scale9borderLeftAdjusted / scale.x, top, 0f);						// BL + 1
                newVerts[2] = new Vector3(left, top - scale9borderTopAdjusted / scale.y, 0f);						// BL + 2
                newVerts[3] = new Vector3(left + scale9borderLeftAdjusted / scale.x, top - scale9borderTopAdjusted / scale.y, 0f);	// BL + 3

                newVerts[5] = new Vector3(right, top, 0f);								// BL + 5
                newVerts[4] = new Vector3(right - scale9borderRightAdjusted / scale.x, top, 0f);						// BL + 4
                newVerts[7] = new Vector3(right, top - scale9borderTopAdjusted / scale.y, 0f);						// BL + 7
                newVerts[6] = new Vector3(right - scale9borderRightAdjusted / scale.x, top - scale9borderTopAdjusted / scale.y, 0f);	// BL + 6

                newVerts[10] = new Vector3(left, bottom, 0f);								// BL + 10
                newVerts[11] = new Vector3(left + scale9borderLeftAdjusted / scale.x, bottom, 0f);					// BL + 11
                newVerts[8] = new Vector3(left, bottom + scale9borderBottomAdjusted / scale.y, 0f);					// BL + 8
                newVerts[9] = new Vector3(left + scale9borderLeftAdjusted / scale.x, bottom + scale9borderBottomAdjusted / scale.y, 0f);	// BL + 9

                newVerts[15] = new Vector3(right, bottom, 0f);							// BL + 15
                newVerts[14] = new Vector3(right - scale9borderRightAdjusted / scale.x, bottom, 0f);					// BL + 14
                newVerts[13] = new Vector3(right, bottom + scale9borderBottomAdjusted / scale.y, 0f);				// BL + 13
                newVerts[12] = new Vector3(right - scale9borderRightAdjusted / scale.x, bottom + scale9borderBottomAdjusted / scale.y, 0f);	// BL + 12

                // 18 triangles
                int numTrisNeeded = scale9hideCenter ? 16 : 18;

                newTris = new int[numTrisNeeded * 3];
                int index = 0;
                // 0
                newTris[index++] = 0;
                newTris[index++] = 1;
                newTris[index++] = 2;
                // 1
                newTris[index++] = 1;
                newTris[index++] = 3;
                newTris[index++] = 2;
                // 2
                newTris[index++] = 1;
                newTris[index++] = 4;
                newTris[index++] = 3;
                // 3
                newTris[index++] = 4;
                newTris[index++] = 6;
                newTris[index++] = 3;
                // 4
                newTris[index++] = 4;
                newTris[index++] = 5;
                newTris[index++] = 6;
                // 5
                newTris[index++] = 5;
                newTris[index++] = 7;
                newTris[index++] = 6;
                // 6
                newTris[index++] = 2;
                newTris[index++] = 3;
                newTris[index++] = 8;
                // 7
                newTris[index++] = 3;
                newTris[index++] = 9;
                newTris[index++] = 8;
                // 8
                if (!scale9hideCenter)
                {
                    newTris[index++] = 3;
                    newTris[index++] = 6;
                    newTris[index++] = 9;
                    // 9
                    newTris[index++] = 6;
                    newTris[index++] = 12;
                    newTris[index++] = 9;
                }
                // 10
                newTris[index++] = 6;
                newTris[index++] = 7;
                newTris[index++] = 12;
                // 11
                newTris[index++] = 7;
                newTris[index++] = 13;
                newTris[index++] = 12;
                // 12
                newTris[index++] = 8;
                newTris[index++] = 9;
                newTris[index++] = 10;
                // 13
                newTris[index++] = 9;
                newTris[index++] = 11;
                newTris[index++] = 10;
                // 14
                newTris[index++] = 9;
                newTris[index++] = 12;
                newTris[index++] = 11;
                // 15
                newTris[index++] = 12;
                newTris[index++] = 14;
                newTris[index++] = 11;
                // 16
                newTris[index++] = 12;
                newTris[index++] = 13;
                newTris[index++] = 14;
                // 17
                newTris[index++] = 13;
                newTris[index++] = 15;
                newTris[index++] = 14;

                // UVs
                float scale9texleftAdjusted = (float)scale9borderLeft / (float)texture.width;
                float scale9texrightAdjusted = (float)scale9borderRight / (float)texture.width;
                float scale9textopAdjusted = (float)scale9borderTop / (float)texture.height;
                float scale9texbottomAdjusted = (float)scale9borderBottom / (float)texture.height;

                // UVs use the same grid numbering as the vertices, inset from the edges of the
                // asset's UV rectangle.
                newUV = new Vector2[16];
                newUV[0] = new Vector2(uvMinX, uvMaxY);									// BL
                newUV[1] = new Vector2(uvMinX + scale9texleftAdjusted, uvMaxY);			// BL + 1
                newUV[2] = new Vector2(uvMinX, uvMaxY - scale9textopAdjusted);				// BL + 2
                newUV[3] = new Vector2(uvMinX + scale9texleftAdjusted, uvMaxY - scale9textopAdjusted);	// BL + 3

                newUV[5] = new Vector2(uvMaxX, uvMaxY);									// BL + 5
                newUV[4] = new Vector2(uvMaxX - scale9texrightAdjusted, uvMaxY);			// BL + 4
                newUV[7] = new Vector2(uvMaxX, uvMaxY - scale9textopAdjusted);				// BL + 7
                newUV[6] = new Vector2(uvMaxX - scale9texrightAdjusted, uvMaxY - scale9textopAdjusted);	// BL + 6

                newUV[10] = new Vector2(uvMinX, uvMinY);								// BL + 10
                newUV[11] = new Vector2(uvMinX + scale9texleftAdjusted, uvMinY);			// BL + 11
                newUV[8] = new Vector2(uvMinX, uvMinY + scale9texbottomAdjusted);			// BL + 8
                newUV[9] = new Vector2(uvMinX + scale9texleftAdjusted, uvMinY + scale9texbottomAdjusted);	// BL + 9

                newUV[15] = new Vector2(uvMaxX, uvMinY);								// BL + 15
                newUV[14] = new Vector2(uvMaxX - scale9texrightAdjusted, uvMinY);			// BL + 14
                newUV[13] = new Vector2(uvMaxX, uvMinY + scale9texbottomAdjusted);			// BL + 13
                newUV[12] = new Vector2(uvMaxX - scale9texrightAdjusted, uvMinY + scale9texbottomAdjusted);	// BL + 12

                // Colors
                newCol = new Color[16];
            }

            for (int i = 0; i < newCol.Length; ++i)
            {
                newCol[i] = vertColor;
            }

            // Give the mesh to the mesh filter
            mesh.Clear();
            mesh.vertices = newVerts;
            mesh.uv = newUV;
            mesh.colors = newCol;
            mesh.triangles = newTris;
            mesh.RecalculateBounds();
        }
        else
        {
            // Make sure we clear the mesh
            mesh.Clear();
            mesh.RecalculateBounds();
        }
    }

    /// <summary>
    /// Acts only when keyIn equals replacementKey. The strings mui_hide, mui_show, mui_gray and
    /// mui_color are commands; any other string, or an AssetManagerRef converted to a string, names
    /// a texture asset fetched from AssetManager; a Texture2D is wrapped in a new MUITextureAsset.
    /// </summary>
    public override void Replace(string keyIn, System.Object replacement)
    {
        base.Replace(keyIn, replacement);
        // Remembers the asset present at the first call so mui_show can restore it after later
        // swaps.
        if (originalTexAsset == null)
        {
            originalTexAsset = textureAsset;
        }

        if (String.Equals(replacementKey, keyIn))
        {
            if (replacement.GetType() != typeof(Texture2D))
            {
                string textureResourceName = String.Empty;
                if (replacement.GetType() == typeof(String))
                {
                    textureResourceName = (String)replacement;
                    if (textureResourceName == "mui_hide")
                    {
                        // Creates the renderer and mesh if needed so the disable below has a
                        // renderer to act on; the texture stays as it is.
                        SpriteOnEnable();
                        renderer.enabled = false;
                        return;
                    }
                    else if (textureResourceName == "mui_show")
                    {
                        // Shows the image again and reapplies the remembered asset, undoing any
                        // texture swapped in since.
                        renderer.enabled = true;
                        SetImageTexture(originalTexAsset);
                        return;
                    }
                    else if (textureResourceName == "mui_gray")
                    {
                        SetGray(true);
                        return;
                    }
                    else if (textureResourceName == "mui_color")
                    {
                        SetGray(false);
                        return;
                    }
                }
                else if (replacement.GetType() == typeof(AssetManagerRef))
                {
                    textureResourceName = (string)(AssetManagerRef)replacement;
                }

                MUITextureAsset newTexAsset = AssetManager.instance.GetAsset<MUITextureAsset>(textureResourceName);

                SetImageTexture(newTexAsset);
            }
            else
            {
                Texture2D textureParam = (Texture2D)replacement;
                MUITextureAsset texAssetParam = new MUITextureAsset();
                texAssetParam.texture = textureParam;
                SetImageTexture(texAssetParam);
            }
        }
    }

    /// <summary>
    /// The colour reaches the mesh as vertex colours on the next rebuild; the material is
    /// unchanged.
    /// </summary>
    public void SetColor(Color color)
    {
        this.color = color;
        needsRebuild = true;
    }

    public void SetAlpha(float alpha)
    {
        this.alpha = alpha;
        needsRebuild = true;
    }

    public float GetAlpha()
    {
        return alpha;
    }

    /// <summary>
    /// Acts only on a change. Gray is part of the material descriptor, so the old material is
    /// released before the flag flips; a new one is fetched only in play mode.
    /// </summary>
    public void SetGray(bool gray)
    {
        if (gray != isGray)
        {
            ReleaseMaterial();
            isGray = gray;

            if (Application.isPlaying)
            {
                mr.sharedMaterial = MUIMaterialManager.GetMaterial(new MUISpriteMaterialDesc(texture, isOpaque, isGray));
            }
        }
    }

    /// <summary>
    /// Multiplies the size without touching the transform, unlike ApplyTransform.
    /// </summary>
    public void ApplyScale(Vector3 scale)
    {
        width = width * scale.x;
        height = height * scale.y;
        needsRebuild = true;
    }
}
