/*
 * Marker attribute carrying no data that may be applied more than once to fields, properties,
 * methods, constructors and classes.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Class, AllowMultiple = true)]
public class LockedInEditor : Attribute
{
    public LockedInEditor() { }
}
