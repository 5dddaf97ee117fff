/*
 * Wraps Unity object references in serializable entries and keeps one shared registry that looks
 * objects up by name and requested type. Both entry classes convert implicitly to and from
 * UnityEngine.Object, so a caller can pass either the entry or the object. AssetManager is created
 * lazily on first access. GetAsset can only find objects that AddAsset has registered, and one
 * name may hold several objects of different types.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using UnityEngine;


// Used to shelter references to unity objects, as storing references in scripting objects is
// no longer supported.
[Serializable]
public class AssetStorageEntry
{
    [SerializeField]
    internal UnityEngine.Object o;
    public string type;

    public AssetStorageEntry() { }
    /// <summary>
    /// A null oIn throws here because GetType is called on it; the parameterless constructor leaves
    /// both fields unset.
    /// </summary>
    public AssetStorageEntry(UnityEngine.Object oIn) { o = oIn; type = oIn.GetType().ToString(); }

    public static implicit operator UnityEngine.Object(AssetStorageEntry amse)
    {
        return amse.o;
    }
    /// <summary>
    /// Goes through the constructor, so converting a null object throws rather than giving an empty
    /// entry.
    /// </summary>
    public static implicit operator AssetStorageEntry(UnityEngine.Object o)
    {
        return new AssetStorageEntry(o);
    }

    /// <summary>
    /// The setter discards what is assigned, so a guid written here is never stored.
    /// </summary>
    public string guid
    {
        get
        {
            return string.Empty;
        }
        set
        {
        }
    }
}

[Serializable]
public class AssetStorageEntryUnlinked
{
    public string guid;
    public string type;
    /// <summary>
    /// Without SerializeField this internal field is not serialized by Unity, so only guid and type
    /// persist.
    /// </summary>
    internal UnityEngine.Object o;

    public AssetStorageEntryUnlinked() { }
    /// <summary>
    /// Only o is set; guid and type stay null.
    /// </summary>
    public AssetStorageEntryUnlinked(UnityEngine.Object oIn) { o = oIn; }
    public UnityEngine.Object GetObject()
    {
        return o;
    }
    public static implicit operator UnityEngine.Object(AssetStorageEntryUnlinked amse)
    {
        // Logs on every conversion but still returns the object.
        GeneratedPlugin.DebugLogError("AssetStorageEntryUnlinked should only be used in editor");
        return amse.o;
    }
    public static implicit operator AssetStorageEntryUnlinked(UnityEngine.Object o)
    {
        return new AssetStorageEntryUnlinked(o);
    }
}


public class AssetManagerResource : ScriptableObject
{
    public UnityEngine.Object obj;
}

// Assets by name: ResourceReferencer registers them, the data (AssetManagerRef) names them.
public class AssetManager
{
    static AssetManager _instance;
    public static AssetManager instance
    {
        get
        {
            // No locking, so the first access is expected from a single thread.
            if (_instance == null)
            {
                _instance = new AssetManager();
            }
            return _instance;
        }
    }

    // several assets may share a name (a prefab and its texture): GetAsset picks by type
    Dictionary<string, List<UnityEngine.Object>> assets = new Dictionary<string, List<UnityEngine.Object>>();

    /// <summary>
    /// Keyed by o.name at the time of the call, and renaming the object later does not move it. The
    /// same object is added once per name, and different objects with one name build up in
    /// insertion order. A null o throws.
    /// </summary>
    public void AddAsset(UnityEngine.Object o)
    {
        List<UnityEngine.Object> named;
        if (!assets.TryGetValue(o.name, out named))
        {
            named = new List<UnityEngine.Object>();
            assets[o.name] = named;
        }
        if (!named.Contains(o))
        {
            named.Add(o);
        }
    }

    // the asset of that name as T: itself, a GameObject's component, or a component's GameObject
    public T GetAsset<T>(string name, bool logIfMissing = true) where T : UnityEngine.Object
    {
        List<UnityEngine.Object> named;
        if (name != null && assets.TryGetValue(name, out named))
        {
            // The first matching entry in insertion order wins. For example, if "Hero" holds a
            // Texture2D and then a GameObject with a Renderer, GetAsset<Renderer> skips the
            // texture, because go is null for it, and returns the Renderer.
            foreach (UnityEngine.Object o in named)
            {
                // Unity's overloaded == treats destroyed objects as null, so they are skipped here
                // but stay in the list.
                if (o == null)
                {
                    continue;
                }
                if (o is T)
                {
                    return (T)o;
                }
                GameObject go = o is Component ? ((Component)o).gameObject : o as GameObject;
                if (go == null)
                {
                    continue;
                }
                // Asking for a GameObject with a Component registered returns the component's
                // owner.
                if (typeof(T) == typeof(GameObject))
                {
                    return go as T;
                }
                // Any other non-Component T cannot be matched through go, so the loop moves on.
                if (typeof(Component).IsAssignableFrom(typeof(T)))
                {
                    Component c = go.GetComponent(typeof(T));
                    if (c != null)
                    {
                        return c as T;
                    }
                }
            }
        }
        // Reached for a null name, an unknown name or no match. Pass false to probe without
        // logging.
        if (logIfMissing)
        {
            GeneratedPlugin.DebugLogError("AssetManager has no " + typeof(T).Name + " named " + name);
        }
        return null;
    }
}
