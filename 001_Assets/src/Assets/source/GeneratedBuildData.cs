/*
 * Holds build settings: the build reference, mode, revision number and OLE Automation build date.
 * The accessor loads the asset from Resources and falls back to an empty instance with an error
 * log.
 */
using UnityEngine;
using System;

[Serializable]
public class GeneratedBuildData : ScriptableObject
{
    public ManagedEntryRef build;
    /// <summary>
    /// Defaults to release, so the fallback instance makes DebugMenu destroy itself.
    /// </summary>
    public BuildMode type = BuildMode.release;
    public int svnRevision;
    public double oaDate;

    private const string assetName = @"GeneratedBuildData";
    const string path = @"Assets/template/Resources/GeneratedBuildData.asset";

    static GeneratedBuildData _instance;

    public static GeneratedBuildData instance
    {
        get
        {
            // Reloaded on every access, and the static field is overwritten instead of checked
            // first.
            _instance = Util.ResourcesLoad(assetName, typeof(GeneratedBuildData)) as GeneratedBuildData;
            if (_instance == null)
            {
                _instance = ScriptableObject.CreateInstance(typeof(GeneratedBuildData)) as GeneratedBuildData;
                GeneratedPlugin.DebugLogError("No GeneratedBuildData!, are you using the build manager to make builds");
            }

            return _instance;
        }
    }
}
