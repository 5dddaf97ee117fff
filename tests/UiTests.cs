using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The MUI toolkit, the dialogs and the debug menu, in small scenes made with the example's builders.
public class UiTests : GameTest
{
	// an element that records the events MUISystem sends it
	class Recorder : MUIElement
	{
		public readonly List<MUIEvent> events = new List<MUIEvent>();
		public override bool DoEvent(MUIEvent ev) { events.Add(ev); return base.DoEvent(ev); }
	}

	// the UI camera (MUISystem), the main camera and the sound manager; build adds the test's objects before Awake
	static void UiScene(Action build = null)
	{
		Host.SetLayerName(Build.HudLayer, "Hud");
		Host.Defer(() => {
			Transform templates = Build.Obj("Templates", null).transform;
			templates.gameObject.SetActive(false);
			Transform oneShot = Build.Obj("OneShot", templates, typeof(AudioSource), typeof(PooledAudioOneShot)).transform;
			Build.Obj("SoundManager", null, typeof(SoundManager)).GetComponent<SoundManager>().OneShotPrefab = oneShot;
			MUISystemOptions.instance.uiSelect = Build.Clip("ui_select", 0.2f);
			MUISystemOptions.instance.uiMouseOver = Build.Clip("ui_mouse_over", 0.1f);
			GameObject ui = Build.Obj("MUISystem", null, typeof(Camera), typeof(MUISystem), typeof(AndroidBackButtonManager));
			ui.layer = Build.HudLayer;
			ui.transform.position = new Vector3(0, 0, -5);
			Build.Obj("Main Camera", null, typeof(Camera), typeof(AudioListener)).tag = "MainCamera";
			if (build != null) build();
		});
		Host.Frame();
	}

	// a desktop: the mouse, not touches, and hover
	static void Desktop()
	{
		Host.platform = RuntimePlatform.WindowsPlayer;
		Input.multiTouchEnabled = false;
	}

	static Vector3 ScreenPoint(Component c)
	{
		return MUISystem.instance.camera.WorldToScreenPoint(c.collider.bounds.center);
	}

	static void Mouse(bool down, int frames = 1)
	{
		Host.SetMouseButton(0, down);
		Host.Frames(frames);
	}

	// press at from, move to to over frames, release
	static void Drag(Vector3 from, Vector3 to, int frames = 10)
	{
		Host.mousePosition = from;
		Host.Frame();
		Mouse(true);
		for (int i = 1; i <= frames; i++) {
			Host.mousePosition = Vector3.Lerp(from, to, i / (float)frames);
			Host.Frame();
		}
		Mouse(false);
	}

	static bool Playing(string clip)
	{
		return UnityEngine.Object.FindObjectsOfType(typeof(AudioSource)).Cast<AudioSource>().Any(s => s.isPlaying && s.clip != null && s.clip.name == clip);
	}

	// ---------------- UI input ----------------

	[Fact]
	public void ATapOnAButtonGoesThroughTheUiCameraToItsCallbackWithTheClickSound()
	{
		UiScene();
		MUIButton button = Build.Button(null, "Tapped");
		int clicks = 0;
		button.SetClickCallback(e => clicks++);
		Host.Frame();

		Assert.True(Input.multiTouchEnabled);
		Assert.True(Click("Tapped"));
		Assert.Equal(1, clicks);
		Assert.True(Playing("ui_select"));
	}

