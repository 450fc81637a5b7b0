// Stand-in for CloudStorage.Entities.GetFileParams of the maker's Azure blob wrapper (what part 003 sets).
namespace CloudStorage.Entities
{
    public class GetFileParams
    {
        public string ConnectionString { get; set; }
        public string ContainerName { get; set; }
        public string FileName { get; set; }
    }
}
