/*
 * Describes where a document lives: which storage kind, its connection string, the default
 * container or table, and the log table name.
 */
using System;

namespace NorlaTix.Entities
{
    class DocumentConnection
    {
        public ConnectionType Type { get; set; }
        public string ConnectionString { get; set; }
        public String Container { get; set; }
        public string LogTableName { get; set; }

        public enum ConnectionType
        {
            LEGACY,
            DATABASE,
            AZUREBLOB
        }
    }
}
