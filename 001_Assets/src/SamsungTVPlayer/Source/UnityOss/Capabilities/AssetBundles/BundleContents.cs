/*
 * A ScriptableObject holding a serializable list of Unity object references.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
public class BundleContents : ScriptableObject
{
    public List<UnityEngine.Object> assets = new List<UnityEngine.Object>();
}
