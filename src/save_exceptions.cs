using UnityEngine;
using System.IO;
using Newtonsoft.Json;

/// <summary>
/// base exception for save system
/// </summary>
public class SaveException : System.Exception
{
    public SaveException(string message)
        : base(message)
    {
    }

    public SaveException(string message, System.Exception e)
        : base(message, e)
    {
    }
}

/// <summary>
/// exception for the case that the disk's space is full
/// </summary>
public class DiskFullException : SaveException
{
    /// <summary>
    /// The disk's IOException is kept as the inner exception, so the original error is not lost.
    /// </summary>
    public DiskFullException(IOException baseExcepion)
        : base("Not Enough Space", baseExcepion)
    {
    }
}

/// <summary>
/// this is for if the save file is corrupted
/// </summary>
public class SaveCorruptedException : SaveException
{
    public SaveCorruptedException(string message):
    base(message)
    {
    }
}
