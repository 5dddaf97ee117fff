/*
 * Turns a string into a mesh of glyph quads drawn with a bitmap font, on a MeshRenderer and
 * MeshFilter that it adds if they are missing. OnEnable loads the font, resolves any localized
 * string entry, sets up the shared BitmapText buffers and builds the mesh once. After that,
 * LateUpdate calls RebuildIfNeeded, which compares the public fields with cached old* copies and
 * redoes only what changed: materials, the font, or just the mesh. Each font page gets a material
 * from MUIMaterialManager, and every material is released when it is replaced or when the object
 * is destroyed.
 */
using System;
using Object = UnityEngine.Object;

using UnityEngine;

/**
* MonoBehaviour to render bitmap text
*/
[ExecuteInEditMode]
public class BitmapTextRenderer : Replaceable 
{
	public string fontStyle;
	public Vector2 worldScale = new Vector2(0.18f, 0.18f);
	public string text = string.Empty;

	/// <summary>
	/// HookUpStringEntry resolves this id to stringEntry. When that entry gives a non-empty string,
	/// UpdateTextMesh shows it instead of text.
	/// </summary>
	[RequireType(typeof(LocalizedStringEntry))]
	public ManagedEntryRef LocalizedStringRef = 0;
	private LocalizedStringEntry stringEntry;
	private LocalizedStringEntry oldStringEntry;

	public TextAlignment align;
	public TextVAlignment vAlign;
	public float maxWidth;
	public float additionalLineLeading;
	public Color color = Color.white;
	public Color outlineColor = Color.white;
	public float distFieldAlphaMin = DIST_FIELD_MIN;
	public float distFieldAlphaMax = DIST_FIELD_MAX;
	public float distFieldOutlineMin = DIST_FIELD_MIN;
	public float distFieldOutlineMax = DIST_FIELD_MAX;
	public bool overrideFontStyle;
	public Rect clipRect;
	
	/// <summary>
	/// These snapshots hold the last values that were built, so RebuildIfNeeded can find changes
	/// without rebuilding every frame.
	/// </summary>
	private string oldText;
	private ManagedEntryRef oldLocalizedStringRef = 0;
	private string oldFontStyle;
	private bool oldOverrideFontStyle;
	private TextVAlignment oldVAlign;
	private Vector2 oldWorldScale;
	private Color oldOutlineColor;
	private float oldDistFieldAlphaMin;
	private float oldDistFieldAlphaMax;
	private float oldDistFieldOutlineMin;
	private float oldDistFieldOutlineMax;
	private Rect oldClipRect;
	
	/// <summary>
	/// Defaults for the four distance-field thresholds, a narrow band from 0.46 to 0.54.
	/// </summary>
	public const float DIST_FIELD_MIN		= 0.46f;
	public const float DIST_FIELD_MAX		= 0.54f;
	
	[SerializeField]
	private BitmapFont font;
	private Mesh textMesh;
	private BitmapText bitmapText;
	private Vector3[] vertices;
	private Vector2[] uvs;
	private Color[] colors;
	private int[] triangles;
	private bool fontInitialized;
	/// <summary>
	/// Holds one description per font page. Each non-null entry holds a material reference that
	/// must be given back through MUIMaterialManager.ReleaseMaterial.
	/// </summary>
	private MUISpriteMaterialDesc[] materialDescs = new MUISpriteMaterialDesc[1];

	private MeshRenderer mr;

	public bool AllowWordWrap;

	private bool initialized = false;
	/// <summary>
	/// These statics are shared by all instances. The shared BitmapText buffers are reinitialized
	/// on the first enable and again whenever the play state differs from the one last seen.
	/// </summary>
	private static bool isPlayingLastFrame = false;
	private static bool firstFrame = true;
	
