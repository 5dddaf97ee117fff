/*
 * Reports memory use of Unity assets to the log in several ways. One path scans loaded textures,
 * sizing each either from a precomputed AssetSizeDictionary or from its format, dimensions and mip
 * count, then sorts the entries largest first and passes them to a texture, mesh or plain report.
 * Another path fills that dictionary by parsing the build size report in the editor log. A
 * separate pair of methods counts loaded objects per type and measures per-object runtime sizes,
 * and can record a baseline in static fields so that a later call reports differences. For that
 * comparison, DoMemoryStats must be called with storeBaseline true before it is called with false.
 */
using UnityEngine;
using System.Collections.Generic;

public class MemoryFuncs
{
    /// <summary>
    /// One row of a size report. Name holds a full asset path when the size came from the
    /// dictionary and the object name otherwise; size is in megabytes (1024 × 1024 bytes).
    /// </summary>
    public class AssetEntry
    {
        public string name;
        public float size;
    };

    /// <summary>
    /// Pairs a runtime type with its loaded object count so DoMemoryStats can sort types by count.
    /// </summary>
    public class TypeSorter
    {
        public System.Type type;
        public int count;
        public TypeSorter(System.Type typeIn, int countIn)
        {
            type = typeIn;
            count = countIn;
        }
    };

    /// <summary>
    /// Names of objects per type, captured by DoMemoryOfType when storeBaseline is true. A later
    /// call with false compares the current names against the list stored here for the same type.
    /// Storing again for a type replaces its list.
    /// </summary>
    public static System.Collections.Generic.Dictionary<System.Type, System.Collections.Generic.List<string>> baseLineInfo = new System.Collections.Generic.Dictionary<System.Type, System.Collections.Generic.List<string>>();
    
    /// <summary>
    /// Per-type object counts from the last DoMemoryStats call with storeBaseline true. It stays
    /// null until then, and while it is null no count comparison happens.
    /// </summary>
    static System.Collections.Generic.Dictionary<System.Type, int> baselineDict = null;

    /// <summary>
    /// Comparison for List.Sort that orders entries by descending size. Returning 1 when a is
    /// smaller moves a after b, so sizes 0.2, 3.0, 1.5 sort to 3.0, 1.5, 0.2.
    /// </summary>
    static int AssetEntryCompare(AssetEntry a, AssetEntry b)
    {
        if (a.size < b.size)
            return 1;
        if (a.size > b.size)
            return -1;
        return 0;        
    }

    /// <summary>
    /// Sizes one loaded object in megabytes, appends an entry for it to assetList and returns that
    /// same size. It returns 0 and appends nothing when the object has neither a dictionary entry
    /// nor a computable texture size. The caller sums the return values, so the total equals the
    /// sum of the appended entries.
    /// </summary>
    static float CheckAsset(AssetSizeDictionary dict, UnityEngine.Object o, System.Collections.Generic.List<AssetEntry> assetList, System.Type type)
    {
        float textureSize = 0.0f;
        // These checks compare exact runtime types, so only Texture2D and Cubemap objects get a
        // computed size; any other texture class leaves textureSize at 0.
        if (o.GetType() == typeof(Texture2D))
        {
            Texture2D t = (Texture2D)o;
            textureSize = GetTextureSize(t.format, t.width, t.height, t.mipmapCount);
            // Converts bytes to megabytes. A 256×256 RGBA32 texture with 9 mips is 87381 pixels ×
            // 4 = 349524 bytes, about 0.333 MB.
            textureSize = textureSize / 1024.0f / 1024.0f;
        }
        if (o.GetType() == typeof(Cubemap))
        {
            Cubemap t = (Cubemap)o;
            
            textureSize = GetTextureSize(t.format, t.width, t.height, t.mipmapCount);
            // A cubemap has six faces with the same size and mip chain, so one face's size is
            // multiplied by six before converting to megabytes.
            textureSize = textureSize *6;
            textureSize = textureSize / 1024.0f / 1024.0f;
        }
        
        if (type == typeof(Texture))
        {
            // A zero size while scanning textures means the object was neither a Texture2D nor a
            // Cubemap, or its format is not in GetPixelSize. It is only logged, and the dictionary
            // lookup below can still size the object.
            if (textureSize == 0)
            {
                GeneratedPlugin.DebugLogWarning("Unknown Texture Type " + o.name);
            }
        }
        
        // if the asset is a known probed asset, then add the existing size and path
        if (dict.shortNameDictionary.ContainsKey(o.name) == true)
        {
            // A dictionary hit takes precedence over the computed size. The entry is named by the
            // full path mapped from the short name rather than by the object name.
            AssetEntry ae = new AssetEntry();
            ae.name = dict.shortNameToPath[o.name];
            ae.size = dict.shortNameDictionary[o.name];
            assetList.Add(ae);

            return ae.size;
            
        }
        
        
        if (textureSize != 0)
        {
            AssetEntry ae= new AssetEntry();
            ae.name = o.name;
            ae.size = textureSize;
            assetList.Add(ae);
            
            return ae.size;
        }
        
        return 0.0f;
    }
    
