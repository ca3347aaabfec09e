/// <summary>
/// Base for storage backends: each subclass implements these six file operations against its own
/// store.
/// </summary>
public abstract class AbstractProvider : ISaveBackendProvider
{
    public abstract bool FileExists(string filename);
    public abstract bool FileDelete(string filename);
    public abstract bool WriteFile(string filename, byte[] data);
    public abstract byte[] ReadFile(string filename);
    public abstract string GetFilePath(string filename);
    public abstract string[] GetFilesList();
}
