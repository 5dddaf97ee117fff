using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The scene helpers, the system tools (SystemIdentifier, QualityMonitor, MemoryFuncs) and the asset bookkeeping.
public class SystemTests : GameTest
{
	// a restart of the game: SystemIdentifier's static memory of the override forgotten
	class RestartedIdentifier : SystemIdentifier
	{
		public static void Forget() { hasCheckedGraphicsOverride = false; }
	}

	class FloatNear : IEqualityComparer<float>
	{
		public bool Equals(float a, float b) { return Mathf.Abs(a - b) < 1e-4f; }
		public int GetHashCode(float f) { return 0; }
	}

	static MeshRenderer Renderer(string name)
	{
		MeshRenderer r = Build.Add<MeshRenderer>(new GameObject(name));
		r.sharedMaterial = new Material(Shader.Find("Diffuse"));
		return r;
	}

	static Texture2D Texture(string name, int size, TextureFormat format, Color c)
	{
		Texture2D t = new Texture2D(size, size, format, true) { name = name };
		Color[] pixels = new Color[size * size];
		for (int i = 0; i < pixels.Length; i++) pixels[i] = c;
		t.SetPixels(pixels);
		return t;
	}

	[Fact]
	public void FilterWidthTextureHoldsEachMipsCoverageAndIsGlobal()
	{
		Texture2D tex = CreateFilterWidthTexture.CreateTexture();
		Assert.Equal(512, tex.width);
		Assert.Equal(10, tex.mipmapCount);
		for (int mip = 0; mip < 10; mip++) {
			Color[] level = tex.GetPixels(mip);
			Assert.Equal((512 >> mip) * (512 >> mip), level.Length);
			Assert.Equal(16 * (9 - mip) / 255f, level[level.Length - 1].a, 3);
		}
		Assert.Equal(FilterMode.Trilinear, tex.filterMode);
		var globals = (Dictionary<string, object>)typeof(Shader).GetField("s_globals", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		Assert.Same(tex, globals["_FILTER_WIDTH_TEX"]);
	}

	[Fact]
	public void HybridSignedDistanceCopiesTheFieldAndBuildsItsControlTexture()
	{
		Texture2D field = Texture("sdf", 128, TextureFormat.RGBA32, new Color(0.2f, 0.4f, 0.6f, 0.8f));
		Texture2D normal = Texture("normal", 128, TextureFormat.RGBA32, new Color(0, 0, 0, 1));
		MeshRenderer r = Renderer("Sign");
		CreateHybridSignedDistanceTexture h = Build.Add<CreateHybridSignedDistanceTexture>(r.gameObject);
		h.signedDistanceTexture = field;
		h.normalMippedTexture = normal;
		Host.Frame();

		Assert.Equal(field.GetPixels(0), normal.GetPixels(0));
		Texture2D control = (Texture2D)r.material.GetTexture("_ControlTex");
		Assert.Same(normal, r.material.GetTexture("_MainTex"));
		Assert.Equal(1f, control.GetPixels(0)[0].a);
		Assert.Equal(0f, control.GetPixels(1)[0].a);
		Assert.Equal(0f, control.GetPixels(7)[0].a);

		// a smaller field has fewer mip levels, each of them set
		h.signedDistanceTexture = Texture("sdf64", 64, TextureFormat.RGBA32, new Color(0.2f, 0.4f, 0.6f, 0.8f));
		h.normalMippedTexture = Texture("normal64", 64, TextureFormat.RGBA32, new Color(0, 0, 0, 1));
		h.SendMessage("Start");
		control = (Texture2D)r.material.GetTexture("_ControlTex");
		Assert.Equal(64, control.width);
		Assert.Equal(0f, control.GetPixels(control.mipmapCount - 1)[0].a);
	}

	[Fact]
	public void RuntimeCubemapKeepsTheMipLevelInEachFacesAlpha()
	{
		Cubemap cube = new Cubemap(128, TextureFormat.RGBA32, true);
		GameObject go = new GameObject("Sky");
		go.SetActive(false);
		RuntimeCubemapCreator c = go.AddComponent<RuntimeCubemapCreator>();
		c.cubeToConvert = cube;
		c.testMat = new Material(Shader.Find("Specular"));
		go.SetActive(true);
		for (int face = 0; face < 6; face++)
			for (int level = 0; level < 8; level++)
				Assert.Equal(level * 16 / 255f, cube.GetPixels((CubemapFace)face, level)[0].a, 3);
		Host.Frames(30);
		Assert.Equal(0.5f, c.testMat.GetFloat("_SpecPower"), 3);
	}

	[Fact]
	public void WaterLightSunAndSorterFollowTimeDistanceAndPath()
	{
		MeshRenderer water = Renderer("Water");
		WaterScroller scroller = Build.Add<WaterScroller>(water.gameObject);
		scroller.scrollU1 = 0.25f; scroller.scrollV1 = 0.5f; scroller.scrollU2 = -0.1f; scroller.scrollV2 = 0.75f;
		Host.Frames(150);
		Vector2 one = water.material.GetTextureOffset("_BumpMap"), two = water.material.GetTextureOffset("_BumpMap2");
		Assert.Equal(new[] { 0.625f, 0.25f, -0.25f, 0.875f }, new[] { one.x, one.y, two.x, two.y }, new FloatNear());

		GameObject cam = Build.Obj("Main Camera", null, typeof(Camera));
		cam.tag = "MainCamera";
		Light lamp = Build.Add<Light>(new GameObject("Lamp"));
		lamp.intensity = 2f;
		Build.Add<LightDiminisher>(lamp.gameObject);
		SunController sun = Build.Add<SunController>(lamp.gameObject);
		sun.forwardShadowStrength = 0.3f;
		Host.Frame();
		Assert.Equal(2f, lamp.intensity);
		cam.transform.position = new Vector3(0, 0, 25);
		Host.Frame();
		Assert.Equal(1f, lamp.intensity, 4);
		cam.transform.position = new Vector3(0, 40, 0);
		Host.Frame();
		Assert.False(lamp.enabled);
		cam.transform.position = Vector3.zero;
		Host.Frame();
		Assert.True(lamp.enabled);
		Assert.Equal(2f, lamp.intensity);

		lamp.shadowStrength = 0.9f;
		sun.SendMessage("UpdateShadowStrength");
		Assert.Equal(0.3f, lamp.shadowStrength);
		cam.camera.renderingPath = RenderingPath.DeferredLighting;
		sun.SendMessage("UpdateShadowStrength");
		Assert.Equal(1f, lamp.shadowStrength);

		MeshRenderer glass = Renderer("Glass");
		glass.gameObject.SetActive(false);
		glass.gameObject.AddComponent<MaterialSorter>().renderQueue = 3005;
		glass.gameObject.SetActive(true);
		Assert.Equal(3005, glass.material.renderQueue);
	}

	[Fact]
	public void SystemIdentifierLogsTheDeviceAndKeepsTheQualityChoice()
	{
		SystemIdentifier id = Build.Add<SystemIdentifier>(new GameObject("MasterObject"));
		RestartedIdentifier.Forget();
		id.LogSystemInfo();
		Assert.Contains("SystemInfo.processorCount " + SystemInfo.processorCount, log.ToString());
		Assert.False(id.IsLowEndGraphicsDevice());
		Assert.False(id.IsLowMemoryDevice());
		id.SetupShaderLOD();
		Assert.Equal(int.MaxValue, Shader.globalMaximumLOD);

		SystemIdentifier.ToggleQualityLevel();
		Assert.Equal(0, PlayerPrefs.GetInt("HIGH_END_GRAPHICS_OVERRIDE"));
		Assert.True(id.IsLowEndGraphicsDevice());

		Host.Reset();
		Host.persistentDataPath = saveFolder;
		RestartedIdentifier.Forget();
		id = Build.Add<SystemIdentifier>(new GameObject("MasterObject"));
		Assert.True(id.IsLowEndGraphicsDevice());
		SystemIdentifier.ToggleQualityLevel();
		Assert.Equal(1, PlayerPrefs.GetInt("HIGH_END_GRAPHICS_OVERRIDE"));
		Assert.False(id.IsLowEndGraphicsDevice());
		RestartedIdentifier.Forget();
	}

	[Fact]
	public void QualityMonitorMeasuresFramesPerSecondEveryHalfSecond()
	{
		QualityMonitor qm = Build.Add<QualityMonitor>(new GameObject("MasterObject"));
		Host.Frame();
		float start = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup - start < 0.4f) { Thread.Sleep(20); Host.Frame(); }
		Assert.Equal(0f, qm.fps);
		while (Time.realtimeSinceStartup - start < 0.7f) { Thread.Sleep(20); Host.Frame(); }
		Assert.InRange(qm.fps, 10f, 60f);
	}