    /// <summary>
    /// Plain report that logs the total and one line per entry in the order given, which is largest
    /// first when called from checkTypeOfAsset.
    /// </summary>
    static void FinishProcessingStandardAsset(System.Type type, float assetTypeSize, System.Collections.Generic.List<AssetEntry> assetEntryList)
    {
        string debugText = string.Empty;
        debugText += type.Name + " total size " + assetTypeSize + "\n";
        
        debugText += "--------------------------------------------------------------------------------------\n";
        
        foreach (AssetEntry ae in assetEntryList)
        {
            debugText += ae.name  + " " + ae.size + "\n";
        }
        
        GeneratedPlugin.DebugLog(debugText);
    }
    
    /// <summary>
    /// Keeps one entry per name, with a later entry in the list replacing an earlier one of the
    /// same name. It then recomputes the total from those survivors, so the incoming assetTypeSize
    /// is overwritten. The per-entry lines follow dictionary enumeration order rather than the
    /// sorted order.
    /// </summary>
    static void FinishProcessingMeshAsset(System.Type type, float assetTypeSize, System.Collections.Generic.List<AssetEntry> assetEntryList)
    {
        // At runtime there can be multiple versions of the mesh due to streaming. Collect the largest ones and use those for the stats.
        System.Collections.Generic.Dictionary<string, AssetEntry> entryToEntryDict = new System.Collections.Generic.Dictionary<string, AssetEntry>();

        foreach (AssetEntry ae in assetEntryList)
        {
            entryToEntryDict[ae.name] = ae;
        }
        
        // generate the total
        assetTypeSize = 0.0f;
        foreach (AssetEntry ae in entryToEntryDict.Values)
        {
            assetTypeSize += ae.size;
        }

        
        
        string debugText = string.Empty;
        debugText += type.Name + " total size " + assetTypeSize + "\n";
        foreach (AssetEntry ae in entryToEntryDict.Values)
        {
            debugText += ae.name + " " + ae.size + "\n";
        }
        GeneratedPlugin.DebugLog(debugText);
    }

