/*
 * Holds the book, field and user for which StorageManager can fix one configuration for all its
 * calls.
 */
namespace NorlaTix.Entities
{
    public class FilterConnection
    {
        public int BookId { get; set; }
        public string FieldName { get; set; }
        public string UserName { get; set; }
    }
}
