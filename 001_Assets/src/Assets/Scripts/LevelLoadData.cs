/*
 * Serializable records describing a scene load, optionally tied to an asset bundle; the progress
 * and download fields are public so other code can update them.
 */
using UnityEngine;

using System;
using System.IO;

[Serializable]
public class LevelLoadData {
	public string scene = string.Empty;
	public bool additive = false;
	public bool async = false;
	public float loadProgress = 0;

	public LevelLoadData(string scene, bool additive, bool async) {
		this.scene = scene;
		this.additive = additive;
		this.async = async;
	}

}


[Serializable]
public class LevelBundleLoadData : LevelLoadData {
	public BundleData bundleData;

	public LevelBundleLoadData(BundleData bundleData, string scene, bool additive, bool async) : base(scene, additive, async) {
		this.bundleData = bundleData;
	}

}

[Serializable]
public class BundleData {
	public string url = string.Empty;
	internal string filename = string.Empty;

	public float downloadProgress = 0;
	public bool isDownloaded = false;

	public BundleType bundleType;

	/// <summary>
	/// Drops the directory and extension, so "Levels/forest.unity" gives filename "forest" and url
	/// remoteBundleURL plus "forest.unity3d"; MasterObject.build must already be set.
	/// </summary>
	public BundleData(string path) {
		this.filename = Path.GetFileNameWithoutExtension(path);
		this.url = MasterObject.build.remoteBundleURL + filename  + ".unity3d";
 	}
}