    /// <summary>
    /// Splits the entries into seven groups by substrings of their names. It logs a summary of
    /// group totals, then separate detail messages listing each group's entries. The header total
    /// is the caller's assetTypeSize, not a sum recomputed here, and type only supplies the label
    /// text.
    /// </summary>
    static void FinishProcessingTextureAsset(System.Type type, float assetTypeSize, System.Collections.Generic.List<AssetEntry> assetEntryList)
    {
        
        System.Collections.Generic.List<AssetEntry> fontTextures = new System.Collections.Generic.List<AssetEntry>();
        float fontTextureSizes = 0;
        
        System.Collections.Generic.List<AssetEntry> nonFontUiTextures = new System.Collections.Generic.List<AssetEntry>();
        float nonFontUiTextureSizes = 0;

        System.Collections.Generic.List<AssetEntry> levelTextures = new System.Collections.Generic.List<AssetEntry>();
        float levelTextureSizes = 0;

        System.Collections.Generic.List<AssetEntry> lightmapTextures = new System.Collections.Generic.List<AssetEntry>();
        float lightmapTextureSizes = 0;

        System.Collections.Generic.List<AssetEntry> characterTextures = new System.Collections.Generic.List<AssetEntry>();
        float characterTextureSizes = 0;

        System.Collections.Generic.List<AssetEntry> fxTextures = new System.Collections.Generic.List<AssetEntry>();
        float fxTextureSizes = 0;

        System.Collections.Generic.List<AssetEntry> miscTextures = new System.Collections.Generic.List<AssetEntry>();
        float miscTextureSizes = 0;


        foreach (AssetEntry ae in assetEntryList)
        {
            // Tests run in a fixed order and the first match wins. A name containing both /UI/ and
            // /BitmapFonts/ counts as a font texture, and one under /UI/ that also contains
            // Lightmap counts as UI. Matching is case-sensitive, so /ui/ falls through to the
            // later tests.
            if (ae.name.Contains("/BitmapFonts/"))
            {
                fontTextures.Add(ae);
                fontTextureSizes += ae.size;
                continue;
            }             
            else if (ae.name.Contains("/UI/"))
            {
                nonFontUiTextures.Add(ae);
                nonFontUiTextureSizes += ae.size;
                continue;
            }
            else if (ae.name.Contains("/legos/") || ae.name.Contains("/Flares/"))
            {
                levelTextures.Add(ae);
                levelTextureSizes += ae.size;
                continue;
            }
            else if (ae.name.Contains("Lightmap"))
            {
                lightmapTextures.Add(ae);
                lightmapTextureSizes += ae.size;
                continue;
            }
            else if (ae.name.Contains("/characters/"))
            {
                characterTextures.Add(ae);
                characterTextureSizes += ae.size;
                continue;
            }
            else if (ae.name.Contains("/fx/"))
            {
                fxTextures.Add(ae);
                fxTextureSizes += ae.size;
                continue;
            }
            else
            {
                // Anything matching none of the substrings lands here, including every entry whose
                // name is a bare object name without a path.
                miscTextures.Add(ae);
                miscTextureSizes += ae.size;                
            }
        }
        
        string debugText = string.Empty;
        debugText += type.Name + " total size " + assetTypeSize + "\n";

        // The UI and environment totals are the sums of their two subgroups; the detail messages
        // below repeat the same figures with their entry lists.
        debugText += "\tui " + type.Name + "s " + (fontTextureSizes + nonFontUiTextureSizes) + "\n";
        debugText += "\t\tui " + type.Name + "s " + nonFontUiTextureSizes + "\n";
        debugText += "\t\tfont " + type.Name + "s " + fontTextureSizes + "\n";

        debugText += "\tenvironment " + type.Name + "s " + (lightmapTextureSizes +levelTextureSizes) + "\n";
        debugText += "\t\tlevel " + type.Name + "s " + levelTextureSizes + "\n";
        debugText += "\t\tlightmap " + type.Name + "s " + lightmapTextureSizes + "\n";
        debugText += "\tcharacter " + type.Name + "s " + characterTextureSizes + "\n";
        debugText += "\tfx " + type.Name + "s " + fxTextureSizes + "\n";
        debugText += "\tmisc " + type.Name + "s " + miscTextureSizes + "\n";
        
        GeneratedPlugin.DebugLog(debugText);
        

        // Each group's detail goes out in its own log call. Entries keep the descending order of
        // the incoming list.
        debugText = "\tui textures " + (fontTextureSizes + nonFontUiTextureSizes) + "\n";
        debugText += "--------------------------------------------------------------------------------------\n";
        debugText += "\t\tnon-font textures " + nonFontUiTextureSizes + "\n";
        debugText += "--------------------------------------------------------------------------------------\n";
        foreach (AssetEntry ae in nonFontUiTextures)
        {
            debugText += "\t\t\t" + ae.name + " " + ae.size + "\n";
        }
        debugText += "--------------------------------------------------------------------------------------\n";
        debugText += "\t\tfont textures " + fontTextureSizes + "\n";
        debugText += "--------------------------------------------------------------------------------------\n";
        foreach (AssetEntry ae in fontTextures)
        {
            debugText += "\t\t\t" + ae.name + " " + ae.size + "\n";
        }
        
        GeneratedPlugin.DebugLog(debugText);
        
        debugText = "\tenvironment textures " + (lightmapTextureSizes +levelTextureSizes) + "\n";
        debugText += "--------------------------------------------------------------------------------------\n";
        debugText += "\t\tlevel textures " + levelTextureSizes + "\n";
        debugText += "--------------------------------------------------------------------------------------\n";
        foreach (AssetEntry ae in levelTextures)
        {
            debugText += "\t\t\t" + ae.name + " " + ae.size + "\n";
        }
        debugText += "--------------------------------------------------------------------------------------\n";
        debugText += "\t\tlightmap textures " + lightmapTextureSizes + "\n";
        debugText += "--------------------------------------------------------------------------------------\n";
        foreach (AssetEntry ae in lightmapTextures)
        {
            debugText += "\t\t\t" + ae.name + " " + ae.size + "\n";
        }
        GeneratedPlugin.DebugLog(debugText);


        debugText = "\tcharacter textures " + characterTextureSizes + "\n";
        debugText += "--------------------------------------------------------------------------------------\n";
        foreach (AssetEntry ae in characterTextures)
        {
            debugText += "\t\t" + ae.name + " " + ae.size + "\n";
        }
        GeneratedPlugin.DebugLog(debugText);
        
        debugText = "\tfx textures " + fxTextureSizes + "\n";
        debugText += "--------------------------------------------------------------------------------------\n";
        foreach (AssetEntry ae in fxTextures)
        {
            debugText += "\t\t" + ae.name + " " + ae.size + "\n";
        }
        GeneratedPlugin.DebugLog(debugText);
        
        
        debugText = "\tmisc textures " + miscTextureSizes + "\n";
        debugText += "--------------------------------------------------------------------------------------\n";
        foreach (AssetEntry ae in miscTextures)
        {
            debugText += "\t\t" + ae.name + " " + ae.size + "\n";
        }
        GeneratedPlugin.DebugLog(debugText);
        
    }


