/*
 * Holds one email template as plain settable properties, with nested FieldName constants naming
 * the field behind each property.
 */
namespace ServerZeroCore.EntityObjects
{
    public class CLS_EmailTemplate_Info
    {
        public class FieldName
        {
            /// <summary>
            /// Id maps to NUM_DOC, while every other constant equals its property's name.
            /// </summary>
            public const string Id = "NUM_DOC";
            public const string Key = "Key";
            public const string Receivers = "Receivers";
            public const string CC = "CC";
            public const string Subject = "Subject";
            public const string Body = "Body";
        }

        public int Id { get; set; }
        public string Key { get; set; }
        public string Receivers { get; set; }
        public string CC { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
    }
}
