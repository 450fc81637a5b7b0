/*
 * Selects what to download; passed to the PHP scripts as its integer value.
 */
namespace SATDownloaderCore.Entities.Enums
{
    public enum DownloadType
    {
        Both = 0,
        CFDI = 1,
        Metadata = 2,
    }
}
