using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// Helpers that build scene objects in code, as a Unity scene would hold them (blank placeholder art).
public static class Build
{
	public const int HudLayer = 8;

	public static GameObject Obj(string name, Transform parent, params Type[] components)
	{
		GameObject go = new GameObject(name);
		if (parent != null) {
			go.transform.parent = parent;
			go.layer = parent.gameObject.layer;
		}
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	public static T Add<T>(GameObject go) where T : Component
	{
		return (T)go.AddComponent(typeof(T));
	}

	// a child that holds a UI element of the Hud layer, at a UI position (pixels from the screen's centre)
	public static GameObject Element(string name, Transform parent, float x, float y, float z, float w, float h, params Type[] components)
	{
		GameObject go = Obj(name, parent);
		go.layer = HudLayer;
		go.transform.position = new Vector3(x, y, z) * MUISystem.UI_WORLD_SCALE;
		BoxCollider box = Add<BoxCollider>(go);
		box.size = new Vector3(w, h, 10f) * MUISystem.UI_WORLD_SCALE;
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	public static BitmapTextRenderer Text(Transform parent, string name, string replacementKey = null, string text = "")
	{
		GameObject go = Obj(name, parent);
		go.layer = HudLayer;
		BitmapTextRenderer t = Add<BitmapTextRenderer>(go);
		t.fontStyle = "Default";
		t.replacementKey = replacementKey;
		t.text = text;
		return t;
	}

	public static int buttonSlot;	// Scenes.Boot starts it again, so every boot lays the buttons out alike
	static MUISimpleButtonStyle buttonStyle;

	// a button at its own place on the screen, so a click at its centre reaches it: an image of 90x60 that shows the
	// skin of its state, its collider fitted to the image
	public static MUIButton Button(Transform parent, string name, string replacementKey = null, float z = 0f)
	{
		int slot = buttonSlot++;
		GameObject go = Element(name, parent, -400 + 100 * (slot % 9), 280 - 70 * ((slot / 9) % 9), z, 90, 60, typeof(MUISimpleButton));
		MUISimpleButton b = go.GetComponent<MUISimpleButton>();
		b.muiimage = go.GetComponent<MUIImage>();
		b.muiimage.width = 90 * MUISystem.UI_WORLD_SCALE;
		b.muiimage.height = 60 * MUISystem.UI_WORLD_SCALE;
		if (buttonStyle == null) buttonStyle = ButtonStyle();
		b.simpleButtonStyle = buttonStyle;
		b.replacementKey = replacementKey;
		return b;
	}

	// the buttons' skin: a sprite per state (Normal, Hover, ... ToggledOnDisabled) of one blank 256x256 atlas
	static MUISimpleButtonStyle ButtonStyle()
	{
		Texture2D atlas = new Texture2D(256, 256) { name = "buttons" };
		MUIAtlasData atlasData = (MUIAtlasData)ScriptableObject.CreateInstance(typeof(MUIAtlasData));
		MUISimpleButtonStyle style = (MUISimpleButtonStyle)ScriptableObject.CreateInstance(typeof(MUISimpleButtonStyle));
		var sprites = new List<MUIAtlasData.SpriteRect>();
		foreach (FieldInfo f in typeof(MUISimpleButtonStyle).GetFields()) {
			MUITextureAsset skin = (MUITextureAsset)ScriptableObject.CreateInstance(typeof(MUITextureAsset));
			skin.name = "button_" + f.Name;
			skin.texture = atlas;
			skin.isUsingAtlas = true;
			skin.atlasData = atlasData;
			sprites.Add(new MUIAtlasData.SpriteRect { name = skin.name, rect = new Rect(sprites.Count % 2 * 128, sprites.Count / 2 * 64, 128, 64) });
			f.SetValue(style, skin);
		}
		atlasData.sprites = sprites.ToArray();
		return style;
	}

	// a screen: its script on an object of that name, with a child for each button, text and object field it holds
	public static T Screen<T>(Transform parent) where T : Component
	{
		GameObject go = Obj(typeof(T).Name, parent);
		go.layer = HudLayer;
		T screen = Add<T>(go);
		foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)) {
			object value = null;
			if (typeof(MUIButton).IsAssignableFrom(f.FieldType)) {
				value = Button(go.transform, f.Name);
				if (f.Name == "ButtonBack") Add<AndroidBackButton>(((MUIButton)value).gameObject);
			} else if (f.FieldType == typeof(BitmapTextRenderer)) value = Text(go.transform, f.Name);
			else if (f.FieldType == typeof(GameObject)) value = Obj(f.Name, go.transform);
			else if (typeof(SliderBase).IsAssignableFrom(f.FieldType)) value = Element(f.Name, go.transform, 0, -200 + 100 * (f.Name.Length % 3), 0, 500, 150, f.FieldType).GetComponent(f.FieldType);
			if (value != null) f.SetValue(screen, value);
		}
		return screen;
	}

	public static AudioClip Clip(string name, float seconds)
	{
		return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false, false);
	}

	// a dialog template: a blocker over the screen, its texts and its buttons (named as the dialog code replaces them)
	public static Transform Dialog(string name, Transform parent, bool buttons, bool twoButtons, bool loadingBar = false)
	{
		GameObject go = Obj(name, parent);
		go.layer = HudLayer;
		Element("blocker", go.transform, 0, 0, -10, 960, 640, typeof(MUIElement));
		Text(go.transform, "title", "title");
		BitmapTextRenderer message = Text(go.transform, "message", "message");
		message.maxWidth = 600 * MUISystem.UI_WORLD_SCALE;
		message.AllowWordWrap = true;
		MUIButton back = null;
		if (buttons) {
			back = Button(go.transform, "ok_button", "ok_button", -20);
			Text(go.transform, "okbuttontext", "okbuttontext", "OK");
		}
		if (twoButtons) {
			back = Button(go.transform, "cancel_button", "cancel_button", -20);
			Text(go.transform, "cancelbuttontext", "cancelbuttontext", "Cancel");
		}
		if (back != null) Add<AndroidBackButton>(back.gameObject);
		if (loadingBar) {
			GameObject bar = Obj("loading_bar", go.transform, typeof(Animation), typeof(Replaceable));
			bar.GetComponent<Replaceable>().replacementKey = "loading_bar";
			AnimationClip clip = new AnimationClip { name = "LoadingBar" };
			clip.SetCurve("", typeof(Transform), "localScale.x", new AnimationCurve(new Keyframe(0, 0), new Keyframe(2, 1)));
			bar.GetComponent<Animation>().AddClip(clip, "LoadingBar");
		}
		return go.transform;
	}
}
