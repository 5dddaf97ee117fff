/*
 * Adds two buttons: one gives every renderer its own white-tinted material copy, and the other
 * points them all back at one shared material.
 */
using UnityEngine;

public class materialInstanceTest : MonoBehaviour {

    public Material mat = null;

    Renderer [] renderers = null;

    // Use this for initialization
	void Start () {
        // FindObjectsOfTypeAll also returns inactive and asset renderers; the list is gathered
        // once.
        renderers = (Renderer[])Resources.FindObjectsOfTypeAll(typeof(Renderer));
        GeneratedPlugin.DebugLog("renderers " + renderers.Length);
      
	}

    void OnGUI()
    {
        if (GUILayout.Button("set all to separate material"))
        {
            GeneratedPlugin.DebugLog("set all to material");
            foreach (Renderer r in renderers)
            {
                // Reading r.material creates a per-renderer instance.
                r.material.SetColor("_Color", Color.white);
            }
        }

        if (GUILayout.Button("set all to same material"))
        {
            GeneratedPlugin.DebugLog("set all to same material");
            foreach (Renderer r in renderers)
            {
                r.sharedMaterial = mat;
            }
        }
    }

}