	private void OnEnable()
	{
		PrimeResources();
		HookUpStringEntry();

		// Once set up in play mode, re-enabling only checks for changes. In edit mode, where
		// ExecuteInEditMode applies, the full setup runs again on each enable.
		if (initialized && Application.isPlaying) {
			RebuildIfNeeded();
			return;
		}

		bitmapText = new BitmapText();

		bitmapText.AllowWordWrap = AllowWordWrap;

		// If this is the first BitmapTextRenderer script to be updated
		// in the current play session, initialize the buffers of the 
		// shared BitmapText object.
		if (isPlayingLastFrame != Application.isPlaying || firstFrame) {
			BitmapText.InitBuffers(MUISystem.MAX_NUM_CHARS, MUISystem.MAX_NUM_LINES);
			isPlayingLastFrame = Application.isPlaying;
			firstFrame = false;
		}

		mr = GetComponent(typeof(MeshRenderer)) as MeshRenderer;
		if (mr == null) {
			mr = gameObject.AddComponent<MeshRenderer>();
		}
		mr.hideFlags = HideFlags.HideInInspector;
		MeshFilter filter = GetComponent(typeof(MeshFilter)) as MeshFilter;
		if (filter == null) {
			filter = gameObject.AddComponent<MeshFilter>();
		}
		filter.hideFlags = HideFlags.HideInInspector;
		// The previous mesh is destroyed before a new one is made, so repeated enables do not pile
		// up meshes.
		if (textMesh != null) {
			DestroyImmediate(textMesh);
		}
		textMesh = new Mesh();
		textMesh.name = "fontMesh";
		filter.sharedMesh = textMesh;
		
		// Test whether to load font params for the associated font style
		if (!overrideFontStyle) {
			UpdatePropertiesFromFontStyle();
		}
		
		// Make sure font data was actually loaded
		if (string.IsNullOrEmpty(fontStyle)) {
			font = null;
		} else if (font != null && font.fontData == null) {
			font = null;
		}
		
		// Test whether to prepare the font style and generate a text mesh
		if (!String.IsNullOrEmpty(fontStyle) && worldScale.x > 0 && worldScale.y > 0) {
			UpdateFont();
			if (fontInitialized) {
				UpdateTextMesh();
			}
		}
		
		// Store the current values of a few fields to avoid rebuilding every frame
		oldText = text;
		oldLocalizedStringRef = LocalizedStringRef;
		oldStringEntry = stringEntry;
		oldFontStyle = fontStyle;
		oldWorldScale = worldScale;
		oldOutlineColor = outlineColor;

		oldDistFieldAlphaMin = distFieldAlphaMin;
		oldDistFieldAlphaMax = distFieldAlphaMax;
		oldDistFieldOutlineMin = distFieldOutlineMin;
		oldDistFieldOutlineMax = distFieldOutlineMax;
		oldClipRect = clipRect;

		initialized = true;
	}
	
	/// <summary>
	/// Looks the font up by style name. If the lookup fails it logs the error and leaves font null.
	/// </summary>
	public void PrimeResources()
	{
		// Attempt to load the font selected for this object
		if (!string.IsNullOrEmpty(fontStyle)) {
			font = BitmapFonts.instance.GetFont(fontStyle);
			if (font == null) {
				GeneratedPlugin.DebugLog("FONT ERROR: Cannot load font \"" + fontStyle + "\"!");
				return;
			}
		} else {
			font = null;
		}
	}

	protected void OnDestroy() 
	{
		Destroy(textMesh);
		if (materialDescs != null)
		{
			for (int i = 0; i < materialDescs.Length; ++i) 
			{
				if (materialDescs[i] != null)
					MUIMaterialManager.ReleaseMaterial(materialDescs[i]);
			}
		}
	}

	/**
	 * Grow the buffers and resize if necessary, else clear the unused space
	 */
	private void ResizeBuffers(string text)
	{
		// Each character takes 4 vertices and 6 triangle indices, so "Hello" needs 20 and 30. The
		// arrays only ever grow. For shorter text, the indices past the new length are zeroed so
		// the leftover triangles collapse onto vertex 0.
		int strlen = text.Length;
		int newVertLen = strlen * 4;
		int newIndLen = strlen * 6;
		if (vertices == null || newVertLen > vertices.Length) {
			vertices = new Vector3[newVertLen];
			uvs = new Vector2[newVertLen];
			colors = new Color[newVertLen];
			triangles = new int[newIndLen];
		} else {
			for (int i = newIndLen; i < triangles.Length; i++) {
				triangles[i] = 0;
			}
		}
	}

