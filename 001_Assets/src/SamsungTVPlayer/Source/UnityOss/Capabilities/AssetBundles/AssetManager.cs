using System;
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
    public AssetStorageEntry(UnityEngine.Object oIn) { o = oIn; type = oIn.GetType().ToString(); }

    public static implicit operator UnityEngine.Object(AssetStorageEntry amse)
    {
        return amse.o;
    }
    public static implicit operator AssetStorageEntry(UnityEngine.Object o)
    {
        return new AssetStorageEntry(o);
    }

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
    internal UnityEngine.Object o;

    public AssetStorageEntryUnlinked() { }
    public AssetStorageEntryUnlinked(UnityEngine.Object oIn) { o = oIn; }
    public UnityEngine.Object GetObject()
    {
        return o;
    }
    public static implicit operator UnityEngine.Object(AssetStorageEntryUnlinked amse)
    {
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