	[Fact]
	public void TextureSizeFollowsFormatAndMips()
	{
		Assert.Equal(512 * 512 / 2f, MemoryFuncs.GetTextureSize(TextureFormat.PVRTC_RGB4, 512, 512, 1));
		Assert.Equal(512 * 512 / 2f, MemoryFuncs.GetTextureSize(TextureFormat.PVRTC_RGBA4, 512, 512, 1));
		Assert.Equal(4f * (64 * 64 + 32 * 32 + 16 * 16 + 8 * 8 + 4 * 4 + 2 * 2 + 1 + 1), MemoryFuncs.GetTextureSize(TextureFormat.RGBA32, 64, 64, 8));
		Assert.Equal(3f * (4 * 2 + 2 * 1 + 1 * 1), MemoryFuncs.GetTextureSize(TextureFormat.RGB24, 4, 2, 3));
		Assert.Equal(0f, MemoryFuncs.GetTextureSize(TextureFormat.RGBA4444, 4, 4, 1));
		Assert.Contains("Unknown Texture Format", log.ToString());
	}

	// a line of the memory report: "<label> <MB>"
	float Reported(string label)
	{
		string text = log.ToString();
		int at = text.LastIndexOf("\n" + label + " ");
		Assert.True(at >= 0, label);
		string rest = text.Substring(at + label.Length + 2);
		return float.Parse(rest.Substring(0, rest.IndexOf('\n')), System.Globalization.CultureInfo.InvariantCulture);
	}

