// Stand-in for Steamworks.NET's SteamRemoteStorage: an in-memory cloud file store with a 100 MB quota.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamRemoteStorage
    {
        const ulong TotalBytes = 100UL * 1024UL * 1024UL;

        static readonly List<string> names = new List<string>();
        /// <summary>
        /// Files live only in memory for the process lifetime and are never synced, unlike Steam
        /// Cloud, which persists them.
        /// </summary>
        static readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();

        /// <summary>
        /// The cloud is always reported as enabled, while the real calls reflect the app and
        /// account settings.
        /// </summary>
        public static bool IsCloudEnabledForApp() { return true; }
        public static bool IsCloudEnabledForAccount() { return true; }

        static ulong UsedBytes()
        {
            ulong used = 0;
            foreach (byte[] data in files.Values)
            {
                used += (ulong)data.Length;
            }
            return used;
        }

        public static bool GetQuota(out ulong pnTotalBytes, out ulong puAvailableBytes)
        {
            pnTotalBytes = TotalBytes;
            puAvailableBytes = TotalBytes - UsedBytes();
            return true;
        }

        public static int GetFileCount()
        {
            return names.Count;
        }

        public static string GetFileNameAndSize(int iFile, out int pnFileSizeInBytes)
        {
            if (iFile < 0 || iFile >= names.Count)
            {
                pnFileSizeInBytes = 0;
                return "";
            }
            pnFileSizeInBytes = files[names[iFile]].Length;
            return names[iFile];
        }

        public static bool FileExists(string pchFile)
        {
            return pchFile != null && files.ContainsKey(pchFile);
        }

        public static bool FileDelete(string pchFile)
        {
            if (!FileExists(pchFile))
            {
                return false;
            }
            files.Remove(pchFile);
            names.Remove(pchFile);
            return true;
        }

        public static bool FileWrite(string pchFile, byte[] pvData, int cubData)
        {
            if (pchFile == null || pvData == null || cubData < 0 || cubData > pvData.Length)
            {
                return false;
            }
            byte[] old;
            ulong freed = files.TryGetValue(pchFile, out old) ? (ulong)old.Length : 0UL;
            if ((ulong)cubData > TotalBytes - UsedBytes() + freed)
            {
                return false;
            }
            byte[] copy = new byte[cubData];
            Array.Copy(pvData, copy, cubData);
            if (old == null)
            {
                names.Add(pchFile);
            }
            files[pchFile] = copy;
            return true;
        }

        public static int GetFileSize(string pchFile)
        {
            byte[] data;
            return pchFile != null && files.TryGetValue(pchFile, out data) ? data.Length : 0;
        }

        public static int FileRead(string pchFile, byte[] pvData, int cubDataToRead)
        {
            byte[] data;
            if (pchFile == null || pvData == null || !files.TryGetValue(pchFile, out data))
            {
                return 0;
            }
            int count = Math.Min(Math.Min(cubDataToRead, data.Length), pvData.Length);
            Array.Copy(data, pvData, count);
            return count;
        }
    }
}
