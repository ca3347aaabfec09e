using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Game data slot represents the storage of one game slot data.
/// It contains all variables that must be serialized or disk stored.
/// </summary>
[Serializable]
public class GameDataSlot
{
    /// <summary>
    /// Version name of the save when it was stored.
    /// </summary>
    public string version;

    /// <summary>
    /// The type of game that this slot represents.
    /// </summary>
    public int gameMode;

    /// <summary>
    /// Time of day tick. This is kept here since it updates
    /// outside of the save loop. If save is disabled and then 
    /// made enabled then the next value should update this.
    /// </summary>
    public long saveTick;
    
    /// <summary>
    /// The header contains all references used by the GameDataSlotHeader class
    /// </summary>
    public DataSlotHeader header;
    
    /// <summary>
    /// Data can be stored in many forms but most likely will be eithe JSON, Bson,
    /// or binary data. When we serialize this class at a minimum we store the version,
    /// header, and data buffer into the save file.
    /// </summary>
    public byte[] serializedData;

    /// <summary>
    /// Default constructor
    /// </summary>
    public GameDataSlot()
    {
        header = new DataSlotHeader();
        // The header must exist before Reset, because Reset calls header.Init.
        Reset();
    }

    /// <summary>
    /// Resets everything.
    /// </summary>
    public void Reset()
    {
        gameMode = 0;
        saveTick = 0;
        version = null;
        serializedData = null;
        header.Init();
    }

    /// <summary>
    /// Determines whether this instance is valid. This just
    /// means is it potential a save preset.
    /// </summary>
    /// <returns>
    ///    true if this instance is valid; otherwise, false.
    /// </returns>
    public bool IsValid()
    {
        // Both a non-zero game mode and a version are required, so a freshly reset slot is
        // invalid.
        return gameMode != 0 && version != null;
    }

    /// <summary>
    /// Records whether this instance has data (if it don't then its just left over 
    /// info etc.)
    /// </summary>
    /// <returns>true/false</returns>
    public bool HadData()
    {
        return (serializedData != null);
    }

    /// <summary>
    /// Takes a serialized buffer and sets all variables accordingly.
    /// </summary>
    /// <param name="buffer">Buffer - this contains all data to be restored.</param>
    public void ReadFromBuffer(byte[] buffer)
    {
        using (MemoryStream memoryStream = new MemoryStream(buffer))
        {
            using (BinaryReader reader = new BinaryReader(memoryStream))
            {
                // The fields are read in the same order WriteToBuffer writes them. Reordering
                // either side corrupts every slot already saved.
                version = reader.ReadString();
                saveTick = reader.ReadInt64();
                gameMode = reader.ReadInt32();
                header.Deserialize(reader);
                // The length prefix comes from the buffer, so a truncated buffer makes ReadBytes
                // return fewer bytes rather than throw.
                int serializedLen = reader.ReadInt32();
                serializedData = reader.ReadBytes(serializedLen);
            }
        }
    }

    /// <summary>
    /// Writes the serialized data in the class to a buffer.
    /// </summary>
    /// <returns>The to buffer.</returns>
    public byte[] WriteToBuffer()
    {
        using (MemoryStream memoryStream = new MemoryStream())
        {
            using (BinaryWriter writer = new BinaryWriter(memoryStream))
            {
                // BinaryWriter.Write(string) throws on null, so version must be set before
                // writing, and a reset slot cannot be written.
                writer.Write(version);
                writer.Write(saveTick);
                writer.Write(gameMode);
                // The header is validated just before it is serialized, so invalid header state
                // fails here instead of being stored.
                header.Validate();
                header.Serialize(writer);
                // serializedData must not be null, because a slot without data throws here.
                writer.Write(serializedData.Length);
                writer.Write(serializedData);
            }
            // ToArray is called after the writer is disposed, because disposing flushes the
            // writer. The stream's buffer can still be read after that.
            return memoryStream.ToArray();
        }
    }
}