	private void UpdateMaterials()
	{
		// New materials are requested before the old descriptions are released.
		MUISpriteMaterialDesc[] oldDescs = materialDescs;
		// (Re)create materials and update renderer
		if (font != null) {
			materialDescs = new MUISpriteMaterialDesc[font.numPages];
			Material[] materials = new Material[font.numPages];
			for (int i = 0; i < font.numPages; ++i) {
				materialDescs[i] = new MUISpriteMaterialDesc(font.textures[i],
					font.controlTextures[i], distFieldAlphaMin,
					distFieldAlphaMax, distFieldOutlineMin,
					distFieldOutlineMax, color, outlineColor);
				materials[i] = MUIMaterialManager.GetMaterial(materialDescs[i]);
			}
			mr.sharedMaterials = materials;
		} else {
			materialDescs = new MUISpriteMaterialDesc[1];
			mr.sharedMaterials = new Material[0];
		}
		if (oldDescs != null)
		{
			for (int i = 0; i < oldDescs.Length; ++i) 
			{
				if (oldDescs[i] != null)
					MUIMaterialManager.ReleaseMaterial(oldDescs[i]);
			}
		}
	}

	private void UpdateFont()
	{
		// Stays false unless the font is found and its materials are built. Callers skip
		// UpdateTextMesh while it is false.
		fontInitialized = false;
		font = BitmapFonts.instance.GetFont(fontStyle);

		if (font == null) {
			return;
		}

		UpdateMaterials();
		
		fontInitialized = true;
	}
	
	private void UpdateTextMesh()
	{
		// update text render with current properties, and update mesh
		bitmapText.font = font;
		bitmapText.color = color;
		// The default style keeps colour on a 0–255 scale, so a red of 0.5 becomes 127.5.
		bitmapText.DefaultStyle.color[0] = color.r*255;
		bitmapText.DefaultStyle.color[1] = color.g*255;
		bitmapText.DefaultStyle.color[2] = color.b*255;
		bitmapText.align = align;
		bitmapText.vAlign = vAlign;
		bitmapText.width = maxWidth;
		bitmapText.additionalLineLeading = additionalLineLeading +
			MUISystemOptions.instance.globalLineLeading;
		bitmapText.height = 0;
		// The scale is the font's original size divided by the world scale. For example, a size of
		// 32 at 0.18 gives about 177.8.
		bitmapText.fontScale = new Vector2(font.originalFontSize / worldScale.x,
				font.originalFontSize / worldScale.y);
		
		// get string text
		string txt = string.Empty;
		// Localized text wins. Plain text is used when there is no entry or the entry returns an
		// empty string.
		if (stringEntry != null)
			txt = stringEntry.GetLocalizedString();
		if( string.IsNullOrEmpty(txt) )
			txt = text;
		// Styles are parsed from the marked-up string first. The markup is then stripped, so the
		// buffers are sized by the stripped length.
		bitmapText.styles = BitmapText.ParseFormatting(txt, bitmapText.DefaultStyle);
		txt = BitmapText.RemoveFormatting(txt);
		
		// resize buffers, update mesh buffers, set mesh
		ResizeBuffers(txt);
		bitmapText.UpdateMeshBuffers(txt, 0,0, vertices, uvs, colors, triangles);
		
		// now adjust UVs
		for (int i = 0; i < txt.Length; i++) {
			Vector2 shift = bitmapText.UVs[i*4];
			for (int vert = 0; vert < 4; vert++) {
				bitmapText.UVs[(i*4)+vert] -= shift;
				bitmapText.UVs[(i*4)+vert].x *= 1;
				bitmapText.UVs[(i*4)+vert].y *= 1;
				bitmapText.UVs[(i*4)+vert].x += 0 + (shift.x * 1);
				bitmapText.UVs[(i*4)+vert].y += 1 + ((1 - ((1 - shift.y) * 1)));
			}
		}
		
		textMesh.vertices = bitmapText.vertices;
		textMesh.uv = bitmapText.UVs;
		textMesh.colors = bitmapText.colors;
		textMesh.triangles = bitmapText.triangles;
		textMesh.RecalculateBounds();
	}

