/*
 * Serializable root holding the array of progression level entries.
 */
using UnityEngine;

[System.Serializable]
public class ProgressionItemData {

	public ProgressionItemEntry[] entries;
}
