/*
 * Describes one asset bundle, level or music file by name and holds the runtime state of its load.
 * The constructor chooses the BundleType, which decides the extension GetFilename adds. Only the
 * name-only constructor creates the containedAssets and assetNames lists that AddAsset appends to.
 * The loading code sets the flags and the streamer, asyncOperation and loadedBundle fields from
 * outside. LoadProgress and LoadPhase only read them, reporting a 0 to 1 value and a short phase
 * label.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BundleDescription
{
    /// <summary>
    /// The name of the bundle, minus any extensions.  
    /// These same name will be used when loading a bundle later. 
    /// </summary>
    public string name;

    // Runtime
    public AssetBundle loadedBundle;
    /// <summary>
    /// When loading is set, a null streamer makes LoadPhase report that the download has not
    /// started.
    /// </summary>
    public WWW streamer;
    public AsyncOperation asyncOperation;

    public BundleType type;
    /// <summary>
    /// When set, LoadProgress asks Application about the streamed level by name instead of reading
    /// the bundle fields.
    /// </summary>
    public bool levelFromPlayer = false;
    public bool cached = false;
    /// <summary>
    /// Together with cached, makes LoadProgress report 1 before any other check.
    /// </summary>
    public bool unloadAfterCaching = false; 
    public bool loading = false;
    public bool loadLevel = false;
    public bool levelLoaded;
    public bool loadError;
    public int loadPriority;
    public bool loadAsync;
    public bool loadAdditive;
    public int hackLoadFrameCount;
    public float HackLastLoadProgress;

    /// <summary>
    /// Paired with assetNames: index i in both lists refers to the same asset.
    /// </summary>
    public List<string> containedAssets;
    public List<string> assetNames;


    public BundleDescription(string name)
    {
        this.name = name;
        containedAssets = new List<string>();
        assetNames = new List<string>();
        loadedBundle = null;
        type = BundleType.Assets;
        loading = false;
    }

    /// <summary>
    /// Leaves containedAssets and assetNames null, so AddAsset on such an instance throws.
    /// </summary>
    public BundleDescription(string name, BundleType type)
    {
        this.name = name;
        loadedBundle = null;
        this.type = type;
        loading = false;
    }

    /// <summary>
    /// Only the extension of levelPath is used, and the path itself is not kept. "intro.mp3" gives
    /// Music, and any other ending gives Level. The check is case-sensitive, so "intro.MP3" gives
    /// Level.
    /// </summary>
    public BundleDescription(string levelName, string levelPath)
    {
        this.name = levelName;
        loadedBundle = null;
        if (levelPath.EndsWith(".mp3"))
        {
            type = BundleType.Music;
        }
        else
        {
            type = BundleType.Level;
        }
        loading = false;
    }

    public bool isLevel
    {
        get { return type == BundleType.Level; }
    }

    public float LoadProgress
    {
        get
        {
            float progress = 0;
            bool done = false;
            // Checked in this order: cached and unloaded, then level from player, then a loaded
            // bundle, then a load in flight.
            if (unloadAfterCaching && cached)
            {
                return 1;
            }
            else if (levelFromPlayer)
            {
                if (Application.CanStreamedLevelBeLoaded(name))
                {
                    // A synchronous load counts as done once the level can be loaded.
                    if (loadAsync)
                    {
                        if (asyncOperation != null)
                        {
                            if (asyncOperation.isDone)
                            {
                                done = true;
                            }
                            else
                            {
                                progress = asyncOperation.progress;
                            }
                        }
                    }
                    else
                    {
                        done = true;
                    }
                }
                else
                {
                    progress = Application.GetStreamProgressForLevel(name);
                }
            }
            else if (loadedBundle != null)
            {
                done = true;
            }
            else
            {
                if (streamer != null)
                {
                    progress = streamer.progress;
                }
                // If both are set, asyncOperation's progress replaces the streamer's value.
                if (asyncOperation != null)
                {
                    progress = asyncOperation.progress;
                }                        
            }
            // Only done reaches 1. For example, streamer.progress 1.0 while loadedBundle is still
            // null gives 0.99.
            if (done)
            {
                progress = 1f;
            }
            else
            {
                // .99f = 100% is not hit until level is fully loaded,
                //  while this is still active.
                if (progress > 0.99f)
                {
                    progress = 0.99f;
                }
            }
            return progress;
        }
    }
    public string LoadPhase
    {
        get
        {
            // Checked first, so an error hides every other state.
            if (loadError)
            {
                return "Error";
            }
            // While loading is set, only streamer decides the phase and loadedBundle is not looked
            // at.
            if (loading)
            {
                // Haven't started the load yet.
                if (streamer==null)
                    return "B.Waiting";
                // Background loading.
                return "B.Loading";
            }
            else if(loadedBundle == null)
            {
                return "Unloaded";
            }
            // With the bundle loaded, a non-null asyncOperation means the level is loading;
            // otherwise levelLoaded tells finished from not yet started.
            if (loadLevel)
            {
                if (asyncOperation == null)
                {
                    if (levelLoaded)
                    {
                        return "L.Loaded";
                    }
                    return "L.Waiting";
                }
                return "L.Loading";
            }
            return "B.Loaded";
        }
    }
    public void AddAsset(string assetPath, string assetName)
    {
        // Adds to both lists so their indices stay paired; a null list throws.
        containedAssets.Add(assetPath);
        assetNames.Add(assetName);
    }

    internal string GetFilename()
    {
        string filename = name;
        // For example, "forest" with type Level gives "forest.unity3d". Other types leave the name
        // unchanged.
        switch (type)
        {
            case BundleType.Assets:
                filename += ".assetbundle";
                break;
            case BundleType.Level:
                filename += ".unity3d";
                break;
            case BundleType.Music:
                filename += ".mp3";
                break;
            default:
                break;
        }
        return filename;
    }
}
