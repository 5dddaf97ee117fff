/*
 * Pairs one string key with one string value, both publicly writable.
 */
using UnityEngine;

public class DataItem
{
     public DataItem(string key , string value)
    {
        Key = key;
        Value = value;
    }
    public string Key;
    public string Value;
}