    /// <summary>
    /// Gathers every loaded object of the given type through Resources.FindObjectsOfTypeAll, which
    /// also returns objects that are not in any scene. It sizes each object with CheckAsset and
    /// sends the largest-first list to the report matching the type. The dispatch compares exact
    /// Type values, so passing Texture2D instead of Texture gets the plain report and no
    /// unknown-texture warnings.
    /// </summary>
    static void checkTypeOfAsset(AssetSizeDictionary dict, System.Type type)
    {
        // get every loaded object of the given type
        UnityEngine.Object[] tex = Resources.FindObjectsOfTypeAll(type);

        float assetTypeSize = 0.0f;
        
        System.Collections.Generic.List<AssetEntry> assetList = new System.Collections.Generic.List<AssetEntry>();

        foreach (UnityEngine.Object o in tex)
        {
            assetTypeSize += CheckAsset(dict, o, assetList, type);
        }

        // Sort the assets by size
        assetList.Sort(AssetEntryCompare);
        
        if (type == typeof(Texture))
        {
            FinishProcessingTextureAsset(type, assetTypeSize, assetList);
        }
        else if (type == typeof(Mesh))
        {
            FinishProcessingMeshAsset(type, assetTypeSize, assetList);
        }
        else
        {
            FinishProcessingStandardAsset(type, assetTypeSize, assetList);
        }
    }

    /// <summary>
    /// Runtime scan against a size dictionary; only textures are examined here.
    /// </summary>
    static void MemoryCheck(AssetSizeDictionary dict)
    {
        // This runs before the null check, so it happens even when the scan is then aborted.
        Resources.UnloadUnusedAssets();

        if (dict == null)
        {
            GeneratedPlugin.DebugLogError("no asset database : aborting");
            return;
        }

        checkTypeOfAsset(dict, typeof(Texture));
    }

    /// <summary>
    /// Reports straight from the dictionary's path-to-size pairs without looking at loaded objects.
    /// It reuses the texture grouping so the paths are bucketed by the same substrings, and
    /// typeof(Object) makes the summary labels read Object.
    /// </summary>
    static void MemoryCheckBuild(AssetSizeDictionary dict)
    {
        if (dict == null)
        {
            GeneratedPlugin.DebugLogError("no asset database : aborting");
            return;
        }
 
        System.Collections.Generic.List<AssetEntry> assetList = new System.Collections.Generic.List<AssetEntry>();
        float totalSize = 0;
        foreach (KeyValuePair<string, float> kvp in dict.dictionary)
        {
            AssetEntry ae= new AssetEntry();
            ae.name = kvp.Key;
            ae.size = kvp.Value;
            assetList.Add(ae);
            totalSize += kvp.Value;
        }
        // Sort the assets by size
        assetList.Sort(AssetEntryCompare);

        FinishProcessingTextureAsset(typeof(Object), totalSize, assetList);
    }

