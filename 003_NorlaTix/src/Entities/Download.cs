/*
 * Adds to a filter the local folder to write into and the file names to fetch.
 */
namespace NorlaTix.Entities
{
    public class Download : Filter
    {
        public string OutFolderPath { get; set; }
        public string[] FileNames { get; set; }

        
    }
}
