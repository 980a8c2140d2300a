/*
 * Turns text into AES ciphertext written as Base64, and back. Both directions build their Aes
 * object from the same passphrase-derived key and IV, so Decrypt reverses only what this class's
 * Encrypt wrote.
 */
using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>Encrypts level files (AES, Base64 text) so that they are not edited by hand once shipped.</summary>
public static class StringEncryption
{
    private const string PASSPHRASE = "Lannodex level data";

    private static Aes CreateAes()
    {
        var aes = Aes.Create();
        using (var sha = SHA256.Create())
        {
            // The SHA-256 of the passphrase's UTF-8 bytes gives the 32-byte key that AES-256
            // needs.
            aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(PASSPHRASE));
        }
        aes.IV = new byte[16];
        return aes;
    }

    public static string Encrypt(string plainText)
    {
        using (Aes aes = CreateAes())
        using (ICryptoTransform encryptor = aes.CreateEncryptor())
        {
            byte[] plain = Encoding.UTF8.GetBytes(plainText);
            // With the default padding, the output fills whole 16-byte blocks. For example, 5
            // plain bytes become 16 bytes, which is 24 Base64 characters.
            return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
        }
    }

    public static string Decrypt(string encryptedText)
    {
        using (Aes aes = CreateAes())
        using (ICryptoTransform decryptor = aes.CreateDecryptor())
        {
            byte[] encrypted = Convert.FromBase64String(encryptedText);
            return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(encrypted, 0, encrypted.Length));
        }
    }
}