	private void UpdatePropertiesFromFontStyle()
	{
		// Copies the style's thresholds and the RGB of both colours. Alpha keeps whatever value
		// the component already had.
		if (string.IsNullOrEmpty(fontStyle) || font == null) {
			return;
		}
		BitmapFontCreationParams param = BitmapFonts.instance.GetFontParams(fontStyle);
		if (param != null) {
			distFieldAlphaMin = param.alphaMin;
			distFieldAlphaMax = param.alphaMax;
			distFieldOutlineMin = param.outlineMin;
			distFieldOutlineMax = param.outlineMax;
			color.r = param.color.r;
			color.g = param.color.g;
			color.b = param.color.b;
			outlineColor.r = param.outlineColor.r;
			outlineColor.g = param.outlineColor.g;
			outlineColor.b = param.outlineColor.b;
		}
	}

	/// <summary>
	/// Clears the entry and the id so the plain string is shown. The mesh is rebuilt in the next
	/// LateUpdate, once RebuildIfNeeded sees that text differs from oldText.
	/// </summary>
	public void SetText(string text)
	{
		this.text = text;
		stringEntry = null;
		LocalizedStringRef = null;
	}

	public void SetText(LocalizedStringEntry entry)
	{
		stringEntry = entry;
		text = null;
		LocalizedStringRef = null;
	}

	/// <summary>
	/// Resetting the old id to 0 makes HookUpStringEntry look the id up again, even when it equals
	/// the previous one.
	/// </summary>
	public void SetText(int id)
	{
		stringEntry = null;
		LocalizedStringRef = id;
		oldLocalizedStringRef = 0;
		HookUpStringEntry();
	}

	public void LateUpdate()
	{
		RebuildIfNeeded();
	}

	private void HookUpStringEntry()
	{
		// A lookup happens only for a non-zero id that has changed. The old id is updated even
		// when the lookup fails or the dictionary is empty, so a failed id is not tried again
		// until the id changes.
		if (LocalizedStringRef != null && LocalizedStringRef != 0 && LocalizedStringRef != oldLocalizedStringRef) {
			if(JsonManager.ManagedEntriesDictionary.Keys.Count != 0 && JsonManager.ManagedEntriesDictionary.ContainsKey(typeof(LocalizedStringEntry)))
			{
				if(JsonManager.ManagedEntriesDictionary[typeof(LocalizedStringEntry)].ContainsKey(LocalizedStringRef.id))
				{
					stringEntry = (LocalizedStringEntry)JsonManager.ManagedEntriesDictionary[typeof(LocalizedStringEntry)][LocalizedStringRef.id];
				}
				else
				{
					GeneratedPlugin.DebugLogError("unable to get entry for " + name + " " + LocalizedStringRef.id);
				}
			}
			oldLocalizedStringRef = LocalizedStringRef;
		}
	}

