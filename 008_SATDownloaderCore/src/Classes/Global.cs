/*
 * Settings holder; CancelledVerification reads ProjectId to name its per-project import lock file.
 */
namespace SATDownloaderCore.Classes
{
    public class Global
    {
        public string EbookConnectionString { get; set; }
        public string PasswordConnectionString { get; set; }
        public string ProjectName { get; set; }
        public int ProjectId { get; set; }

        public Global() { }
    }
}
