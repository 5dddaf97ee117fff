/*
 * Builds a debug overlay for builds that are not release builds. Start destroys it in release
 * builds. Init runs only once: it registers the two entry prefabs with the asset manager, fills
 * the list with build details and action buttons, and hides the list. Each entry is a copy of a
 * prefab, looked up by name, whose placeholders are filled from a replacement dictionary. The menu
 * button flips the list between shown and hidden.
 */
using System.Collections.Generic;
using UnityEngine;

public class DebugMenu : MonoBehaviour
{
    public static DebugMenu instance => Singleton<DebugMenu>.instance;

    private string infoPrefabName = "InfoDebugMenuEntry";
    public Transform infoPrefab = null;
    private string oneButtonPrefabName = "OneButtonDebugMenuEntry";
    public Transform oneButtonPrefab = null;

    /* Has DebugMenu been initialized */
    internal bool initialized = false;

    bool listEnabled;

    MUIList _list;
    MUIList list
    {
        get
        {
            // Cached after the first lookup, so the child search runs only while the field is
            // still null.
            if (_list == null)
            {
                _list = (MUIList)GetComponentInChildren(typeof(MUIList));
            }
            return _list;
        }
    }

    /* Local Reference to the menu button */
    MUIButton _button;
    MUIButton button
    {
        get
        {
            if (_button == null)
            {
                // Passing true includes inactive children, and the first button found becomes the
                // toggle.
                _button = (MUIButton)GetComponentsInChildren(typeof(MUIButton), true)[0];
            }
            return _button;
        }
    }

    public Transform AddInfoEntry(string info)
    {
        Dictionary<string, object> data = new Dictionary<string, object>
        {
            ["info"] = info
        };
        return AddDebugMenuEntry(infoPrefabName, data);
    }

    public Transform AddButtonEntry(string buttonName, MUICallback buttonCallback)
    {
        Dictionary<string, object> data = new Dictionary<string, object>
        {
            ["buttonName"] = buttonName,
            ["buttonCallback"] = new MUIButton.ButtonReplacementData(buttonCallback)
        };

        return AddDebugMenuEntry(oneButtonPrefabName, data);
    }

    public Transform AddDebugMenuEntry(string prefabName, Dictionary<string, object> data)
    {
        // Looks up the prefab by the name Init stored in the asset manager, or by the default name
        // if Init has not run.
        Transform tr = AssetManager.instance.GetAsset<Transform>(prefabName);
        if (tr == null)
        {
            GeneratedPlugin.DebugLogError("?");
        }

        // Each entry is a fresh copy placed at the prefab's own position and rotation.
        Transform debugButton = Instantiate(tr, tr.position, tr.rotation) as Transform;
        // Fills the copy's placeholders from data: the "info" key for info entries, or
        // "buttonName" and "buttonCallback" for button entries.
        Util.DoReplacements(debugButton, data);

        list.AddListElement(debugButton.gameObject);

        return debugButton;
    }

    public void Start()
    {
        // Only release mode removes the menu, and any other build mode keeps it.
        if (GeneratedBuildData.instance.type == BuildMode.release)
        {
            Destroy(gameObject);
        }
    }

    public void Init()
    {
        if (initialized)
        {
            return;
        }
        initialized = true;

        // Swaps the default names for the names under which the assigned prefabs were stored, so
        // AddDebugMenuEntry can find them.
        infoPrefabName = Util.GetNameAndPutInAssetManager(infoPrefab);
        oneButtonPrefabName = Util.GetNameAndPutInAssetManager(oneButtonPrefab);

        Util.SetActive(gameObject, true);

        // Set to true so that the ToggleList call below flips it to false, leaving the list hidden
        // until the button is pressed.
        listEnabled = true;
        InitList();
        ToggleList();

        button.SetClickCallback(ToggleListCallback);
    }

    private void ToggleListCallback(MUIElement element)
    {
        ToggleList();
    }

    internal void ToggleList()
    {
        listEnabled = !listEnabled;
        // Activates or deactivates the list and all of its children together.
        list.gameObject.SetActiveRecursively(listEnabled);
    }

    public virtual void InitList()
    {
        // The first info line joins the display name, bundle version and Android bundle version
        // code with spaces.
        string s = MasterObject.build.displayName + " " + MasterObject.build.bundleVersion;
        s += " " + MasterObject.build.AndroidBundleVersionCode;
        AddInfoEntry(s);

        // The build date is stored as an OLE Automation double and is turned back into a short
        // date for display.
        AddInfoEntry("Build\nSVN " + GeneratedBuildData.instance.svnRevision + "\n" + System.DateTime.FromOADate(GeneratedBuildData.instance.oaDate).ToShortDateString());
        AddInfoEntry("Language\n " + Application.systemLanguage);

        AddButtonEntry("Delete Save Data", DeleteSaveDataCallback);
        AddButtonEntry("Save Now", delegate (MUIElement e) { SaveDataInterface.Save(); });
        AddButtonEntry("Disable Debug Menu", DisableDebugMenuCallback);
        AddButtonEntry("Disable HUD", DisableHUDcallback);

        AddButtonEntry("Toggle Bundle Debug", ToggleBundleDebugCallback);
    }

    protected void Disable()
    {
        Util.SetActive(gameObject, false);
    }

    private void DeleteSaveDataCallback(MUIElement element)
    {
        // Reinitializes save data on the master object, with the flag set to true.
        SaveDataInterface.Initialize(MasterObject.instance.gameObject, true);
    }

    private void DisableDebugMenuCallback(MUIElement element)
    {
        Disable();
    }

    /// Disable the HUD for video taping
    private void DisableHUDcallback(MUIElement element)
    {
        // Turning off the UI camera hides every MUI element, and the FPS counter, if present, is
        // moved to another camera.
        MUISystem.instance.GetComponent<Camera>().enabled = false;
        SimpleFPSCounter fpsCam = MasterObject.instance.GetComponentInChildren<SimpleFPSCounter>();
        if (fpsCam != null)
        {
            fpsCam.AttachToCamera();
        }
    }

    private void ToggleBundleDebugCallback(MUIElement element)
    {
        // Does nothing if the master object has no BundleManagerDebug component.
        BundleManagerDebug bmd = MasterObject.instance.GetComponent<BundleManagerDebug>();
        if (bmd != null)
        {
            bmd.enabled = !bmd.enabled;
        }
    }
}