	[Fact]
	public void TheMouseSendsHoverPressClickDoubleClickHoldDragAndScrollToTheElementUnderIt()
	{
		Desktop();
		Recorder r = null;
		UiScene(() => r = Build.Element("r", null, 0, 0, 0, 100, 100, typeof(Recorder)).GetComponent<Recorder>());
		r.inputFlags = MUIElement.MUIInputFlags.Clickable | MUIElement.MUIInputFlags.Draggable;
		Vector3 centre = ScreenPoint(r);
		List<MUIEvent> Events(Action act) { r.events.Clear(); act(); return new List<MUIEvent>(r.events); }

		Host.Frames(30);
		Assert.Equal(new[] { MUIEvent.MouseOver, MUIEvent.NewMouseOver }, Events(() => { Host.mousePosition = centre; Host.Frame(); }));
		Assert.True(Playing("ui_mouse_over"));
		Assert.Equal(new[] { MUIEvent.MouseDown, MUIEvent.MouseUp, MUIEvent.Click }, Events(() => { Mouse(true); Mouse(false); }));
		Assert.Equal(new[] { MUIEvent.MouseDown, MUIEvent.MouseUp, MUIEvent.DoubleClick, MUIEvent.Click }, Events(() => { Mouse(true); Mouse(false); }));
		Host.Frames(30);
		Assert.Equal(new[] { MUIEvent.MouseDown, MUIEvent.PressAndHold }, Events(() => Mouse(true, 40)));
		Assert.Equal(new[] { MUIEvent.MouseUp, MUIEvent.Click }, Events(() => Mouse(false)));
		Assert.Equal(new[] { MUIEvent.MouseDown, MUIEvent.MouseLeave, MUIEvent.DragBegin, MUIEvent.DragEnd },
			Events(() => Drag(centre, centre + new Vector3(20, 0, 0), 2)));
		Assert.Contains(MUIEvent.DragBegin, Events(() => Drag(centre, centre + new Vector3(10, 0, 0), 10)));
		Host.mousePosition = new Vector3(5, 5, 0);
		Host.SetAxis("Mouse ScrollWheel", 1);
		Assert.DoesNotContain(MUIEvent.ScrollUp, Events(() => Host.Frame()));
		Host.mousePosition = centre;
		Host.SetAxis("Mouse ScrollWheel", 1);
		Assert.Contains(MUIEvent.ScrollUp, Events(() => Host.Frame()));
		Host.SetAxis("Mouse ScrollWheel", -1);
		Assert.Contains(MUIEvent.ScrollDown, Events(() => Host.Frame()));
		Host.SetAxis("Mouse ScrollWheel", 0);
		Assert.Equal(new[] { MUIEvent.MouseLeave }, Events(() => { Host.mousePosition = new Vector3(5, 5, 0); Host.Frame(); }));
	}

	[Fact]
	public void OnAPhoneThePointerHoversNothing()
	{
		Input.multiTouchEnabled = false;
		Recorder r = null;
		UiScene(() => r = Build.Element("r", null, 0, 0, 0, 100, 100, typeof(Recorder)).GetComponent<Recorder>());
		Host.mousePosition = ScreenPoint(r);
		Host.Frames(2);
		Assert.Empty(r.events);
	}

	[Fact]
	public void TheUiCameraShowsThe960x640LayoutAndRefitsWhenTheScreenChanges()
	{
		UiScene();
		Camera cam = MUISystem.instance.camera;
		Assert.True(cam.orthographic);
		Assert.Equal(3.2f, cam.orthographicSize, 3);
		Assert.Equal(1 << Build.HudLayer, cam.cullingMask);
		Host.SetScreenSize(1136, 640);
		Host.Frame();
		Assert.Equal(3.2f, cam.orthographicSize, 3);
		Host.SetScreenSize(1024, 768);
		Host.Frame();
		Assert.Equal(3.6f, cam.orthographicSize, 3);
	}

	// ---------------- buttons and images ----------------

	[Fact]
	public void ASimpleButtonShowsTheSkinOfItsStateAndGraysWhenDisabled()
	{
		Desktop();
		MUISimpleButton b = null;
		UiScene(() => b = (MUISimpleButton)Build.Button(null, "b"));
		int clicks = 0;
		b.SetClickCallback(e => clicks++);
		Host.Frame();
		string Skin() => b.muiimage.textureAsset.name;

		Assert.Equal("button_Normal", Skin());
		Host.mousePosition = ScreenPoint(b);
		Host.Frame();
		Assert.Equal("button_Hover", Skin());
		Mouse(true);
		Assert.Equal("button_Active", Skin());
		Mouse(false);
		Assert.Equal("button_Hover", Skin());
		Material colour = b.muiimage.mr.sharedMaterial;

		b.isInDisabledState = true;
		Host.Frame();
		Assert.Equal("button_Disabled", Skin());
		Assert.True(b.muiimage.isGray);
		Assert.NotEqual(colour, b.muiimage.mr.sharedMaterial);
		Mouse(true);
		Mouse(false);
		Assert.Equal(1, clicks);

		b.isInDisabledState = false;
		b.isToggledOn = true;
		Host.Frame();
		Assert.Equal("button_ToggledOnHover", Skin());
		Assert.False(b.muiimage.isGray);
		Host.mousePosition = Vector3.zero;
		Host.Frame();
		Assert.Equal("button_ToggledOnNormal", Skin());
	}

