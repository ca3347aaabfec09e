using UnityEngine;

/// <summary>
/// Provider backed by Steam Remote Storage; file names are used as given, with no folder.
/// </summary>
public class SteamCloudSave : AbstractProvider
{
    public enum ErrorType
    {
        None,
        IOError,
        WriteError
    }

    public SteamCloudSave()
    {
    }

    public static bool CanUseCloud()
    {
        // Without an initialized SteamManager there is no cloud; otherwise both the app and the
        // account must allow it.
        if(!SteamManager.Initialized)
        {
            return false;
        }

        return Steamworks.SteamRemoteStorage.IsCloudEnabledForApp() &&
               Steamworks.SteamRemoteStorage.IsCloudEnabledForAccount();
    }

    /// <summary>
    /// Get the users Steam Cloud storage quota.
    /// </summary>
    /// <param name="quota">Total size of the cloud storage available.</param>
    /// <param name="quotaAvailable">Number of bytes still available.</param>
    public void GetQuota(out ulong quota, out ulong quotaAvailable)
    {
        // Both values are in bytes.
        Steamworks.SteamRemoteStorage.GetQuota(out quota, out quotaAvailable);
    }

    /// <summary>
    /// Get list of files stored on remote storage
    /// </summary>
    /// <returns></returns>
    public override string[] GetFilesList()
    {
        if (SteamManager.Initialized)
        {
            int fileCount = Steamworks.SteamRemoteStorage.GetFileCount();
            var files = new string[fileCount];

            int outSize;

            for (int i = 0; i < fileCount; i++)
            {
                // Lists every file in the app's remote storage, not only .sav files as
                // FileSystemProvider does.
                files[i] = Steamworks.SteamRemoteStorage.GetFileNameAndSize(i, out outSize);
            }

            return files;
        }

        return new string[0];
    }

    /// <summary>
    /// Returns the full path to @a filename
    /// </summary>
    /// <param name="filename"></param>
    /// <returns></returns>
    public override string GetFilePath(string filename)
    {
        // Cloud files have no local path; the name itself identifies the file.
        return filename;
    }

    /// <summary>
    /// Checks if a file exists in the Steam Cloud backing store.
    /// </summary>
    /// <param name="filename"></param>
    /// <returns></returns>
    public override bool FileExists(string filename)
    {
        return Steamworks.SteamRemoteStorage.FileExists(filename);
    }

    /// <summary>
    /// Deletes a file in the Steam Cloud backing store.
    /// </summary>
    /// <param name="filename"></param>
    /// <returns></returns>
    public override bool FileDelete(string filename)
    {
        return Steamworks.SteamRemoteStorage.FileDelete(filename);
    }

    public override bool WriteFile(string filename, byte[] data)
    {
        // Failure is reported by the returned flag rather than an exception, so no
        // DiskFullException comes from here.
        return Steamworks.SteamRemoteStorage.FileWrite(filename, data, data.Length);
    }

    public override byte[] ReadFile(string filename)
    {
        if (!Steamworks.SteamRemoteStorage.FileExists(filename))
        {
            return null;
        }

        // get file size
        int fileSize = Steamworks.SteamRemoteStorage.GetFileSize(filename);

        // An empty file is treated as missing and returns null, just as CryptoSaver treats empty
        // data.
        if (fileSize == 0)
        {
            return null;
        }

        // create buffer big enough to hold file contents and read it in
        byte[] fileContents = new byte[fileSize];

        int read = Steamworks.SteamRemoteStorage.FileRead(filename, fileContents, fileSize);

        // A short read discards the buffer and returns null, so callers never get partial data.
        if (read != fileSize)
        {
            fileContents = null;
        }

        return fileContents;
    }
}