	//rebuild the mesh if needed, with checks to minimize rebuilding to renders when something has actually changed.
	//specifically checks version of font, text being rendered, and relevant font settings. MUST BE RUN IN LATE UPDATE, otherwise the first play of an animation won't update properly(because it happens after)
	private void RebuildIfNeeded()
	{
		// Three flags drive the rebuild. anythingChanged rebuilds only the mesh, materialChanged
		// rebuilds the materials, and fontChanged reloads the font and then the mesh. Text and
		// layout are compared only after the font is initialized.
		bool anythingChanged = false;
		
		if (fontInitialized)
		{
			if (oldText != text) 
			{
				oldText = text;
				anythingChanged = true;
			}
			
			if (oldStringEntry != stringEntry)
			{
				oldStringEntry = stringEntry;
				anythingChanged = true;
			}
		}
		
		bool fontChanged = false;
		
		if (fontStyle != oldFontStyle) 
		{
			oldFontStyle = fontStyle;
			fontChanged = true;
		}
		
		if (worldScale != oldWorldScale) 
		{
			oldWorldScale = worldScale;
			fontChanged = true;
		}
		
		bool materialChanged = false;
		if (fontInitialized)
		{
			// Layout values are compared with the fields already stored on bitmapText and copied
			// across as they are checked.
			if (bitmapText.align != align) 
			{
				bitmapText.align = align;
				anythingChanged = true;
			}
			if (bitmapText.vAlign != vAlign) 
			{
				bitmapText.vAlign = vAlign;
				anythingChanged = true;
			}
			if (oldVAlign != vAlign) 
			{
				oldVAlign = vAlign;
				anythingChanged = true;
			}
			if (bitmapText.width != maxWidth) 
			{
				bitmapText.width = maxWidth;
				anythingChanged = true;
			}
			if (bitmapText.additionalLineLeading != 
				(additionalLineLeading + MUISystemOptions.instance.globalLineLeading)) 
			{
				bitmapText.additionalLineLeading = additionalLineLeading + 
					MUISystemOptions.instance.globalLineLeading;
				anythingChanged = true;
			}
			if (bitmapText.color != color) 
			{
				bitmapText.color = color;
				anythingChanged = true;
			}
			
			if (oldOutlineColor != outlineColor) 
			{
				oldOutlineColor = outlineColor;
				materialChanged = true;
			}
			if (oldDistFieldAlphaMin != distFieldAlphaMin) 
			{
				oldDistFieldAlphaMin = distFieldAlphaMin;
				materialChanged = true;
			}
			if (oldDistFieldAlphaMax != distFieldAlphaMax) 
			{
				oldDistFieldAlphaMax = distFieldAlphaMax;
				materialChanged = true;
			}
			if (oldDistFieldOutlineMin != distFieldOutlineMin) 
			{
				oldDistFieldOutlineMin = distFieldOutlineMin;
				materialChanged = true;
			}
			if (oldDistFieldOutlineMax != distFieldOutlineMax) 
			{
				oldDistFieldOutlineMax = distFieldOutlineMax;
				materialChanged = true;
			}
			if (oldClipRect != clipRect) 
			{
				oldClipRect = clipRect;
				anythingChanged = true;
			}
		}

		if (oldOverrideFontStyle != overrideFontStyle) 
		{
			oldOverrideFontStyle = overrideFontStyle;
			fontChanged = true;
		}

		// Only change material params if overriding; update them if not overriding
		if (materialChanged) 
		{
			// When the font style is not overridden, the style's parameters are applied again.
			// This replaces any edited thresholds before the materials are rebuilt.
			if (!overrideFontStyle) 
			{
				UpdatePropertiesFromFontStyle();
			}
			UpdateMaterials();
		}
		
		// adjust based on changes
		if (fontChanged) 
		{
			if (!overrideFontStyle) 
			{
				UpdatePropertiesFromFontStyle();
			}
			if (!string.IsNullOrEmpty(fontStyle)) 
			{
				UpdateFont();
				if (fontInitialized) 
				{
					UpdateTextMesh();
				}	
			}
			else
			{
				// With no font style left, the held materials are released and the renderer is
				// left with no materials.
				if (materialDescs != null)
				{
					for (int i = 0; i < materialDescs.Length; ++i) 
					{
						if (materialDescs[i] != null)
							MUIMaterialManager.ReleaseMaterial(materialDescs[i]);
					}
				}
				materialDescs = new MUISpriteMaterialDesc[1];
				mr.sharedMaterials = new Material[0];
			}
		}
		
		// only need to update text if things changed
		if (anythingChanged && fontInitialized) 
		{
			UpdateTextMesh();
		}
	}
	
	// replaceable interface
	public override void Replace(string keyIn, object replacement)
	{
		// replacementKey comes from the base class. A ManagedEntryRef is turned into its localized
		// string, and any other value goes through ToString. Either way the string SetText
		// overload is used, which drops any localized entry.
		base.Replace(keyIn, replacement);
		if (string.Equals(replacementKey, keyIn)) 
		{
			string s = string.Empty;
			if (replacement.GetType() == typeof(ManagedEntryRef)) 
			{
				ManagedEntryRef entryRef = (ManagedEntryRef)replacement;
				s = Util.GetLocalizedString(entryRef);
			} 
			else 
			{
				s = replacement.ToString();
			}
			SetText(s);
		}
	}

	// this is a hack to try to get around the problem of preview not having
	// been poked to recalculate the clip rect.
	public virtual Rect GetPreviewBounds()
	{
		// Starts from the unclipped bounds. When maxWidth is positive, the horizontal span is
		// forced to maxWidth centred on 0, so a maxWidth of 4 gives x from −2 to 2.
		Rect theRect = bitmapText.nonClippedBounds;

		float xMin = theRect.xMin;
		float xMax = theRect.xMax;
		if (maxWidth > 0) 
		{
			xMin = -maxWidth * 0.5f;
			xMax = maxWidth * 0.5f;
		}

		return new Rect(xMin, theRect.yMin, xMax - xMin, theRect.height);
	}
}
