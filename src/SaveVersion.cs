using UnityEngine;

/// <summary>
/// The save client use this structure to store the version
/// of the save data loaded. It's an int with the following
/// fields: 0x00MMmmpp
/// Where: <br/>
/// M = Major <br/>
/// m = Minor <br/>
/// p = Patch
/// </summary>
public static class SaveVersion
{
    /// <summary>
    /// Save version name used for debugging and to send to analytics
    /// </summary>
    public const string SAVE_VERSION_NAME = "1.0.1";

    /// <summary>
    /// Major version of the save. When a new save is activated 
    /// (ex. one from the editor) this value is compared agains the loaded
    /// save (in the case of no data this is the default). If the loaded data
    /// is one version prior then a load conversion will happen, otherwise its discarded.
    /// </summary>
    public const int SAVE_MAJOR = 1;

    /// <summary>
    /// Minor increments allow for migration support
    /// </summary>
    public const int SAVE_MINOR = 0;

    /// <summary>
    /// Patch increments are ignored during conversion and are used
    /// by the save slot to tell if it wants to overwrite itself.
    /// </summary>
    public const int SAVE_PATCH = 1;

    /// <summary>
    /// With the current constants this gives 1*65536 + 0*256 + 1 = 65537, or 0x00010001.
    /// </summary>
    public static int GetVersionID()
    {
        return MakeSaveVersion(SAVE_MAJOR, SAVE_MINOR, SAVE_PATCH);
    }

    public static int MakeSaveVersion(int major, int minor, int patch)
    {
        // Each part must lie between 0 and 255, because a larger value spills into the next field.
        // For example, minor 256 reads back as major plus one.
        return patch + (minor << 8) + (major << 16);
    }

    public static int GetMajor(int saveVersion)
    {
        // Masking keeps only eight bits, so anything above bit 23 is ignored.
        return (saveVersion >> 16) & 0xff;
    }

    public static int GetMinor(int saveVersion)
    {
        return (saveVersion >> 8) & 0xff;
    }

    public static int GetPatch(int saveVersion)
    {
        return saveVersion & 0xff;
    }

    /// <summary>
    /// Despite its name this overload builds a version, exactly as MakeSaveVersion does.
    /// </summary>
    public static int GetMajor(int major, int minor, int patch)
    {
        return patch + (minor << 8) + (major << 16);
    }
}
