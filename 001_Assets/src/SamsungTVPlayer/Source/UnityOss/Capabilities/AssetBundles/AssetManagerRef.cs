using System;
using Newtonsoft.Json;

// The name of an asset in the AssetManager. The data files write it as the plain name string.
[Serializable]
[JsonConverter(typeof(AssetManagerRef.NameConverter))]
public class AssetManagerRef
{
    public string name = string.Empty;

    public AssetManagerRef()
    {
    }

    public AssetManagerRef(string nameIn)
    {
        name = nameIn;
    }

    public static implicit operator string(AssetManagerRef amr)
    {
        return amr == null ? null : amr.name;
    }
    public static implicit operator AssetManagerRef(string nameIn)
    {
        return new AssetManagerRef(nameIn);
    }

    public override string ToString()
    {
        return name;
    }

    class NameConverter : JsonConverter<AssetManagerRef>
    {
        public override AssetManagerRef ReadJson(JsonReader reader, Type objectType, AssetManagerRef existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            return reader.TokenType == JsonToken.Null ? null : new AssetManagerRef((string)reader.Value);
        }

        public override void WriteJson(JsonWriter writer, AssetManagerRef value, JsonSerializer serializer)
        {
            writer.WriteValue(value.name);
        }
    }
}
