/*
 * Converts SaveGameData to bytes and back with Newtonsoft.Json, either as JSON text encoded as
 * ASCII or as BSON when useBinary is set. The settings built in the constructor are shared by
 * every call and hold the two converters used when reading save data and entries. useBinary must
 * have the same value when reading as when the bytes were written. Any failure is logged and
 * replaced by a SaveException.
 */
using System;
using System.IO;
using System.Text;

using Newtonsoft.Json;
using Newtonsoft.Json.Bson;

/// <summary>
/// Custom interface to serialize/deserialize SaveGameData.
/// </summary>
public class JsonSerializer : ISaveSerializer
{
    JsonSerializerSettings settings;

    public bool useBinary = false;

    public JsonSerializer(ISaveFactory factory)
    {
        settings = new JsonSerializerSettings();
        // Auto writes a $type name only where the runtime type differs from the declared one, so
        // subclasses of saved entries read back as the right type; Simple leaves the assembly
        // version details out of that name.
        settings.TypeNameHandling = TypeNameHandling.Auto;
        settings.TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple;
        RegisterConvertersTypes(factory);
    }

    public void RegisterConvertersTypes(ISaveFactory factory)
    {
        settings.Converters.Add(new SaveGameData.SaveDataConverter());
        settings.Converters.Add(new SaveEntryConverter(factory));
    }
    
    /// <summary>
    /// Serialize game data.
    /// </summary>
    /// <param name="data">Game data to serialize</param>
    /// <returns>Array of serialized byte</returns>
    public byte[] Save(SaveGameData data)
    {
        try
        { 
            if (useBinary)
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    using (new BinaryWriter(ms))
                    {
                        Newtonsoft.Json.JsonSerializer jsonSerializer = Newtonsoft.Json.JsonSerializer.CreateDefault(settings);
                        jsonSerializer.Serialize(new BsonWriter(ms), data);
                    }

                    return ms.ToArray();
                }
            }
            else
            {
                StringBuilder stringBuilder = new StringBuilder();
                using (TextWriter writer = new StringWriter(stringBuilder))
                {
                    Newtonsoft.Json.JsonSerializer jsonSerializer = Newtonsoft.Json.JsonSerializer.CreateDefault(settings);
                    jsonSerializer.Serialize(writer, data);
                }

                string str = stringBuilder.ToString();
                // Encoding.ASCII turns any character above 127 into '?', and Read decodes with the
                // same encoding.
                return Encoding.ASCII.GetBytes(str);
            }           
        }
        catch (Exception e)
        {
            dbg.LogException(e);
            // Callers only see the SaveException; the original exception survives only in the log.
            throw new SaveException("Non serializable json data");
        }       
    }

    /// <summary>
    /// Deserialize rawData
    /// </summary>
    /// <param name="rawData">Serialized array of data</param>
    /// <returns></returns>
    public SaveGameData Read(byte[] rawData)
    {
        try
        {
            if (useBinary)
            {
                using (MemoryStream memory = new MemoryStream(rawData))
                using (new BinaryReader(memory))
                {
                    Newtonsoft.Json.JsonSerializer jsonSerializer = Newtonsoft.Json.JsonSerializer.CreateDefault(settings);
                    return jsonSerializer.Deserialize<SaveGameData>(new BsonReader(memory));
                }
            }
            else
            {
                string str = Encoding.ASCII.GetString(rawData);
                using (TextReader reader = new StringReader(str))
                {
                    Newtonsoft.Json.JsonSerializer jsonSerializer = Newtonsoft.Json.JsonSerializer.CreateDefault(settings);
                    // Reads a single SaveGameData from the text, and with TypeNameHandling.Auto
                    // any $type names in it choose the concrete entry classes.
                    return jsonSerializer.Deserialize<SaveGameData>(new JsonTextReader(reader));
                }
            }        
        }
        catch (Exception e)
        {
            dbg.LogException(e);
            throw new SaveException("Unable to deserialze from json");
        }
    }
}