	[Fact]
	public void MemoryReportsSortTexturesByCategoryWithTheBuildsSizes()
	{
		MemoryFuncs.MemoryCheckBuildAndroid();
		Assert.Equal(1.125f, Reported("\tui Objects"));
		Assert.Equal(0.125f, Reported("\t\tfont Objects"));
		Assert.Equal(1f, Reported("\tenvironment Objects"));
		Assert.Equal(0.75f, Reported("\t\tlightmap Objects"));
		Assert.Equal(0.5f, Reported("\tcharacter Objects"));
		Assert.Equal(0.0625f, Reported("\tfx Objects"));
		Assert.Equal(1.51f, Reported("\tmisc Objects"), 4);

		// loaded textures: a known one by the build's size, others by their format and mips
		Texture("main_menu", 4, TextureFormat.RGBA32, Color.white);
		Texture("blank", 512, TextureFormat.PVRTC_RGB4, Color.white);
		new Cubemap(64, TextureFormat.RGB24, true) { name = "sky" };
		MemoryFuncs.MemoryCheckAndroid();
		Assert.Equal(1f, Reported("\t\tui Textures"));
		float blank = MemoryFuncs.GetTextureSize(TextureFormat.PVRTC_RGB4, 512, 512, 10) / 1048576f;
		float sky = 6 * MemoryFuncs.GetTextureSize(TextureFormat.RGB24, 64, 64, 7) / 1048576f;
		Assert.Equal(blank + sky, Reported("\tmisc Textures"), 5);
		Assert.Equal(blank, Reported("\t\tblank"), 5);
		Assert.Equal(sky, Reported("\t\tsky"), 5);
	}

	[Fact]
	public void MemoryStatsCountObjectsAgainstABaseline()
	{
		new GameObject("Kept");
		MemoryFuncs.DoMemoryStats(true);
		Assert.False(MemoryFuncs.DoMemoryStats(false));
		new GameObject("Leak");
		Texture("leak", 16, TextureFormat.RGBA32, Color.white);
		Assert.True(MemoryFuncs.DoMemoryStats(false));
		Assert.Contains("UnityEngine.GameObject mismatch 1", log.ToString());
		Assert.Contains("UnityEngine.Texture mismatches\nleak", log.ToString());
		Assert.Contains("\nleak " + (16 * 16 + 8 * 8 + 4 * 4 + 2 * 2 + 1) * 4 / 1048576f, log.ToString());
	}

	[Fact]
	public void ResourceReferencerRegistersAssetsByName()
	{
		GameObject template = Build.Obj("OneShot", null, typeof(AudioSource), typeof(PooledAudioOneShot));
		AudioClip clip = Build.Clip("assets_test_clip", 2f);
		Build.Obj("ResourceReferencer", null, typeof(ResourceReferencer)).GetComponent<ResourceReferencer>().allAssets = new Object[] { template, clip };
		Assert.Null(AssetManager.instance.GetAsset<AudioClip>("assets_test_clip", false));
		Host.Frame();
		Assert.Same(clip, AssetManager.instance.GetAsset<AudioClip>("assets_test_clip"));
		Assert.Same(template.GetComponent<PooledAudioOneShot>(), AssetManager.instance.GetAsset<PooledAudioOneShot>("OneShot"));
		Assert.Null(AssetManager.instance.GetAsset<Texture2D>("assets_test_clip"));
		Assert.Contains("AssetManager has no Texture2D named assets_test_clip", log.ToString());
	}

	[Fact]
	public void BundlesReportProgressPhaseAndUrl()
	{
		BundleDescription bundle = new BundleDescription("Level2", "Assets/Levels/Level2.unity");
		Assert.Equal(0f, bundle.LoadProgress);
		Assert.Equal("Unloaded", bundle.LoadPhase);
		bundle.loading = true;
		Assert.Equal("B.Waiting", bundle.LoadPhase);
		bundle.loadError = true;
		Assert.Equal("Error", bundle.LoadPhase);

		Host.RegisterScene("Level2", () => { });
		BundleDescription fromPlayer = new BundleDescription("Level2", "Assets/Levels/Level2.unity") { levelFromPlayer = true, loadAsync = true };
		fromPlayer.asyncOperation = Application.LoadLevelAsync("Level2");
		Assert.Equal(0f, fromPlayer.LoadProgress);
		Host.Frame();
		Assert.Equal(1f, fromPlayer.LoadProgress);
		Assert.Equal(1f, new BundleDescription("Music", "Assets/Music/Theme.mp3") { unloadAfterCaching = true, cached = true }.LoadProgress);

		BundleData data = new BundleData("Assets/Levels/Level2.unity");
		Assert.Equal(MasterObject.build.remoteBundleURL + "Level2.unity3d", data.url);
	}
}
