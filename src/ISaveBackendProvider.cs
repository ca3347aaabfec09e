/// <summary>
/// Storage backend for save files.
/// </summary>
public interface ISaveBackendProvider
{
    bool FileExists(string filename);
    bool FileDelete(string filename);
    bool WriteFile(string filename, byte[] data);
    byte[] ReadFile(string filename);
    string GetFilePath(string filename);
}