	[Fact]
	public void AnImageBuildsItsQuadWithTheAtlasUvsColourAndAlpha()
	{
		MUISimpleButton b = null;
		UiScene(() => b = (MUISimpleButton)Build.Button(null, "b"));
		MUIImage image = b.muiimage;
		image.SetColor(new Color(1, 0, 0, 1));
		image.SetAlpha(0.5f);
		Host.Frame();
		Mesh mesh = image.mf.sharedMesh;

		// sprite button_Normal: (0, 0, 128, 64) from the top-left of the 256x256 atlas
		Assert.Equal(new Vector2(0, 0.75f), mesh.uv[0]);
		Assert.Equal(new Vector2(0.5f, 1f), mesh.uv[2]);
		Assert.True(new Vector3(-0.45f, -0.3f, 0) == mesh.vertices[0]);
		Assert.True(new Vector3(0.45f, 0.3f, 0) == mesh.vertices[2]);
		Assert.Equal(6, mesh.triangles.Length);
		Assert.All(mesh.colors, c => Assert.Equal(new Color(1, 0, 0, 0.5f), c));
		Assert.True(new Vector3(0.9f, 0.6f, 0) == b.collider.bounds.size);

		// a scale applied to the image is built into its quad
		image.transform.localScale = new Vector3(2, 2, 1);
		image.ApplyTransform();
		Host.Frame();
		Assert.True(new Vector3(0.9f, 0.6f, 0) == image.mf.sharedMesh.vertices[2]);
	}

	[Fact]
	public void ANineSliceImageKeepsItsBordersAndAnswersItsReplacements()
	{
		MUIImage image = null;
		MUITextureAsset panel = (MUITextureAsset)ScriptableObject.CreateInstance(typeof(MUITextureAsset));
		panel.name = "panel";
		panel.texture = new Texture2D(100, 100);
		panel.scale9GridBorderLeft = panel.scale9GridBorderRight = panel.scale9GridBorderTop = panel.scale9GridBorderBottom = 10;
		MUITextureAsset other = (MUITextureAsset)ScriptableObject.CreateInstance(typeof(MUITextureAsset));
		other.name = "other_panel";
		other.texture = new Texture2D(64, 64);
		AssetManager.instance.AddAsset(other);
		UiScene(() => {
			image = Build.Add<MUIImage>(Build.Obj("panel", null));
			image.textureAsset = panel;
			image.width = 4;
			image.height = 2;
			image.replacementKey = "panel";
		});
		Host.Frame();
		Mesh mesh = image.mf.sharedMesh;
		Assert.Equal(16, mesh.vertices.Length);
		Assert.Equal(54, mesh.triangles.Length);
		Assert.True(new Vector3(-1.9f, 1f, 0) == mesh.vertices[1]);
		Assert.Equal(new Vector2(0.1f, 1f), mesh.uv[1]);

		Util.DoReplacements(image.transform, "panel", "mui_hide");
		Assert.False(image.renderer.enabled);
		Util.DoReplacements(image.transform, "panel", "mui_show");
		Assert.True(image.renderer.enabled);
		Util.DoReplacements(image.transform, "panel", "mui_gray");
		Assert.True(image.isGray);
		Util.DoReplacements(image.transform, "panel", "mui_color");
		Assert.False(image.isGray);
		Util.DoReplacements(image.transform, "panel", "other_panel");
		Assert.Equal(other, image.textureAsset);
		Assert.Equal(other.texture, image.mr.sharedMaterial.mainTexture);
		Util.DoReplacements(image.transform, "panel", "mui_show");
		Assert.Equal(panel, image.textureAsset);
	}

	[Fact]
	public void ImagesShareAMaterialPerTextureAndGrayAndReleaseItByCount()
	{
		MUISimpleButton a = null, b = null, c = null;
		UiScene(() => { a = (MUISimpleButton)Build.Button(null, "a"); b = (MUISimpleButton)Build.Button(null, "b"); c = (MUISimpleButton)Build.Button(null, "c"); });
		Material colour = a.muiimage.mr.sharedMaterial;
		Assert.Equal(colour, b.muiimage.mr.sharedMaterial);

		c.muiimage.SetGray(true);
		Material gray = c.muiimage.mr.sharedMaterial;
		Assert.NotEqual(colour, gray);
		c.muiimage.SetGray(false);
		Host.Frame();
		Assert.True(gray == null);

		c.muiimage.SetGray(true);
		UnityEngine.Object.Destroy(c.gameObject);
		UnityEngine.Object.Destroy(b.gameObject);
		Host.Frame();
		Assert.True(colour != null);
		Assert.Equal(colour, a.muiimage.mr.sharedMaterial);
		UnityEngine.Object.Destroy(a.gameObject);
		Host.Frames(2);
		Assert.True(colour == null);
	}

	// ---------------- text ----------------

	// a text in the font style the example gives its texts, laid out after a frame (in a UiScene)
	static BitmapTextRenderer Text(string text, float maxWidth = 0, TextAlignment align = TextAlignment.Left)
	{
		BitmapTextRenderer t = null;
		Host.Defer(() => {
			t = Build.Text(null, "t", null, text);
			t.maxWidth = maxWidth;
			t.AllowWordWrap = maxWidth > 0;
			t.align = align;
		});
		Host.Frame();
		return t;
	}

