using System.Security.Cryptography;
using UnityEngine;

/// <summary>
/// Stores the build platform for use when the build target is not set. Ex: Editor. 
/// </summary>
public class BuildCurrent
{
    /// <summary>
    /// This stays Android until something assigns another platform.
    /// </summary>
    public static BuildPlatform platform = BuildPlatform.Android;
}
