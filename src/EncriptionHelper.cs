/*
 * Encrypts and decrypts byte arrays with AES, deriving both the key and the IV from a password and
 * a salt through Rfc2898DeriveBytes with 1000 iterations. Both methods derive them in the same
 * way, so data decrypts correctly only when both calls get the same password and salt. Encrypt
 * turns any failure into null, while Decrypt lets exceptions reach its caller.
 */
using System;
using System.IO;
using System.Security.Cryptography;

public static class EncriptionHelper
{
    public static byte[] Encrypt(byte[] dataToEncrypt, byte[] password, byte[] salt)
    {
        try
        {
            Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(password, salt, 1000);

            // Encrypt the file.
            using (AesManaged aes = new AesManaged())
            {
                aes.Key = pdb.GetBytes(aes.KeySize / 8);
                // Reset restarts the derivation, so the IV is taken from the start of the same
                // byte stream as the key.
                pdb.Reset();
                aes.IV = pdb.GetBytes(aes.BlockSize / 8);

                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        // Disposing the CryptoStream writes the final padded block, which is why
                        // the MemoryStream is read only after this using block ends.
                        cryptoStream.Write(dataToEncrypt, 0, dataToEncrypt.Length);
                    }

                    return memoryStream.ToArray();
                }
            }
        }
        catch (Exception)
        {
            return null;
        }
    }

    public static byte[] Decrypt(byte[] dataToDecrypt, byte[] password, byte[] salt)
    {
        Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(password, salt, 1000);
        byte[] rawData;

        // Decrypt the file.
        using (AesManaged aes = new AesManaged())
        {
            aes.Key = pdb.GetBytes(aes.KeySize / 8);
            pdb.Reset();
            aes.IV = pdb.GetBytes(aes.BlockSize / 8);

            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (CryptoStream cryptoStream = new CryptoStream(memoryStream, aes.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    cryptoStream.Write(dataToDecrypt, 0, dataToDecrypt.Length);
                }

                rawData = memoryStream.ToArray();
            }
        }

        return rawData;
    }
}
