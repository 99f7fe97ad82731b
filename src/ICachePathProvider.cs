/*
 * Lets a caller create the cache root directory when it is missing.
 */
namespace GARTARO.C1.IdentityManagement;

public interface ICachePathProvider
{
    bool CreateCacheRootDirectoryIfNotExists();
}
