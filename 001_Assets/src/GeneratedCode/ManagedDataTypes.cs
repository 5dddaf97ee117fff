/*
 * Declares the serializable record types behind the game's editable data sets, plus a little
 * runtime logic that works on them. Many records derive from ManagedEntry and carry an int id.
 * Other records point at them through ManagedEntryRef, which holds only that id and is resolved
 * through JsonManager.ManagedEntriesDictionary under the typeof(ManagedEntry) key. Each data set
 * is a class holding an entries array or a handful of settings, and each has a ScriptableObject
 * wrapper that pairs it with a path string. ListEntryData builds and refreshes UI list rows from
 * those records, and LocalizedStringEntry picks a per-language field by reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

[Serializable]
public class BucketData
{
	[DefaultNameField]public string Name;
	public int[] buckets;
}
[Serializable]
public class CategoryBucketData
{
	public string Abbreviation;
	public BucketData bucketData;
}
[Serializable]
public class AnalyticsSettingsData
{
	public int sessionIdleTimeLimit;
	public CategoryBucketData[] categoryBuckets;
	public BucketData[] buckets;
}
[Serializable]
public class AssetStorageData
{
	public AssetStorageEntry[] entries;
}
[Serializable]
public class AssetStorageDataUnlinked
{
	public AssetStorageEntryUnlinked[] entries;
}
[Serializable]
public class AutobuildSettings
{
	public string displayName;
}
/// <summary>
/// Only this subclass adds fields. The Android and web player settings below carry just the
/// inherited displayName, and AutobuildData keeps one array of each.
/// </summary>
[Serializable]
public class iOSAutobuildSettings : AutobuildSettings
{
	public string bundleId;
	public string profileDescription;
	public string profileName;
}
[Serializable]
public class AndroidAutobuildSettings : AutobuildSettings
{
}
[Serializable]
public class WebPlayerAutobuildSettings : AutobuildSettings
{
}
[Serializable]
public class AutobuildData
{
	public string projectName;
	public AndroidAutobuildSettings[] androidSettings;
	public iOSAutobuildSettings[] iOSSettings;
	public WebPlayerAutobuildSettings[] webPlayerSettings;

	public string OnSave()
	{
		return string.Empty;
	}

	/// <summary>
	/// Reads the file line by line and re-appends each line with AppendLine, so line endings come
	/// back as Environment.NewLine and a trailing newline is added even when the file lacks one.
	/// For example, a file holding "a\r\nb" yields "a\nb\n" where the newline is "\n". The using
	/// block disposes the reader even if reading throws, and a missing file makes the StreamReader
	/// constructor throw.
	/// </summary>
	private string ReadAllText(string file)
	{
		StringBuilder sb = new StringBuilder();
		using (StreamReader reader = new StreamReader(file))
		{
			string line;
			while((line = reader.ReadLine()) != null)
			{
				sb.AppendLine(line);
			}
		}
		return sb.ToString();
	}
}
[Serializable]
public class BuildSetting : ManagedEntry
{
	public BuildPlatform platform;
	public string executableName;
	public string buildName;
	public string steamId;
	public string apsalarKey;
	public string apsalarSecret;
	public string applifierId;
	public string bundleIdentifier;
	public string bundleVersion;
	public string chartboostAppID;
	public string chartboostSignature;
	public int AndroidBundleVersionCode;
	public string AndroidPublicKey;
	public string remoteSyncURL;
	public string remoteBundleURL;
	public string debugLocalyticsID;
	public string debugFlurryID;
	public string DisplayAppName;
	/// <summary>
	/// The five icon textures are stored as unlinked asset-storage entries tagged to require a
	/// Texture2D, not as direct texture references.
	/// </summary>
	[RequireType(typeof(Texture2D))]public AssetStorageEntryUnlinked TexturePath144;
	[RequireType(typeof(Texture2D))]public AssetStorageEntryUnlinked TexturePath114;
	[RequireType(typeof(Texture2D))]public AssetStorageEntryUnlinked TexturePath72;
	[RequireType(typeof(Texture2D))]public AssetStorageEntryUnlinked TexturePath57;
	[RequireType(typeof(Texture2D))]public AssetStorageEntryUnlinked TexturePath48;
	public string FacebookAppID;
	public string FacebookPageID;
	public string tapJoyAppID;
	public string tapJoyAppSecretKey;
	public bool tapjoyUseVideoAds;
	public string twitterConsumerKey;
	public string twitterConsumerSecret;
	public string urbanAirShipAppKey;
	public string urbanAirShipAppSecret;
	public string AdXClientId;
	public string AppleItunesId;
	public bool gyroscopeRequired;
	public bool frontFacingCameraRequired;
	public bool locationServicesRequired;
	public string googleID;
	public string googleDomainName;
	public string localyticsID;
	public string flurryID;
	public bool amazonIAP;
	/// <summary>
	/// Defaults to a ref with id 0, so a newly constructed build setting starts with a non-null
	/// reference here; its target must be a SynchedBuildData record.
	/// </summary>
	[RequireType(typeof(SynchedBuildData))]
	public ManagedEntryRef synchedBuild = new ManagedEntryRef(0);

    public string ReceiptVerifierDev;
    public string ReceiptVerifierProd;
    public bool createArchive = true;
}
[Serializable]
public class BuildDataSettings
{
	public BuildSetting[] entries;
}

[Serializable]
public class ChallengesListData
{
	/// <summary>
	/// Holds only ids of challenge records; the ChallengeEntry objects are not held here and must
	/// be looked up by id.
	/// </summary>
	[RequireType(typeof(ChallengeEntry))]
	public ManagedEntryRef[] entries;
}
[Serializable]
public class EquipmentData
{
	public EquippableSlot[] entries;
}
[Serializable]
public class EquippableItemData
{
	public EquippableItem[] entries;
}
[Serializable]
public class EquippableSkinData
{
	public EquippableSkin[] entries;
}
[Serializable]
public class GenericItemData
{
	public Item[] entries;
}
[Serializable]
public class InboxMessageData
{
	public InboxMessage[] entries;
}
[Serializable]
public class InboxMessage : ManagedEntry
{
	public string timestamp;
	public string author;
	public string message;
	public string type;

	/// <summary>
	/// The fields from here on are NonSerialized, so they hold per-session state only and take
	/// their initializers on each new instance: unread starts true, deleted false, and the rest
	/// null or default.
	/// </summary>
	[NonSerialized] internal bool unread = true;
	[NonSerialized] internal bool deleted;
	[NonSerialized] internal DateTime parsedtime;
	[NonSerialized] internal GameMessage srcGameMessage;
	[NonSerialized] internal InboxElement element;
	[NonSerialized] internal string fromId;
}
[Serializable]
public class ItemListing
{
	[RequireType(typeof(Item))]
	public ManagedEntryRef id;
	public int numberOfItems;
	/// <summary>
	/// A listing added with no arguments means one of the item with id 0.
	/// </summary>
	public ItemListing()
	{
		id = new ManagedEntryRef();
		numberOfItems = 1;
	}
	public ItemListing(int idIn, int numberOfItemsIn)
	{
		// Uses ManagedEntryRef's implicit int conversion, creating a new ref that holds idIn.
		id = idIn;
		numberOfItems = numberOfItemsIn;
	}
}
[Serializable]
public class Item : ManagedEntry
{
	[RequireType(typeof(Transform))]
	public AssetManagerRef prefab;
}
/// <summary>
/// Inherits slot from EquippableItem and prefab from Item, so a skin is also an equippable item;
/// the four refs here add its skin transform, material and two meshes.
/// </summary>
[Serializable]
public class EquippableSkin : EquippableItem
{
	[RequireType(typeof(Transform))]
	public AssetManagerRef skin;
	[RequireType(typeof(Material))]
	public AssetManagerRef material;
	[RequireType(typeof(Mesh))]
	public AssetManagerRef mesh;
	[RequireType(typeof(Mesh))]
	public AssetManagerRef mesh_alt;
}
[Serializable]
public class EquippableItem : Item
{
	[RequireType(typeof(EquippableSlot))]
	public ManagedEntryRef slot;
}
[Serializable]
public class EquippableSlot : ManagedEntry
{
	[RequireType(typeof(EquippableItem))]
	public ManagedEntryRef defaultItem;
}
[Serializable]
public class InventoryData
{
	[RequireType(typeof(Item))]
	public ItemListing[] defaultItems;
	public int defaultBaseCurrency;
	public int defaultPremiumCurrency;
}
/// <summary>
/// Base of the id-carrying records. displayName starts empty rather than null, and
/// ManagedEntryRef.ToString returns it for a matching id.
/// </summary>
[Serializable]
public class ManagedEntry
{
	[LockedInEditor]
	public int id;
	public string displayName = string.Empty;
}
/// <summary>
/// Refers to a ManagedEntry by id alone, so two refs compare equal when their ids match, whichever
/// objects they are.
/// </summary>
[Serializable]
public class ManagedEntryRef
{
	[LockedInEditor]
	public int id;

	public ManagedEntryRef()
	{ }

	public ManagedEntryRef(int idIn)
	{
		id = idIn;
	}

	/// <summary>
	/// Lets a ref be used wherever an int id is expected. Converting a null ref throws
	/// NullReferenceException because mer.id is read directly.
	/// </summary>
	public static implicit operator int(ManagedEntryRef mer)
	{
		return mer.id;
	}
	public static implicit operator ManagedEntryRef(int i)
	{
		return new ManagedEntryRef(i);
	}

	/// <summary>
	/// Casts to object before the null tests so they compare references and do not call this
	/// operator again. Two nulls are equal, and a null is unequal to any ref; otherwise ids decide,
	/// so two separate refs holding 7 are equal.
	/// </summary>
	public static bool operator == (ManagedEntryRef a, ManagedEntryRef b)
	{
		if((object)a == null)
		{
			if((object)b == null)
			{
				return true;
			}
			return false;
		}
		if((object)b == null)
		{
			return false;
		}
		return a.id == b.id;
	}
	public static bool operator != (ManagedEntryRef a, ManagedEntryRef b)
	{
		return !(a == b);
	}

	/// <summary>
	/// Requires the exact runtime type ManagedEntryRef, so an instance of a subclass is never equal
	/// to one even with the same id; otherwise defers to ==.
	/// </summary>
	public override bool Equals(System.Object obj)
	{
		// If parameter is null return false.
		if(obj == null || obj.GetType() != typeof(ManagedEntryRef))
		{
			return false;
		}

		ManagedEntryRef p = (ManagedEntryRef)obj;
		return (this == p);
	}

	/// <summary>
	/// Hashes by id alone, which keeps refs that == calls equal on the same hash.
	/// </summary>
	public override int GetHashCode()
	{
		return id.GetHashCode();
	}

	/// <summary>
	/// Scans the typeof(ManagedEntry) dictionary entry by entry for a key equal to id and returns
	/// that record's displayName; with id 5 it returns the name stored under key 5. Returns empty
	/// when the dictionary is null, lacks the typeof(ManagedEntry) key, or has no such id.
	/// </summary>
	public override string ToString()
	{
		if(JsonManager.ManagedEntriesDictionary != null && JsonManager.ManagedEntriesDictionary.ContainsKey(typeof(ManagedEntry)))
		{
			foreach(KeyValuePair<int, ManagedEntry> entry in JsonManager.ManagedEntriesDictionary[typeof(ManagedEntry)])
			{
				if(entry.Key == id)
				{
					return entry.Value.displayName;
				}
			}
		}
		return string.Empty;
	}
}

/// <summary>
/// Base for records that render as rows of a UI list: a subclass builds its row in CreateIfValid
/// and fills it in Refresh.
/// </summary>
[Serializable]
public abstract class ListEntryData : ManagedEntry
{
	/// <summary>
	/// Creates the row, then fills it only if creation gave a Transform. When CreateIfValid returns
	/// null, Refresh is skipped and null is returned.
	/// </summary>
	public Transform Setup()
	{
		Transform t;
		t = CreateIfValid();
		if (t != null)
		{
			Refresh(t);
		}
		return t;
	}
	
	protected abstract Transform CreateIfValid();
	public abstract void Refresh(Transform t);
	
	/// <summary>
	/// Walks up from the element's parent, not from the element itself, to the first ancestor with
	/// an MUIList and refreshes that list. When no ancestor has one, it logs an error and does
	/// nothing else.
	/// </summary>
	public static void RefreshEntries(MUIElement element)
	{
		Transform t = element.transform.parent;
		MUIList list = null;
		for(; t != null; t = t.parent)
		{
			list = (MUIList)t.GetComponent(typeof(MUIList));
			if(list != null)
			{
				break;
			}
		}
		if(list == null)
		{
			GeneratedPlugin.DebugLogError("didn't find parent");
		}
		else
		{
			RefreshEntries(list);
		}
	}
	
	/// <summary>
	/// Expects list.customData to hold the ManagedEntryRef array the list was built from, in the
	/// same order as its dynamic elements, so element i is refreshed from the record for
	/// usedEntries[i]. A customData of any other type makes the cast throw. A null only logs a
	/// warning, and a length mismatch logs both counts and refreshes nothing.
	/// </summary>
	public static void RefreshEntries(MUIList list)
	{
		ManagedEntryRef[] usedEntries = (ManagedEntryRef[])list.customData;
		if(usedEntries == null)
		{
			GeneratedPlugin.DebugLogWarning("was expecting customData? - refreshing uninitialized list?");
		} 
		else if(usedEntries.Length == list.GetDynamicLength())
		{
			for(int i = 0; i < list.GetDynamicLength(); ++i)
			{
				ManagedEntryRef entryID = usedEntries[i];
				// A missing id throws KeyNotFoundException, and a record that is not a
				// ListEntryData makes the cast throw.
				ListEntryData entry = (ListEntryData)JsonManager.ManagedEntriesDictionary[typeof(ManagedEntry)][entryID.id];
				GameObject go = list.GetDynamicElement(i);
				entry.Refresh(go.transform);
			}
		}
		else
		{
			GeneratedPlugin.DebugLogError("mismatch between data entries and list entries " + usedEntries.Length + " " + list.GetDynamicLength());
		}
	}
}

[Serializable]
public class ListData
{
	[RequireType(typeof(ListEntryData))]
	public ManagedEntryRef[] entries;
}
[Serializable]
public class ListHeadingEntry : ListEntryData
{
	[RequireType(typeof(LocalizedStringEntry))]
	[DefaultNameField]
	public ManagedEntryRef headerEntry;
	[RequireType(typeof(GameObject))]
	public AssetManagerRef prefab;

	/// <summary>
	/// Instantiates the assigned prefab when one is set, otherwise the asset looked up by the name
	/// "ListHeadingEntry", so a heading without its own prefab still gets the shared one.
	/// </summary>
	protected override Transform CreateIfValid()
	{
		if(prefab != null && prefab != string.Empty)
		{
			return (Transform)GameObject.Instantiate(AssetManager.instance.GetAsset<Transform>(prefab));
		}
		return (Transform)GameObject.Instantiate(AssetManager.instance.GetAsset<Transform>("ListHeadingEntry"));
	}

	
	/// <summary>
	/// Passes the ManagedEntryRef itself under the "heading" key rather than resolved text.
	/// </summary>
	public override void Refresh(Transform t)
	{
		Dictionary<string, object> replacements = new Dictionary<string, object>();
		replacements["heading"] = headerEntry;
		Util.DoReplacements(t, replacements);
	}
}
[Serializable]
public class ListHeadingData
{
	public ListHeadingEntry[] entries;
}
/// <summary>
/// Holds one public string per language, each starting empty. These field names are what
/// GetLocalizedString(string) looks up by reflection, so renaming one breaks lookups for that
/// language name.
/// </summary>
[Serializable]
public class LocalizedStringEntry : ManagedEntry
{
	public string Afrikaans = string.Empty;
	public string Arabic = string.Empty;
	public string Basque = string.Empty;
	public string Belarusian = string.Empty;
	public string Bulgarian = string.Empty;
	public string Catalan = string.Empty;
	public string Chinese = string.Empty;
	public string Czech = string.Empty;
	public string Danish = string.Empty;
	public string Dutch = string.Empty;
	[DefaultNameField]public string English = string.Empty;
	public string Estonian = string.Empty;
	public string Faroese = string.Empty;
	public string Finnish = string.Empty;
	public string French = string.Empty;
	public string German = string.Empty;
	public string Greek = string.Empty;
	public string Hebrew = string.Empty;
	public string Hungarian = string.Empty;
	public string Hugarian = string.Empty;
	public string Icelandic = string.Empty;
	public string Indonesian = string.Empty;
	public string Italian = string.Empty;
	public string Japanese = string.Empty;
	public string Korean = string.Empty;
	public string Latvian = string.Empty;
	public string Lithuanian = string.Empty;
	public string Norwegian = string.Empty;
	public string Polish = string.Empty;
	public string Portuguese = string.Empty;
	public string Romanian = string.Empty;
	public string Russian = string.Empty;
	public string SerboCroatian = string.Empty;
	public string Slovak = string.Empty;
	public string Slovenian = string.Empty;
	public string Spanish = string.Empty;
	public string Swedish = string.Empty;
	public string Thai = string.Empty;
	public string Turkish = string.Empty;
	public string Ukrainian = string.Empty;
	public string Vietnamese = string.Empty;

	public LocalizedStringEntry()
	{ }

	/// <summary>
	/// Fills only English; every other language stays empty and so falls back to English in
	/// GetLocalizedString().
	/// </summary>
	public LocalizedStringEntry(string stringIn)
	{
		English = stringIn;
	}


	/// <summary>
	/// Looks up the current language by the name its ToString gives and falls back to English when
	/// that field is empty or not found. For example, when the name is "French" and French is
	/// empty, the English text is returned.
	/// </summary>
	public string GetLocalizedString()
	{
		string curLanguage = MasterObject.GetLanguage().ToString();
		string localizedString = GetLocalizedString(curLanguage);
		if(string.IsNullOrEmpty(localizedString))
		{
			return English;
		}
		return localizedString;
	}
		
	/// <summary>
	/// Resolves the field by exact, case-sensitive public name: "German" finds the German field,
	/// while "german" finds nothing. A found field returns its text, or empty for null; an unknown
	/// name logs an error and returns empty.
	/// </summary>
	public string GetLocalizedString(string languageName)
	{
		System.Type type = typeof(LocalizedStringEntry);
		System.Reflection.FieldInfo field = type.GetField(languageName);
		if(field != null)
		{
			string entryString = (string)field.GetValue(this);
			return string.IsNullOrEmpty(entryString) ? string.Empty : entryString;
		}
		
		GeneratedPlugin.DebugLogError("unable to get language field for " + languageName);
		return string.Empty;
	}
}
[Serializable]
public class LocalizedStringData
{
	public LocalizedStringEntry[] entries;
}
[Serializable]
public class MusicPlaylistClip
{
	public bool loop;
	[RequireType(typeof(AudioClip))]
	public AssetManagerRef audioClip;
	public bool bundle;
}
[Serializable]
public class MusicPlaylistEntry : ManagedEntry
{
	public bool isDefault;
	public bool shuffle;
	public MusicPlaylistClip[] audioClips;

	/// <summary>
	/// A runtime list of clips, created empty for each instance; nothing in this file fills it.
	/// </summary>
	internal List<MusicPlaylistClip> unplayedClips = new List<MusicPlaylistClip>();
}
[Serializable]
public class MusicPlaylistData
{
   	public MusicPlaylistEntry[] entries;
}
[Serializable]
public class ParseData : ManagedEntry
{
	public string applicationId;
	public string restApiKey;
	public string serverURL;
}
/// <summary>
/// Each field refers by id to a LocalizedStringEntry holding one purchase-flow message.
/// </summary>
[Serializable]
public class PurchaseStringData
{
	[RequireType(typeof(LocalizedStringEntry))]
	public ManagedEntryRef gettingInfoText;

	[RequireType(typeof(LocalizedStringEntry))]
	public ManagedEntryRef purchasingItemText;

	[RequireType(typeof(LocalizedStringEntry))]
	public ManagedEntryRef pleaseEnableBilling;

	[RequireType(typeof(LocalizedStringEntry))]
	public ManagedEntryRef purchasingNotAvailable;

	[RequireType(typeof(LocalizedStringEntry))]
	public ManagedEntryRef successfulPurchase;

	[RequireType(typeof(LocalizedStringEntry))]
	public ManagedEntryRef itemPurchased;

	[RequireType(typeof(LocalizedStringEntry))]
	public ManagedEntryRef purchaseCancelledTitle;

	[RequireType(typeof(LocalizedStringEntry))]
	public ManagedEntryRef purchaseCancelledMessage;

	[RequireType(typeof(LocalizedStringEntry))]
	public ManagedEntryRef connectionFailedTitle;

	[RequireType(typeof(LocalizedStringEntry))]
	public ManagedEntryRef connectionFailedMessage;

	[RequireType(typeof(LocalizedStringEntry))]
	public ManagedEntryRef failedToPurchaseTitle;

	[RequireType(typeof(LocalizedStringEntry))]
	public ManagedEntryRef failedToPurchaseMessage;
}
[Serializable]
public class ReviewSettingsData
{
	public int launchCount;

	[RequireType(typeof(LocalizedStringEntry))]
	public ManagedEntryRef title;

	[RequireType(typeof(LocalizedStringEntry))]
	public ManagedEntryRef message;

	[RequireType(typeof(LocalizedStringEntry))]
	public ManagedEntryRef immediateTitle;

	[RequireType(typeof(LocalizedStringEntry))]
	public ManagedEntryRef immediateMessage;

    public int hoursBetweenPrompts = 48;
}
[Serializable]
public class SceneToBuildEntry : ManagedEntry
{
	[DefaultNameField]public string path;
	public bool bundle;
}
[Serializable]
public class SceneToBuildData
{
	public SceneToBuildEntry[] entries;
}
[Serializable]
public class SynchedBuildData : ManagedEntry
{
	public string twitterURL;
	public string facebookURL;
	public string appleReviewURL;
	public string moreGamesURL;
	public string giftURL;
	public string socialLinkURL_apple;
	public string socialLinkURL_android;
}

[Serializable]
public class SynchedBuildSettingsData
{
	public SynchedBuildData[] entries;
}
/// <summary>
/// Holds a list of Unity objects. ObjectShouldBeAdded returns true for any object here and is
/// virtual, so a subclass can filter what goes into dataList.
/// </summary>
public class FolderReferencer : ScriptableObject
{
	public List<UnityEngine.Object> dataList = new List<UnityEngine.Object>();

	public virtual bool ObjectShouldBeAdded(UnityEngine.Object o)
	{
		return true;
	}
}

/// <summary>
/// Each wrapper below is a ScriptableObject that pairs one data set with a path string, so the set
/// can be held as a Unity asset.
/// </summary>
[Serializable]
public class AnalyticsSettingsDataWrapper : ScriptableObject
{
	public string path;
	public AnalyticsSettingsData data;
}
[Serializable]
public class AssetStorageDataUnlinkedWrapper : ScriptableObject
{
	public string path;
	public AssetStorageDataUnlinked data;
}
[Serializable]
public class AssetStorageDataWrapper : ScriptableObject
{
	public string path;
	public AssetStorageData data;
}
[Serializable]
public class AutobuildDataWrapper : ScriptableObject
{
	public string path;
	public AutobuildData data;
}
[Serializable]
public class BuildDataSettingsWrapper : ScriptableObject
{
	public string path;
	public BuildDataSettings data;
}
[Serializable]
public class ChallengesListDataWrapper : ScriptableObject
{
	public string path;
	public ChallengesListData data;
}
[Serializable]
public class EquipmentDataWrapper : ScriptableObject
{
	public string path;
	public EquipmentData data;
}
[Serializable]
public class EquippableItemDataWrapper : ScriptableObject
{
	public string path;
	public EquippableItemData data;
}
[Serializable]
public class EquippableSkinDataWrapper : ScriptableObject
{
	public string path;
	public EquippableSkinData data;
}
[Serializable]
public class GenericItemDataWrapper : ScriptableObject
{
	public string path;
	public GenericItemData data;
}
[Serializable]
public class InboxMessageDataWrapper : ScriptableObject
{
	public string path;
	public InboxMessageData data;
}
[Serializable]
public class InventoryDataWrapper : ScriptableObject
{
	public string path;
	public InventoryData data;
}
[Serializable]
public class ListDataWrapper : ScriptableObject
{
	public string path;
	public ListData data;
}
[Serializable]
public class ListHeadingDataWrapper : ScriptableObject
{
	public string path;
	public ListHeadingData data;
}
[Serializable]
public class LocalizedStringDataWrapper : ScriptableObject
{
	public string path;
	public LocalizedStringData data;
}
[Serializable]
public class MusicPlaylistDataWrapper : ScriptableObject
{
	public string path;
	public MusicPlaylistData data;
}
[Serializable]
public class ParseDataWrapper : ScriptableObject
{
	public string path;
	public ParseData data;
}
[Serializable]
public class PurchaseStringDataWrapper : ScriptableObject
{
	public string path;
	public PurchaseStringData data;
}
[Serializable]
public class ReviewSettingsDataWrapper : ScriptableObject
{
	public string path;
	public ReviewSettingsData data;
}
[Serializable]
public class SceneToBuildDataWrapper : ScriptableObject
{
	public string path;
	public SceneToBuildData data;
}
[Serializable]
public class SynchedBuildSettingsDataWrapper : ScriptableObject
{
	public string path;
	public SynchedBuildSettingsData data;
}
/// <summary>
/// Stores a folder as a path plus a GUID string, both starting empty; the string constructor and
/// conversion set only path, leaving guidString empty.
/// </summary>
[Serializable]
public class RemoteSyncFolderRef
{
	public string path = string.Empty;
	public string guidString = string.Empty;

	public RemoteSyncFolderRef()
	{
	}

	public RemoteSyncFolderRef(string pathIn)
	{
		path = pathIn;
	}

	/// <summary>
	/// Converting a null ref to string throws NullReferenceException, since rsfr.path is read
	/// directly.
	/// </summary>
	public static implicit operator string(RemoteSyncFolderRef rsfr)
	{
		return rsfr.path;
	}
	public static implicit operator RemoteSyncFolderRef(string path)
	{
		return new RemoteSyncFolderRef(path);
	}
}
