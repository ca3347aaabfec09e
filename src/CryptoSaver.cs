/// <summary>
/// Wraps another save backend so that file contents are encrypted on write and decrypted on read,
/// while existence checks, deletes and path lookups pass straight through to it. The two byte
/// arrays given to the constructor serve as the password and the salt for EncriptionHelper.
/// SetProvider can swap the wrapped backend later without changing them.
/// </summary>
public class CryptoSaver : ISaveBackendProvider
{
    byte[] bytes;
    byte[] key;
    ISaveBackendProvider decoratedProvider;

    public CryptoSaver(ISaveBackendProvider provider, byte[] cryptoBytes, byte[] cryptoKey)
    {
        decoratedProvider = provider;
        bytes = cryptoBytes;
        key = cryptoKey;
    }

    byte[] Decrypt(byte[] cryptedData)
    {
        // Missing or empty data gives null instead of reaching the cipher, so a missing file reads
        // back as null.
        if (cryptedData == null || cryptedData.Length == 0)
        {
            return null;
        }

        return EncriptionHelper.Decrypt(cryptedData, bytes, key);
    }

    byte[] Encrypt(byte[] plainData)
    {
        if (plainData == null || plainData.Length == 0)
        {
            return null;
        }

        return EncriptionHelper.Encrypt(plainData, bytes, key);
    }
    
    public void SetProvider(ISaveBackendProvider provider)
    {
        decoratedProvider = provider;
    }

    public bool FileExists(string filename)
    {
        return decoratedProvider.FileExists(filename);
    }

    public bool FileDelete(string filename)
    {
        return decoratedProvider.FileDelete(filename);
    }

    public bool WriteFile(string filename, byte[] data)
    {
        return decoratedProvider.WriteFile(filename, Encrypt(data));
    }

    public byte[] ReadFile(string filename)
    {
        return Decrypt(decoratedProvider.ReadFile(filename));
    }

    public string GetFilePath(string filename)
    {
        return decoratedProvider.GetFilePath(filename);
    }    
}
