/*
 * Specializes the file cache controller for CMax archive models, resolving file paths against the
 * mapping's default data folder.
 */
using FipMobile.Files;
using Ralsanex.Fip.Models.Files;
using Ralsanex.Fip.Models.Services;

namespace FipMobile.File.Cache
{
    public class CmaxFileCacheController : CacheController<CMaxArchiveFileModel>
    {
        public CmaxFileCacheController(MySimpleCache cacheService, IFilesInfo directoriesMapping) : base(cacheService, directoriesMapping.DefaultDataFolder)
        {
        }
    }
}
