using UnityEngine;

/*
Base of the managers that keep save data: SaveDataInterface calls Init, AddDefaults, (the saved values laid over), Load,
and Save before it writes. Values live in SaveGameDefaults.dictionary under "<ClassName>_<key>", in their own types.
*/
public class Saveable : MonoBehaviour
{
	public virtual void Init()
	{
	}
	
	public virtual void AddDefaults()
	{
	}
	
	public virtual void Save()
	{
	}
	
	public virtual void Load()
	{
	}
	
	string DictionaryKey(string key)
	{
		return GetType().Name + "_" + key;
	}
	
	protected void AddDictionaryValue(string key, object value)
	{
		SaveDataInterface.Add(DictionaryKey(key), value);
	}
	
	protected void SetDictionaryValue(string key, object value)
	{
		SaveDataInterface.Set(DictionaryKey(key), value);
	}
	
	protected object GetDictionaryValue(string key)
	{
		return SaveDataInterface.Get(DictionaryKey(key));
	}
}
