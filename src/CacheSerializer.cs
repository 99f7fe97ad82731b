using JetBrains.Annotations;
using Microsoft.Identity.Client;
using System.Security.Cryptography;

namespace GARTARO.C1.IdentityManagement;

public class CacheSerializer
{
    private static readonly object FileLock = new object();
    [NotNull]
    private readonly Action<string> m_logFunction;

    [NotNull]
    private readonly ICachePathProvider m_cachePathProvider;

    public CacheSerializer([NotNull] Action<string> argLogfunction, [NotNull] ICachePathProvider argCachePathProvider)
    {
        m_logFunction = argLogfunction;
        m_cachePathProvider = argCachePathProvider;
    }

    //Call before specific action
    // Triggered right before MSAL needs to access the cache. Reload the cache from the persistent store in case it changed since the last access.
    public bool DeserializeCache([NotNull] string argCacheFilePath, TokenCacheNotificationArgs args)
    {
        lock (FileLock)
        {
            try
            {
                // Runs under a static lock shared by all serializer instances, so reads and writes
                // of the file never overlap within the process.
                m_logFunction($"Msal cache - before access invoked, HasTokens = {args.HasTokens} Account = {args.Account?.HomeAccountId}");

                // A missing file passes null, giving MSAL an empty cache. Decryption uses the current
                // user's scope, so other users on this machine cannot decrypt the file, and a file from
                // another user or machine fails and is logged.
                args.TokenCache.DeserializeMsalV3(!File.Exists(argCacheFilePath)
                    ? null
                    : Unprotect(File.ReadAllBytes(argCacheFilePath)));

                m_logFunction($"Msal cache - before access, HasTokens = {args.HasTokens} Account = {args.Account?.HomeAccountId} file deserialization was success");

                return true;
            }
            catch (Exception e)
            {
                m_logFunction($"Msal cache error in {nameof(DeserializeCache)}. Message: " + e.Message);
                return false;
            }
        }
    }

    // A file written for the whole machine by an earlier version still loads; the next change
    // writes it back for the current user.
    private static byte[] Unprotect([NotNull] byte[] argEncryptedCache)
    {
        try
        {
            return ProtectedData.Unprotect(argEncryptedCache, null, DataProtectionScope.CurrentUser);
        }
        catch (CryptographicException)
        {
            return ProtectedData.Unprotect(argEncryptedCache, null, DataProtectionScope.LocalMachine);
        }
    }

    //Triggered right before MSAL needs to write to the cache.
    public void BeforeSerialization(TokenCacheNotificationArgs args)
    {
        m_logFunction($"Msal cache - before write invoked, HasTokens= {args.HasTokens} Account = {args.Account?.HomeAccountId}");
    }

    //Used after specific action
    // Triggered right after MSAL accessed the cache.
    public bool SerializeCache([NotNull] string argCacheFilePath, TokenCacheNotificationArgs args)
    {
        // Skipping unchanged state avoids rewriting the encrypted file after every read.
        if (args.HasStateChanged is false)
        {
            return true;
        }

        // Checked outside the lock, so directory creation is not serialized with the write.
        if (m_cachePathProvider.CreateCacheRootDirectoryIfNotExists() is false)
        {
            m_logFunction("Msal cache - cache root directory has not beed created. Serialization failed!");

            return false;
        }

        lock (FileLock)
        {
            try
            {
                //if the access operation resulted in a cache update.
                m_logFunction($"Msal cache - after access invoked, HasTokens = {args.HasTokens} Account = {args.Account?.HomeAccountId}");

                // Overwrites the whole file with the current cache encrypted for this user.
                File.WriteAllBytes(argCacheFilePath, ProtectedData.Protect(args.TokenCache.SerializeMsalV3(), null, DataProtectionScope.CurrentUser));

                m_logFunction($"Msal cache - after access, HasTokens = {args.HasTokens} Account = {args.Account?.HomeAccountId} file serialization was success");

                return true;
            }
            catch (Exception e)
            {
                m_logFunction($"Msal cache error in {nameof(SerializeCache)}. Message: " + e.Message);
                return false;
            }
        }
    }
}
