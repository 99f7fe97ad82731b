/*
 * Keeps MSAL's token cache in one file under a given directory. Binding hooks the token cache so
 * each access first reloads the file through CacheSerializer and, when the cache changed, writes
 * it back afterwards. The serializer calls CreateCacheRootDirectoryIfNotExists on this object
 * before each write. The other methods check for, create or delete files in that directory.
 */
using Microsoft.Identity.Client;
using GARTARO.C1.Framework;
using JetBrains.Annotations;

namespace GARTARO.C1.IdentityManagement;

/// <summary>
/// Used to handle an external msal cache.
/// </summary>
public class CacheCreator : ICacheCreator, ICachePathProvider
{
    private CacheSerializer m_serializer;
    /// <summary>
    /// Empty when either the directory or the file name is empty. With an empty path, loading finds
    /// no file and gives MSAL an empty cache, and writing throws and is logged.
    /// </summary>
    private string CacheFilePath {
        get
        {
            if (string.IsNullOrEmpty(m_cacheDir) || string.IsNullOrEmpty(m_cacheFileName))
            {
                return string.Empty;
            }

            return  Path.Combine(m_cacheDir, m_cacheFileName);
        }
    }

    [NotNull]
    private string m_logDirectory = string.Empty;
    [NotNull]
    private string m_cacheDir = string.Empty;
    [NotNull]
    private string m_cacheFileName = string.Empty;

    public CacheCreator([NotNull] string argCacheDir, [NotNull] string argCacheFileName, [NotNull] string argLogDirectory)
    {
        m_cacheDir = argCacheDir;
        m_cacheFileName = argCacheFileName;
        m_logDirectory = argLogDirectory;
    }

    // Attaches hooks to interact with the token cache.
    public void BindToTokenCacheCallbacks(ITokenCache argTokenCache)
    {
        // A new serializer replaces any earlier one each time this is called, and the path is read
        // again on every callback.
        m_serializer = new CacheSerializer(AddLogInfo, this);

        argTokenCache.SetBeforeAccess(args =>
        {
            m_serializer.DeserializeCache(CacheFilePath, args);
        });
        argTokenCache.SetBeforeWrite(m_serializer.BeforeSerialization);
        argTokenCache.SetAfterAccess(args =>
        {
            m_serializer.SerializeCache(CacheFilePath, args);
        });

        CreateCacheRootDirectoryIfNotExists();
    }

    private static readonly object FileLock = new object();

    public async Task RemoveCacheFilesInRootDirectory()
    {
        // Deletes only files directly in the cache directory, not subfolders. The first file that
        // fails to delete ends the loop and leaves later files in place; the error is logged
        // rather than thrown.
        await Task.Run(() =>
        {
            if (Directory.Exists(m_cacheDir) is false)
                return;

            try
            {
                DirectoryInfo dirInfo = new DirectoryInfo(m_cacheDir);

                foreach (FileInfo file in dirInfo.GetFiles())
                {
                    file.Delete();
                }
            }
            catch (Exception e)
            {
                AddLogInfo($"Msal cache error in {nameof(RemoveCacheFilesInRootDirectory)}. Message: " + e.Message);
            }
        });
    }

    public bool CacheFileExists()
    {
        try
        {
            return File.Exists(Path.Combine(m_cacheDir, m_cacheFileName));
        }
        catch (Exception e)
        {
            AddLogInfo($"Msal cache error in {nameof(CacheFileExists)}. Message: " + e.Message);
            return false;
        }
    }

    public string GetCacheFileDirectory => m_cacheDir;

    /// <summary>
    /// Returns true when the directory already exists or the file path is empty, since nothing
    /// needs creating, and false only if creation throws. The created directory is the file path's
    /// parent, which is the cache directory itself for a plain file name.
    /// </summary>
    public bool CreateCacheRootDirectoryIfNotExists()
    {
        try
        {
            if (Directory.Exists(m_cacheDir) is false && string.IsNullOrEmpty(CacheFilePath) is false)
            {
                AddLogInfo("Msal cache - root directory do not exists. Root folder will be created");
                new FileInfo(CacheFilePath).Directory?.Create();
                AddLogInfo("Msal cache - root directory creation success");
            }

            return true;
        }
        catch (Exception e)
        {
            AddLogInfo($"Msal cache error in {nameof(CreateCacheRootDirectoryIfNotExists)}. Message: " + e.Message);
        }

        return false;
    }

    private void AddLogInfo([NotNull] string argMessage)
    {
        Log.LogLine(Log.TraceLevel.Info, Log.TraceTag.IdentityManager, argMessage);
    }
}
