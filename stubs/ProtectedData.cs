// Stand-in for Windows' DPAPI (System.Security.Cryptography.ProtectedData), compiled only where the
// served package cannot run (not Windows). It really encrypts: AES under a key derived from this
// machine's name and the optional entropy, the IV stored before the cipher text, so data written on
// another machine fails to decrypt. The scope is not told apart: both are bound to the machine.
using System.Text;

namespace System.Security.Cryptography;

internal enum DataProtectionScope
{
    CurrentUser,
    LocalMachine
}

internal static class ProtectedData
{
    public static byte[] Protect(byte[] userData, byte[] optionalEntropy, DataProtectionScope scope)
    {
        using Aes aes = CreateAes(optionalEntropy);
        return aes.IV.Concat(aes.EncryptCbc(userData, aes.IV)).ToArray();
    }

    public static byte[] Unprotect(byte[] encryptedData, byte[] optionalEntropy, DataProtectionScope scope)
    {
        using Aes aes = CreateAes(optionalEntropy);
        int ivLength = aes.BlockSize / 8;
        return aes.DecryptCbc(encryptedData.AsSpan(ivLength), encryptedData.AsSpan(0, ivLength));
    }

    private static Aes CreateAes(byte[] optionalEntropy)
    {
        Aes aes = Aes.Create();
        aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(Environment.MachineName).Concat(optionalEntropy ?? []).ToArray());
        return aes;
    }
}
