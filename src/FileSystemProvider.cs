/*
 * Stores save files as plain files in a SaveGame folder under Unity's persistent data path and
 * maps each file name to a path inside it. Writes and reads create the folder when it is missing.
 * Writes turn disk-full IO errors into DiskFullException, and reads log other IO failures before
 * rethrowing them.
 */
using System.IO;

using UnityEngine;
using System.Runtime.InteropServices;

/// <summary>
/// This class is a custom provider for disk save system.
/// This class save the data in Persistent Data folder.
/// </summary>
public class FileSystemProvider : AbstractProvider
{
    const long ERROR_HANDLE_DISK_FULL = 0x27L;
    const long ERROR_DISK_FULL = 0x70L;

    private string basePath;

    public FileSystemProvider()
    {

    }

    string GetRoot()
    {
        // For example, slot.sav maps to persistentDataPath/SaveGame/slot.sav.
        return Application.persistentDataPath + "/SaveGame/";
    }

    public override string GetFilePath(string filename)
    {
        return GetRoot() + filename;
    }

    public override bool FileExists(string filename)
    {
        string filePath = GetFilePath(filename);
        return File.Exists(filePath);
    }

    public override string[] GetFilesList()
    {
        string root = GetRoot();

		if (Directory.Exists(root)) {
			// Returns full paths rather than bare names, and only files ending in .sav; a missing
			// folder gives an empty array.
			return Directory.GetFiles(root, "*.sav");
		} else {
			return new string[0];
		}
    }

    public override bool FileDelete(string filename)
    {
        string filePath = GetFilePath(filename);
        if (File.Exists(filePath))
        {
            File.Delete(filePath);
            return true;
        }
        else
        {
            return false;
        }        
    }

    public override bool WriteFile(string filename, byte[] data)
    {
        string filePath = GetFilePath(filename);

        CreateDirectoryIfNotExist(filePath);

        try
        {
            // File.Create overwrites any existing file, so each write replaces the whole previous
            // contents.
            using (FileStream file = File.Create(filePath))
            {
                file.Write(data, 0, data.Length);
                file.Flush();
            }
        }
        catch (IOException e)
        {
            // Keeps only the low 16 bits of the HRESULT, where the Win32 error code sits, so the
            // result can be compared with the two disk-full codes.
            int hr = Marshal.GetHRForException(e) & 0xFFFF;

            if (hr == ERROR_HANDLE_DISK_FULL || hr == ERROR_DISK_FULL)
            {
                throw new DiskFullException(e);
            }
            else
            {
                throw;
            }
        }

        return true;
    }

    public override byte[] ReadFile(string filename)
    {
        string filePath = GetFilePath(filename);
        CreateDirectoryIfNotExist(filePath);

        // A missing file is reported as null rather than as an exception.
        if (!File.Exists(filePath))
        {
            return null;
        }

        try
        {
            return File.ReadAllBytes(filePath);
        }
        catch (DirectoryNotFoundException)
        {
            // A missing folder reaches callers as a FileNotFoundException.
            throw new FileNotFoundException("Directory not found");
        }
        catch (FileNotFoundException)
        {
            throw;
        }
        catch (FileLoadException e)
        {
            dbg.LogException(e);
            throw;
        }
        catch (IOException e)
        {
            dbg.LogException(e);
            throw;
        }
    }

    void CreateDirectoryIfNotExist(string fullPath)
    {
        string directory = Path.GetDirectoryName(fullPath);
        if (!Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
        }
    }
}