    /// <summary>
    /// These public entry points choose which platform's size dictionary to scan or report against.
    /// A null instance is logged and aborted on by the called method.
    /// </summary>
    public static void MemoryCheckCurrentPlaform()
    {
        MemoryCheck(AssetSizeDictionary.instance);
    }
    public static void MemoryCheckAndroid()
    {
        MemoryCheck(AssetSizeDictionary.AndroidInstance);
    }
    public static void MemoryCheckIPhone()
    {
        MemoryCheck(AssetSizeDictionary.IPhoneInstance);
    }
    public static void MemoryCheckDesktop()
    {
        MemoryCheck(AssetSizeDictionary.DesktopInstance);
    }

    public static void MemoryCheckBuildAndroid()
    {
        MemoryCheckBuild(AssetSizeDictionary.AndroidInstance);
    }
    public static void MemoryCheckBuildIphone()
    {
        MemoryCheckBuild(AssetSizeDictionary.IPhoneInstance);
    }

    /// <summary>
    /// Runs ParseEditorLog and discards the returned path, for callers that need a method with no
    /// return value.
    /// </summary>
    public static void ParseEditorLogVoid()
    {
        ParseEditorLog();
    }

    /// <summary>
    /// Rebuilds AssetSizeDictionary.instance from the build size report in the editor log. It
    /// returns a project path string built from AssetSizeDictionaryResLoc, or an empty string when
    /// the log is missing or has no report. The dictionary is cleared only after the header is
    /// found, so a log without a report leaves the old contents.
    /// </summary>
    public static string ParseEditorLog()
    {
        string editorLogText = GetEditorLog();
         if (string.IsNullOrEmpty(editorLogText) == false)
        {
            System.IO.StringReader textReader = new System.IO.StringReader(editorLogText);

            // convert stream reader to string
            string logText = textReader.ReadToEnd();

            // Splitting on both \r and \n turns each CRLF into a line plus an empty string; the
            // empty entries are skipped below. Reversing puts the log's last line at index 0.
            string[] lineArray = logText.Split(new char[] { '\r','\n'});
            System.Array.Reverse(lineArray);
                        
            int baseLineOfCalculation = -1;
            // Walking from the end of the reversed array toward index 0 overwrites
            // baseLineOfCalculation at each header match. This leaves the smallest reversed index,
            // which is the last report in the log, so the most recent report wins when the log
            // holds several.
            for (int j = lineArray.Length - 1; j >= 0; j--)
            {
                if (lineArray[j] == "Used Assets, sorted by uncompressed size:")
                {
                    baseLineOfCalculation = j;
                }
            }

            if (baseLineOfCalculation < 0)
            {
                GeneratedPlugin.DebugLogError("Unable to find build info : aborting");
                return string.Empty;
            }

            AssetSizeDictionary.instance.dictionary.Clear();
            
            int parsed = 0;
            // Decreasing j in the reversed array moves forward through the original log, starting
            // from the line after the header. The loop stops at index 1, so index 0, the log's
            // final line, is not read.
            for (int j = baseLineOfCalculation - 1; j > 0; j--)
            {
                string line = lineArray[j];
               
                if (string.IsNullOrEmpty(line))
                    continue;
                string[] dataArray = line.Split(new char[]{' '});
                
                // The first non-empty line without a percent sign ends the report section.
                if (line.Contains("%") == false)
                    break;
                
                // The second space-separated token is the size and the third is its unit. kb
                // values become megabytes, so 512 kb gives 0.5, and an unrecognised unit keeps the
                // raw number after a warning. Convert.ToSingle uses the current culture and throws
                // on a token that is not a number, which ends the parse.
                float sizeInMB = System.Convert.ToSingle(dataArray[1]);
               if (dataArray[2].Contains("kb"))
                {
                    sizeInMB = sizeInMB / 1024.0f;
                }
                else if (dataArray[2].Contains("mb"))
                {
                    // intentional pass through
                }
                else
                {
                     GeneratedPlugin.DebugLogWarning("unknown units " + line);
                }

                // The path starts at the first occurrence of the fifth token and runs to the end
                // of the line, which keeps paths containing spaces whole. It becomes the
                // dictionary key, so a repeated path overwrites the earlier size.
                int addressAssPathStart = line.IndexOf(dataArray[4]);
                
                ++parsed;

                string addressAssPath = new string(line.ToCharArray(), addressAssPathStart, line.Length - addressAssPathStart);

                AssetSizeDictionary.instance.dictionary[addressAssPath] = sizeInMB;
            }

            // The parsed count includes repeated paths, so it can exceed the dictionary's entry
            // count.
            GeneratedPlugin.DebugLog(parsed + "  assets in the AssetSizeDictionary");
            AssetSizeDictionary.instance.Finish();
            return "Assets/template/resources/" + AssetSizeDictionary.AssetSizeDictionaryResLoc + ".asset";
        }
        else
        {
           GeneratedPlugin.DebugLogError("No editor log found?");
        }
        return string.Empty;
    }

