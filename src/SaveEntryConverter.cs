/*
 * Newtonsoft.Json uses this converter only when reading: for a subclass of BaseSaveEntry it asks
 * the save factory for an instance and fills it from the JSON, instead of letting the serializer
 * construct one. Because CanWrite is false, writing uses the default serialization.
 */
using System;

using Newtonsoft.Json;

public class SaveEntryConverter : JsonConverter
{
    ISaveFactory __saveFactory;
    
    public SaveEntryConverter(ISaveFactory factory)
    {
        __saveFactory = factory;
    }

    public override bool CanRead
    {
        get
        {
            return true;
        }
    }

    public override bool CanWrite
    {
        get
        {
            return false;
        }
    }

    public override bool CanConvert(Type objectType)
    {
        // IsSubclassOf is false for BaseSaveEntry itself, so only derived types use this
        // converter.
        return objectType.IsSubclassOf(typeof(BaseSaveEntry));
    }

    public BaseSaveEntry Create(Type objectType)
    {
        return __saveFactory.Create(objectType);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null)
        {
            return null;
        }

        BaseSaveEntry baseSaveEntry = Create(objectType);

        if (baseSaveEntry == null)
        {
            throw new JsonSerializationException("No object created.");
        }

        // Populate copies only the properties present in the JSON, so any missing ones keep the
        // values the factory set.
        serializer.Populate(reader, baseSaveEntry);
        return baseSaveEntry;
    }
    
    public override void WriteJson(JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
    {
        throw new NotSupportedException();
    }
}
