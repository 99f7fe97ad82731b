// Stand-in for Windows' DPAPI (System.Security.Cryptography.ProtectedData), compiled only where the
// served package cannot run (not Windows). It really encrypts: AES-GCM under a key derived from this
// machine's name, the user's name for CurrentUser scope, and the optional entropy, with the nonce and
// tag stored before the cipher text, so data written on another machine or, in CurrentUser scope, by
// another user fails to decrypt.
using System.Text;

namespace System.Security.Cryptography;

internal enum DataProtectionScope
{
    CurrentUser,
    LocalMachine
}

internal static class ProtectedData
{
    private const int c_nonceSize = 12;
    private const int c_tagSize = 16;

    public static byte[] Protect(byte[] userData, byte[] optionalEntropy, DataProtectionScope scope)
    {
        byte[] nonce = RandomNumberGenerator.GetBytes(c_nonceSize);
        byte[] tag = new byte[c_tagSize];
        byte[] cipherText = new byte[userData.Length];
        using AesGcm aes = new AesGcm(CreateKey(optionalEntropy, scope), c_tagSize);
        aes.Encrypt(nonce, userData, cipherText, tag);
        return [.. nonce, .. tag, .. cipherText];
    }

    public static byte[] Unprotect(byte[] encryptedData, byte[] optionalEntropy, DataProtectionScope scope)
    {
        byte[] plainText = new byte[encryptedData.Length - c_nonceSize - c_tagSize];
        using AesGcm aes = new AesGcm(CreateKey(optionalEntropy, scope), c_tagSize);
        aes.Decrypt(encryptedData.AsSpan(0, c_nonceSize), encryptedData.AsSpan(c_nonceSize + c_tagSize),
            encryptedData.AsSpan(c_nonceSize, c_tagSize), plainText);
        return plainText;
    }

    private static byte[] CreateKey(byte[] optionalEntropy, DataProtectionScope scope)
    {
        string owner = Environment.MachineName + (scope == DataProtectionScope.CurrentUser ? "\\" + Environment.UserName : string.Empty);
        return SHA256.HashData(Encoding.UTF8.GetBytes(owner).Concat(optionalEntropy ?? []).ToArray());
    }
}
