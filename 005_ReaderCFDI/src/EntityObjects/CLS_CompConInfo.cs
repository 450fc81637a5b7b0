/*
 * Pairs a company RFC with a value named Conn. Their column names are exposed both as constants in
 * Fields and as instance getters in FieldNames.
 */
namespace ReaderCFDI.EntityObjects
{
    public class CLS_CompConInfo
    {
        #region Fields

        public string RFC { get; set; } 
        public string Conn { get; set; }
        #endregion
        public CLS_CompConInfo()
        {
            RFC = RFC; 
            Conn = Conn;
        }
        /// <summary>
        /// Constants matching the property names, so they can be used where a compile-time string
        /// is required.
        /// </summary>
        public class Fields
        {
            public const string RFC = "RFC";
            public const string Conn = "Conn";
        }

        public class FieldNames
        {
            public string RFC
            {
                get
                {
                    return "RFC";
                }
            }

            public string Conn
            {
                get
                {
                    return "Conn";
                }
            }
           
        }
    }
}