	static Vector3[] Vertices(BitmapTextRenderer t)
	{
		return t.GetComponent<MeshFilter>().sharedMesh.vertices;
	}

	// the bottom-left corner of character i's quad
	static Vector3 Corner(BitmapTextRenderer t, int i)
	{
		return Vertices(t)[i * 4 + 1];
	}

	[Fact]
	public void ATextIsLaidOutWithTheShippedFontAndWrapsAtItsWidth()
	{
		UiScene();
		BitmapTextRenderer t = Text("MAXIMUM WRAP WIDTH", 1.1f);
		Assert.Equal("DejaVu Sans", BitmapFonts.instance.GetFont("Default").fontFace);
		Assert.Equal(512, BitmapFonts.instance.GetFont("Default").textures[0].width);
		Assert.Equal(18 * 4, Vertices(t).Length);
		Assert.DoesNotContain("FONT ERROR", log.ToString());

		// three lines, one word each, a line spacing apart (224 px of the 192 px font, at 0.18 world units)
		float spacing = 224 * 0.18f / 192;
		Assert.Equal(spacing, Corner(t, 0).y - Corner(t, 8).y, 3);
		Assert.Equal(spacing, Corner(t, 8).y - Corner(t, 13).y, 3);
		BitmapFont font = BitmapFonts.instance.GetFont("Default");
		Assert.Equal((font.GetCharInfo('M').XOffset - font.GetCharInfo('W').XOffset) * 0.18f / 192, Corner(t, 0).x - Corner(t, 8).x, 3);
		Assert.All(Vertices(t), v => Assert.InRange(v.x, -0.55f, 0.55f));
	}

	[Fact]
	public void AWordLongerThanTheLineIsCutAndTheTextAfterItKept()
	{
		UiScene();
		BitmapTextRenderer t = Text("MMMMMMMMMMMM AB", 0.5f);
		bool Shown(int i) => Vertices(t)[i * 4] != Vertices(t)[i * 4 + 2];
		Assert.True(Shown(0) && Shown(2));
		Assert.False(Shown(3) || Shown(11));
		Assert.True(Shown(13) && Shown(14));
		Assert.True(Corner(t, 13).y < Corner(t, 0).y);
	}

	[Fact]
	public void AHeightLimitKeepsATallFirstLineAndAnyNumberOfLinesLaysOut()
	{
		UiScene();
		BitmapText text = new BitmapText { font = BitmapFonts.instance.GetFont("Default"), height = 1 };
		text.UpdateMeshBuffers("A\nB\nC", 0, 0);
		Assert.NotEqual(text.vertices[0], text.vertices[2]);
		Assert.Equal(text.vertices[8], text.vertices[10]);

		text.height = 0;
		text.UpdateMeshBuffers(string.Concat(Enumerable.Repeat("A\n", 100)) + "B", 0, 0);
		Assert.True(text.vertices[0].y > text.vertices[400].y);
		BitmapTextRenderer t = Text("AVA");
		Assert.Equal(3 * 4, Vertices(t).Length);
	}

	[Fact]
	public void KerningPullsPairsTogether()
	{
		UiScene();
		BitmapTextRenderer t = Text("AVA");
		BitmapFont font = BitmapFonts.instance.GetFont("Default");
		BitmapCharInfo a = font.GetCharInfo('A'), v = font.GetCharInfo('V');
		Assert.Equal(-12, font.GetKerningAmount('A', 'V'));
		float px = 0.18f / 192;
		Assert.Equal((a.XAdvance - 12 + v.XOffset - a.XOffset) * px, Corner(t, 1).x - Corner(t, 0).x, 3);
	}

	[Fact]
	public void LinesAlignLeftCentreOrRight()
	{
		UiScene();
		float[] firstX = new float[3];
		foreach (TextAlignment align in new[] { TextAlignment.Left, TextAlignment.Center, TextAlignment.Right }) {
			BitmapTextRenderer t = Text("II\nIIIIII", 0, align);
			firstX[(int)align] = Corner(t, 0).x - Corner(t, 3).x;
		}
		float shift = 4 * BitmapFonts.instance.GetFont("Default").GetCharInfo('I').XAdvance * 0.18f / 192;
		Assert.Equal(0, firstX[0], 3);
		Assert.Equal(shift / 2, firstX[1], 2);
		Assert.Equal(shift, firstX[2], 2);
	}

	[Fact]
	public void ColourTagsColourTheTextAfterThemAndAreNotShown()
	{
		UiScene();
		BitmapTextRenderer t = Text("A<#FF0000>B<#00FF00>C");
		Color[] colors = t.GetComponent<MeshFilter>().sharedMesh.colors;
		Assert.Equal(3 * 4, Vertices(t).Length);
		Assert.Equal(Color.white, colors[0]);
		Assert.Equal(new Color(1, 0, 0, 1), colors[4]);
		Assert.Equal(new Color(0, 1, 0, 1), colors[8]);
	}

