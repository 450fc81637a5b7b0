// Stand-in for CloudStorage.Entities.SaveFileParams of the maker's Azure blob wrapper (what part 003 sets).
using System.IO;

namespace CloudStorage.Entities
{
    public class SaveFileParams : GetFileParams
    {
        public Stream FileData { get; set; }
    }
}