    /// <summary>
    /// Dumps the current-platform dictionary's entry count and every path with its size to the log.
    /// </summary>
    public static void TestAssetSizeDictionary()
    {
        if (AssetSizeDictionary.instance != null)
        {

            GeneratedPlugin.DebugLog("AssetSizeDictionary.instance.dictionary.Count " + AssetSizeDictionary.instance.dictionary.Count);
            foreach (KeyValuePair<string, float> kvp in AssetSizeDictionary.instance.dictionary)
            {
                GeneratedPlugin.DebugLog(kvp.Key + " " + kvp.Value.ToString());
            }
        }
        else
        {
            GeneratedPlugin.DebugLogError("No TestAssetSizeDictionary");
        }
    }

    /// <summary>
    /// Supplies the user folder name inserted into both editor log locations built by GetEditorLog.
    /// </summary>
    static string GetUserName()
    {
        return "Username";
    }


    /// <summary>
    /// Reads the editor log through a file URL with the WWW class. It uses the Windows location in
    /// the Windows editor and the macOS-style one otherwise. The empty loop spins until the read
    /// completes, blocking the calling thread.
    /// </summary>
    static string GetEditorLog()
    {
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            WWW www = new WWW("file:///C:/Users/" + GetUserName() + "/AppData/Local/Unity/Editor/Editor.log");
            while (!www.isDone){}
            return www.text;

        }
        else
        {
            WWW www = new WWW("file:///Users/" + GetUserName() + "/Library/Logs/Unity/Editor.log");
            while (!www.isDone){}
            return www.text;

        }
    }

    /// <summary>
    /// Creates an instance through the public parameterless constructor via reflection. When t has
    /// no such constructor, GetConstructor yields null and the resulting exception is caught, like
    /// any other thrown during construction, and null is returned.
    /// </summary>
    public static object GetNewObject(System.Type t)
    {
        try
        {
            System.Reflection.ConstructorInfo c = t.GetConstructor(new System.Type[]{});
            return c.Invoke(new object[]{});
        }
        catch
        {
            return null;
        }
    }
    public static void PrintObjectMemoryStats()
    {
    }
    
    
    /// <summary>
    /// Gives bytes per pixel for the listed formats; block-compressed formats use fractions, so 4
    /// bits per pixel is 0.5 bytes. Any other format logs an error and returns 0, which makes
    /// GetTextureSize return 0 and leaves CheckAsset with no computed size.
    /// </summary>
    static float GetPixelSize(TextureFormat format)
    {
        switch (format)
        {
        case TextureFormat.Alpha8: //	 Alpha-only texture format, 8 bit integer.
            return 1.0f;
        case TextureFormat.ARGB32: //	 Color with alpha texture format, 8 bits per channel.
            return 4.0f;
        case TextureFormat.ARGB4444: //	 Color with alpha texture format, 4 bit per channel.
            return 2.0f;
        case TextureFormat.ATC_RGB4: //	 Compressed color texture format.
            return 0.5f;
        case TextureFormat.ATC_RGBA8: //	 Compressed color with alpha channel texture format.
            return 1.0f;
        case TextureFormat.DXT1: //	 Compressed color texture format.
            return 0.5f;
        case TextureFormat.DXT5: //	 Compressed color with alpha channel texture format.
            return 1.0f;
        case TextureFormat.ETC_RGB4: //	 Compressed color texture format, 4 bits per pixel.
            return 0.5f;
        case TextureFormat.PVRTC_RGB2: //	 PowerVR (iOS) 2 bits/pixel compressed color texture format.
            return 0.25f;
        case TextureFormat.PVRTC_RGB4: //	 PowerVR (iOS) 4 bits/pixel compressed color texture format.
            return 0.5f;
        case TextureFormat.PVRTC_RGBA2: //	 PowerVR (iOS) 2 bits/pixel compressed with alpha channel texture format.
            return 0.25f;
        case TextureFormat.PVRTC_RGBA4: //	 PowerVR (iOS) 4 bits/pixel compressed with alpha channel texture format.
            return 0.5f;
        case TextureFormat.RGB24: //	 Color texture format, 8-bits per channel.
            return 3.0f;
        case TextureFormat.RGB565: //	 Color texture format, 5 red bits, 6 green bits and 5 blue bits.
            return 2.0f;
        case TextureFormat.RGBA32: //	 Color with alpha texture format, 8 bits per channel.
            return 4.0f;
        default :
            GeneratedPlugin.DebugLogError("Unknown Texture Format");
            return 0.0f;
        }
    }
    
    /// <summary>
    /// Sums pixel counts over mipmapCount levels, halving each dimension per level and clamping it
    /// at 1, then multiplies by bytes per pixel to give bytes. For a 4×1 texture with 3 mips, that
    /// is 4×1 + 2×1 + 1×1 = 7 pixels. A mipmapCount of 0 gives 0.
    /// </summary>
    public static float GetTextureSize(TextureFormat format, int width, int height, int mipmapCount)
    {
        float sizeInBytes = 0.0f;
        float pixelSize = GetPixelSize(format);
        
        int wCurr = width;
        int hCurr = height;
        
        int mapSize = 0;
        
        for (int m = 0; m < mipmapCount; ++m)
        {
            mapSize += (wCurr * hCurr);
            
            wCurr = wCurr >> 1; // / 2
            hCurr = hCurr >> 1; // / 2
            
            // Clamping keeps non-square chains from reaching a zero dimension, so the thin side
            // stays at 1 while the other keeps halving.
            if (wCurr < 1) wCurr = 1;
            if (hCurr < 1) hCurr = 1;
        }
        
        sizeInBytes = mapSize * pixelSize;
        
        return sizeInBytes;
    }


    /// <summary>
    /// Logs the type, the number of loaded objects of it, and each object's name on its own line.
    /// </summary>
    public static void NameObjectsOfType(System.Type type)
    {
        Object[] tex = Resources.FindObjectsOfTypeAll(type);
        string debugText = type + " " + tex.Length;
        foreach (Object o in tex)
        {
            debugText += "\n" + o.name;
        }
        Debug.Log (debugText);
    }
    

    
    /// <summary>
    /// Logs every loaded object of the type with its runtime memory in megabytes, largest first,
    /// plus their total. With storeBaseline true it records the current names for the type. With
    /// false and a stored list, it warns about names now present that were not in the baseline.
    /// </summary>
    public static void DoMemoryOfType(System.Type type, bool storeBaseline)
    {
        Object[] tex = Resources.FindObjectsOfTypeAll(type);
        System.Collections.Generic.List<Object> objectList = new System.Collections.Generic.List<Object>();
        objectList.AddRange(tex);
        // The delegate names its parameters in swapped order and compares x against y, which sorts
        // by descending Profiler.GetRuntimeMemorySize.
        objectList.Sort(
            delegate(Object y, Object x) 
            {
                return Profiler.GetRuntimeMemorySize(x).CompareTo(Profiler.GetRuntimeMemorySize(y));
            }
        );
        
        System.Collections.Generic.List<string> nameList = new System.Collections.Generic.List<string>();
        float totalSize = 0;
        foreach (Object o in objectList)
        {
            // Multiplying by 1.0f before dividing avoids integer division, so 524288 bytes counts
            // as 0.5 MB rather than 0.
            totalSize += Profiler.GetRuntimeMemorySize(o)* 1.0f / (1024*1024);
            nameList.Add(o.name);
        }
        
        
        if (storeBaseline)        
        {
            baseLineInfo[type] = nameList;
        }
        else
        {
            // Without a stored baseline for this type, no comparison happens. The check is by name
            // only: objects gone since the baseline are not reported, and a new object sharing a
            // name with a baseline object is not flagged.
            if (baseLineInfo.ContainsKey(type) == true)
            {
                System.Collections.Generic.List<string> nameListZero = baseLineInfo[type];
               
                string debugTextx = string.Empty;
                foreach (string nameStr in nameList)
                {
                   if (nameListZero.Contains(nameStr) == false)
                   {
                        debugTextx += "\n" + nameStr;
                   }
                }
                
                if (string.IsNullOrEmpty(debugTextx) == false)
                {
                    debugTextx = type.ToString() + " mismatches" + debugTextx;
                    Debug.LogWarning(debugTextx);
                }
                
            }
            
        }
        
        string debugText = type.ToString() + " total size " + totalSize;
        foreach (Object o in objectList)
        {
            debugText += "\n" + o.name + " " + Profiler.GetRuntimeMemorySize(o)* 1.0f / (1024*1024);
        }
        Debug.Log (debugText);
    }
    
    /// <summary>
    /// Counts all loaded objects by exact runtime type, logs the counts largest first and compares
    /// them with the stored baseline when storeBaseline is false. It then runs the per-type size
    /// reports and the name listing. It returns true only when a type's count differs from the
    /// baseline or the type is absent from it.
    /// </summary>
    public static bool DoMemoryStats(bool storeBaseline)
    {
        Object[] all = Resources.FindObjectsOfTypeAll(typeof(Object));

        System.Collections.Generic.Dictionary<System.Type, int> objectCountDict = new System.Collections.Generic.Dictionary<System.Type, int>();

        foreach (Object o in all)
        {
            System.Type thisType = o.GetType();
            
            if (objectCountDict.ContainsKey(thisType) == true)
            {
                objectCountDict[thisType]++;
            }
            else
            {
                objectCountDict[thisType] = 1;
            }
            
        }
        if (storeBaseline == true)
        {
            // The new dictionary replaces the baseline outright. Because comparison needs
            // storeBaseline false, a baseline call never reports mismatches.
            baselineDict = objectCountDict;
        }
 

        bool hasErrors = false;

        if (storeBaseline == false && baselineDict != null)
        {
            // Only types present now are checked. A new type warns with its full count, a changed
            // type warns with the signed difference (baseline 10, now 13, logs 3), and types that
            // vanished since the baseline are not reported.
            foreach(KeyValuePair<System.Type, int>kvp in objectCountDict)
            {
                int thisCount = kvp.Value;
                if (baselineDict.ContainsKey(kvp.Key) == false)
                {
                    hasErrors = true;
                    Debug.LogWarning(kvp.Key + " mismatch " + thisCount);
                
                    continue;
                }
                
                int baseCount = baselineDict[kvp.Key];
                if (baseCount != thisCount)
                {
                    hasErrors = true;
                    Debug.LogWarning(kvp.Key + " mismatch " + (thisCount-baseCount));
                    
                    continue;
                }
            }

        }
        System.Collections.Generic.List<TypeSorter> sortedList = new System.Collections.Generic.List<TypeSorter>();
        foreach(KeyValuePair<System.Type, int>kvp in objectCountDict)
        {
            sortedList.Add(new TypeSorter(kvp.Key, kvp.Value));
        }

        // Swapped delegate parameters again give descending order, here by count.
        sortedList.Sort(
           delegate(TypeSorter y, TypeSorter x) 
        {
            return x.count.CompareTo(y.count);
        }
        );
       
        string debugText = "object count";
        foreach (TypeSorter sorter in sortedList)
        {
            debugText += "\n" + sorter.type.Name + " " + sorter.count;
        }
        Debug.LogWarning(debugText);
        
        
        // Each call passes the same storeBaseline flag, so the name baselines for these types are
        // recorded or compared in step with the counts above.
        DoMemoryOfType(typeof(Texture), storeBaseline);
        DoMemoryOfType(typeof(Mesh), storeBaseline);
        DoMemoryOfType(typeof(AudioClip), storeBaseline);
        DoMemoryOfType(typeof(AnimationClip), storeBaseline);
        DoMemoryOfType(typeof(Material), storeBaseline);
        DoMemoryOfType(typeof(GameObject), storeBaseline);
        DoMemoryOfType(typeof(Transform), storeBaseline);
        DoMemoryOfType(typeof(Animation), storeBaseline);

        NameObjectsOfType(typeof(MUITextureAsset));

       if (hasErrors == true)
        {
            return true;
        }
        
        return false;

    }
    
}