	[Fact]
	public void ATextShowsALocalizedStringById()
	{
		UiScene();
		BitmapTextRenderer t = Text("");
		t.replacementKey = "message";
		t.SetText(SmallAssets.login_notconnected_message);
		Host.Frame();
		Assert.Equal("Not Connected".Length * 4, Vertices(t).Length);
		t.SetText("Plain");
		Host.Frame();
		t.SetText(SmallAssets.login_notconnected_message);
		Host.Frame();
		Assert.NotEqual(0, t.GetComponent<MeshFilter>().sharedMesh.triangles[31]); // a sixth letter is drawn again
		Util.DoReplacements(t.transform, "message", SmallAssets.login_notconnected_question);
		Assert.Equal("Unable to connect. Would you like to try again?", t.text);
	}

	// ---------------- lists ----------------

	// a list of rows of 400x100 px each
	static MUIList List(MUIListDirection direction, float width, float height, int rows, string pills = null)
	{
		MUIList list = null;
		UiScene(() => {
			list = Build.Element("list", null, 0, 0, 0, width, height, typeof(MUIList)).GetComponent<MUIList>();
			list.scrollDirection = direction;
			list.pillFilledPrefabName = pills + "_on";
			list.pillEmptyPrefabName = pills + "_off";
			list.width = width * MUISystem.UI_WORLD_SCALE;
			list.height = height * MUISystem.UI_WORLD_SCALE;
		});
		for (int i = 0; i < rows; i++) list.AddListElement(Build.Element("row" + i, null, 0, 0, 0, 400, 100));
		Host.Frame();
		return list;
	}

	static float Top(MUIList list)
	{
		return list.GetDynamicElement(0).collider.bounds.max.y;
	}

	[Fact]
	public void AListScrollsByDragGoesOnAfterTheReleaseAndBouncesBackAtItsEnd()
	{
		Desktop();
		MUIList list = List(MUIListDirection.Vertical, 400, 300, 6);
		Assert.Equal(1.5f, Top(list), 3);
		Vector3 centre = ScreenPoint(list);

		Drag(centre, centre + new Vector3(0, 100, 0));
		float released = Top(list);
		Assert.InRange(released, 2.4f, 2.8f);
		Host.Frames(5);
		Assert.True(Top(list) > released + 0.05f);
		Host.Frames(300);
		Assert.InRange(Top(list), 2.5f, 4.5f);

		Drag(centre, centre - new Vector3(0, 500, 0));
		Assert.True(Top(list) < 1.5f);
		Host.Frames(300);
		Assert.Equal(1.5f, Top(list), 2);
	}

	[Fact]
	public void AHorizontalListTurnsPagesAndMovesItsFilledPill()
	{
		Desktop();
		Transform templates = Build.Obj("PillTemplates", null).transform;
		templates.gameObject.SetActive(false);
		foreach (string pill in new[] { "pill_on", "pill_off" }) {
			GameObject template = Build.Obj(pill, templates);
			Build.Add<MUIImage>(template).width = 0.2f;
			AssetManager.instance.AddAsset(template);
		}
		MUIList list = List(MUIListDirection.Horizontal, 400, 100, 3, "pill");
		int page = -1;
		list.MUIListPageChanged += p => page = p;
		Assert.Contains(list.GetComponentsInChildren<MUIImage>(), i => i.name.StartsWith("pill_on"));
		list.gameObject.SetActive(false);
		list.gameObject.SetActive(true);
		Transform filled = list.GetComponentsInChildren<MUIImage>().First(i => i.name.StartsWith("pill_on")).transform;
		Assert.Equal(-0.2f, filled.position.x, 3);

		Vector3 centre = ScreenPoint(list);
		Drag(centre, centre - new Vector3(200, 0, 0));
		Assert.Equal(1, page);
		Assert.Equal(0f, filled.position.x, 3);
		Host.Frames(300);
		Assert.InRange(list.GetDynamicElement(1).transform.position.x, -0.05f, 0.05f);

		// a page added later gets its pill when the page changes
		list.AddListElement(Build.Element("row3", null, 0, 0, 0, 400, 100));
		list.SetPage(3);
		Assert.Equal(4, list.GetComponentsInChildren<MUIImage>().Count(i => i.name.StartsWith("pill_")));
		Assert.Equal(0.3f, list.GetComponentsInChildren<MUIImage>().First(i => i.name.StartsWith("pill_on")).transform.position.x, 3);
	}

	[Fact]
	public void ListBoundsFollowTheWorldScaleOfTheirParent()
	{
		UiScene();
		GameObject parent = Build.Obj("scaled", null);
		MUIMultiBounds bounds = Build.Add<MUIMultiBounds>(Build.Obj("bounds", parent.transform));
		parent.transform.localScale = new Vector3(2, 2, 1);
		GameObject row = Build.Element("row", null, 0, 0, 0, 400, 100);
		bounds.AddBoundsObject(row);
		Host.Frame();
		Assert.Equal(row.collider.bounds.size.x, bounds.bounds.size.x, 3);

		// scaled to nothing and back again
		parent.transform.localScale = new Vector3(0, 2, 1);
		Host.Frame();
		parent.transform.localScale = new Vector3(2, 2, 1);
		Host.Frame();
		Assert.Equal(row.collider.bounds.size.x, bounds.bounds.size.x, 3);
	}

	// a row per entry, made from the data by each entry's Setup
	[Serializable]
	class TestRow : ListEntryData
	{
		public string label;
		protected override Transform CreateIfValid() { return Build.Element("row", null, 0, 0, 0, 400, 100).transform; }
		public override void Refresh(Transform t) { t.name = label; }
	}

	[Fact]
	public void AListFillsFromItsDataAndRefreshesItsRows()
	{
		const string path = "assets/json/test_list.json.txt.asset";
		var entries = JsonManager.ManagedEntriesDictionary[typeof(ManagedEntry)];
		try {
			entries[40001] = new TestRow { id = 40001, label = "first" };
			entries[40002] = new TestRow { id = 40002, label = "second" };
			JsonManager.JsonData[path] = new ListData { entries = new ManagedEntryRef[] { 40002, 40001 } };
			MUIList list = List(MUIListDirection.Vertical, 400, 300, 0);
			GameObject screen = list.gameObject;

			MUIListFiller.Fill(screen, path);
			Assert.Equal(new[] { "second", "first" }, Enumerable.Range(0, list.GetDynamicLength()).Select(i => list.GetDynamicElement(i).name));
			Assert.Equal(new[] { 40002, 40001 }, ((ManagedEntryRef[])list.customData).Select(r => r.id));

			((TestRow)entries[40001]).label = "renamed";
			ListEntryData.RefreshEntries(list);
			Assert.Equal("renamed", list.GetDynamicElement(1).name);
			MUIListFiller.Fill(screen, path);
			Assert.Equal(2, list.GetDynamicLength());
		} finally {
			entries.Remove(40001);
			entries.Remove(40002);
			JsonManager.JsonData.Remove(path);
		}
	}

	// ---------------- sliders ----------------

	[Fact]
	public void DraggingTheSensitivitySliderStoresItAndInputExUsesIt()
	{
		Desktop();
		MUISlider slider = null;
		UiScene(() => slider = Build.Element("slider", null, 0, 0, 0, 500, 150, typeof(MouseSensitivity)).GetComponent<MUISlider>());
		Vector3 centre = ScreenPoint(slider);
		Drag(centre, centre + new Vector3(125, 0, 0));
		Assert.Equal(0.75f, slider.GetScrollValue(), 3);
		float sensitivity = Mathf.Lerp(0.1f, 1f, 0.75f);
		Assert.Equal(sensitivity, PlayerPrefs.GetFloat("Mouse Sensitivity"), 3);
		Assert.Equal(sensitivity * sensitivity * 30, InputEx.mouseSensitivity, 3);

		InputEx.mouseSensitivity = 30;
		Build.Obj("input", null, typeof(InputEx));
		Assert.Equal(sensitivity * sensitivity * 30, InputEx.mouseSensitivity, 3);

		// a locked cursor moves by the sensitivity for each unit of "Mouse X"
		Screen.lockCursor = true;
		try {
			Host.Frame();
			float x = InputEx.mousePosition.x;
			Host.SetAxis("Mouse X", 1);
			Host.Frame();
			Assert.Equal(x + InputEx.mouseSensitivity, InputEx.mousePosition.x, 2);
		} finally { Screen.lockCursor = false; }
	}

	// ---------------- UI animation ----------------

	[Fact]
	public void AnAnimatorPlaysNamedClipsAndChainsTheNext()
	{
		MUIAnimator animator = null;
		Animation animation = null;
		UiScene(() => {
			GameObject go = Build.Obj("animated", null);
			animation = Build.Add<Animation>(go);
			animator = Build.Add<MUIAnimator>(go);
			foreach (string name in new[] { "Open", "Idle" }) {
				AnimationClip clip = new AnimationClip { name = name.ToLower() + "_clip" };
				clip.SetCurve("", typeof(Transform), "localScale.x", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)));
				animation.AddClip(clip, clip.name);
				animator.animationData.Add(new MUIAnimationData { name = name, animation = animation, animationClip = clip, nextClipName = name == "Open" ? "Idle" : null });
			}
		});
		animator.PlayAnim("OPEN");
		Assert.True(animator.IsPlaying("open"));
		Assert.True(animation.IsPlaying("open_clip"));
		Host.Frames(70);
		Assert.False(animator.IsPlaying("open"));
		Assert.True(animator.IsPlaying("idle"));
		animator.StopAnim("idle");
		Assert.False(animation.IsPlaying("idle_clip"));
	}

	// ---------------- dialogs ----------------

	// the dialog manager with the example's dialog templates
	static DialogManager Dialogs(Action build = null)
	{
		DialogManager dialogs = null;
		UiScene(() => {
			Transform templates = Build.Obj("DialogTemplates", null).transform;
			templates.gameObject.SetActive(false);
			dialogs = Build.Obj("DialogManager", null, typeof(DialogManager)).GetComponent<DialogManager>();
			dialogs.StatusDialogPrefab = Build.Dialog("StatusDialog", templates, false, false);
			dialogs.OneButtonDialogPrefab = Build.Dialog("OneButtonDialog", templates, true, false);
			dialogs.TwoButtonDialogPrefab = Build.Dialog("TwoButtonDialog", templates, true, true);
			dialogs.LoadingDialogPrefab = Build.Dialog("LoadingDialog", templates, false, false, true);
			if (build != null) build();
		});
		dialogs.Init();
		return dialogs;
	}

	static string Shown()
	{
		Host.Frame();
		return Program.Screen();
	}

	[Fact]
	public void AButtonClosesItsDialogAndRunsItsCallback()
	{
		DialogManager dialogs = Dialogs();
		string answer = null;
		dialogs.DoTwoButtonDialog("Leave the level?", "Quit", e => answer = "yes", "Yes", e => answer = "no", "No");
		string screen = Shown();
		Assert.Contains("title: Quit", screen);
		Assert.Contains("message: Leave the level?", screen);
		Assert.Contains("okbuttontext: Yes", screen);
		Assert.Contains("cancelbuttontext: No", screen);

		Assert.True(Click("cancel_button"));
		Assert.Equal("no", answer);
		Assert.False(dialogs.DialogActive());
		Assert.DoesNotContain("Leave the level?", Shown());
	}

	[Fact]
	public void ANewDialogHidesTheOpenOneAndClosingItReopensIt()
	{
		DialogManager dialogs = Dialogs();
		int ok = 0;
		dialogs.DoOneButtonDialog("First", "One", e => ok++);
		int status = dialogs.DoStatusDialog("Working");
		string screen = Shown();
		Assert.Contains("message: Working", screen);
		Assert.DoesNotContain("First", screen);

		dialogs.CloseDialog(status);
		Assert.Contains("message: First", Shown());
		dialogs.DoOneButtonDialog("Second", "Two");
		Assert.Contains("message: Second", Shown());
		Assert.True(Click("ok_button"));
		Assert.Equal(0, ok);
		Assert.Contains("message: First", Shown());
		Assert.True(Click("ok_button"));
		Assert.Equal(1, ok);
		Assert.False(dialogs.DialogActive());
	}

	[Fact]
	public void TheLoadingBarFollowsTheProgressSet()
	{
		DialogManager dialogs = Dialogs();
		int id = dialogs.DoLoadingDialog("Loading");
		Assert.Contains("message: Loading", Shown());
		dialogs.UpdateLoadingBar(id, 0.4f);
		Host.Frames(30);
		Assert.Equal(0.4f, dialogs.GetLoadingBarProgress(id), 3);
		dialogs.UpdateLoadingBar(id, -1f);
		Assert.Equal(0f, dialogs.GetLoadingBarProgress(id), 3);
		Assert.Equal(0f, dialogs.GetLoadingBarProgress(id + 1));

		// a dialog with an animation of its own, not a loading bar, opens as well
		Transform animated = Build.Dialog("AnimatedDialog", dialogs.transform, false, false);
		Build.Add<Animation>(animated.gameObject);
		animated.gameObject.SetActive(false);
		dialogs.DoDialog(animated, new Dictionary<string, object> { ["message"] = "Animated" });
		Assert.True(dialogs.DialogActive());
	}

	[Fact]
	public void NoticesCloseEachAfterItsTime()
	{
		NotificationManager notices = null;
		Transform notice = null;
		Dialogs(() => {
			notices = Build.Obj("Notices", null, typeof(NotificationManager)).GetComponent<NotificationManager>();
			notice = Build.Dialog("Notice", notices.transform, false, false);
			notice.gameObject.SetActive(false);
		});
		notices.DoDialog(notice, new Dictionary<string, object> { ["message"] = "Saved" });
		notices.DoDialog(notice, new Dictionary<string, object> { ["message"] = "Level unlocked" });
		Assert.Contains("message: Level unlocked", Shown());
		Host.Frames(115);
		Assert.Contains("message: Level unlocked", Shown());
		Host.Frames(10);
		Assert.Contains("message: Saved", Shown());
		Host.Frames(130);
		Assert.False(notices.DialogActive());
	}

	[Fact]
	public void TheDialogTesterSequenceRuns()
	{
		DialogManager dialogs = Dialogs(() => Build.Obj("DialogTester", null, typeof(DialogTester)));
		MasterObject.initialized = true;
		Assert.Contains("message: Status test", Shown());
		Host.Frames(185);
		string screen = Shown();
		Assert.Contains("okbuttontext: OKK", screen);
		Assert.Contains("cancelbuttontext: NOOO", screen);
		Assert.True(Click("cancel_button"));
		for (int i = 0; i < 7; i++) Assert.True(Click("ok_button"));
		Assert.False(dialogs.DialogActive());
		string output = log.ToString();
		Assert.Equal(1, output.Split("TwoButtonCancel").Length - 1);
		Assert.Equal(3, output.Split("TwoButtonOk").Length - 1);
		Assert.Equal(4, output.Split("OneButtonOk").Length - 1);
	}

	// ---------------- Android back ----------------

	[Fact]
	public void TheBackKeyClicksTheTopBackButton()
	{
		MUIButton screenBack = null;
		int screenBackClicks = 0;
		DialogManager dialogs = Dialogs(() => {
			screenBack = Build.Button(null, "ButtonBack");
			Build.Add<AndroidBackButton>(screenBack.gameObject);
		});
		screenBack.SetClickCallback(e => screenBackClicks++);
		string answer = null;
		dialogs.DoTwoButtonDialog("Buy?", "Store", e => answer = "ok", "OK", e => answer = "cancel", "Cancel");
		Host.Frame();

		foreach (int clicks in new[] { 0, 1 }) {
			Host.SetKey(KeyCode.Escape, true);
			Host.Frame();
			Host.SetKey(KeyCode.Escape, false);
			Host.Frame();
			Assert.Equal("cancel", answer);
			Assert.False(dialogs.DialogActive());
			Assert.Equal(clicks, screenBackClicks);
		}
	}

	// ---------------- debug menu ----------------

	static void DebugEntry(string label)
	{
		BitmapTextRenderer text = DebugMenu.instance.GetComponentsInChildren<BitmapTextRenderer>().First(t => t.text == label);
		text.transform.parent.GetComponent<MUIButton>().DoEvent(MUIEvent.Click);
		Host.Frame();
	}

	[Fact]
	public void TheDebugMenuShowsTheBuildAndRunsItsEntries()
	{
		Boot();
		Host.Frames(10);
		DebugMenu.instance.Init();
		DebugMenu.instance.GetComponentsInChildren<MUIButton>()[0].DoEvent(MUIEvent.Click);
		string screen = Shown();
		Assert.Contains("info: " + MasterObject.build.displayName + " " + MasterObject.build.bundleVersion + " " + MasterObject.build.AndroidBundleVersionCode, screen);
		Assert.Contains("info: Build\nSVN 44607\n" + DateTime.FromOADate(41218.612346).ToShortDateString(), screen);
		Assert.Contains("info: Language\n " + Application.systemLanguage, screen);

		int balance = Singleton<InventoryManager>.instance.GetBaseCurrency();
		DebugEntry("Add Currency");
		Assert.Equal(balance + 1000, Singleton<InventoryManager>.instance.GetBaseCurrency());
		DebugEntry("Save Now");
		SaveDataInterface.Initialize(Singleton<MasterObject>.instance.gameObject, false);
		Assert.Equal(balance + 1000, Singleton<InventoryManager>.instance.GetBaseCurrency());
		DebugEntry("Delete Save Data");
		Assert.Equal(balance, Singleton<InventoryManager>.instance.GetBaseCurrency());

		BundleManagerDebug bundleDebug = Singleton<MasterObject>.instance.GetComponent<BundleManagerDebug>();
		DebugEntry("Toggle Bundle Debug");
		Assert.True(bundleDebug.enabled);

		DebugEntry("Disable HUD");
		Assert.False(MUISystem.instance.camera.enabled);
		Assert.Equal(Camera.main.transform, ((SimpleFPSCounter)UnityEngine.Object.FindObjectOfType(typeof(SimpleFPSCounter))).transform.parent);

		GameObject menu = DebugMenu.instance.gameObject;
		DebugEntry("Disable Debug Menu");
		Assert.False(menu.activeSelf);
	}
}
