/*
 * Models one grouping record: its name, description, print name, parent, data source, voucher type
 * and default flag, plus a running Counter and Total. The same column names are exposed twice, as
 * constants in DataBaseFieldName and as instance getters in FieldNames, so callers can use either
 * form. In both lists Id maps to the column "Num_Doc", not "Id". Counter and Total have no entry
 * in either list.
 */
namespace ReaderCFDI.EntityObjects
{
    public class CLS_AgrupacionesInfo
    {
        /// <summary>
        /// Column names as compile-time constants, usable in switch cases and attribute arguments.
        /// Each value here must stay equal to the matching getter in FieldNames, or callers using
        /// the two forms will address different columns.
        /// </summary>
        public class DataBaseFieldName
        {
            public const string Id = "Num_Doc";
            public const string Nombre = "Nombre";
            public const string Descripcion = "Descripcion";
            public const string PrintFormaName = "PrintFormaName";
            public const string ParentId = "ParentId";
            public const string Origen = "Origen";
            public const string TipoComprobante = "TipoComprobante";
            public const string IsDefault = "IsDefault";
        }

        private string m_Origen;
        private string m_TipoComprobante;
        private int m_Counter;
        private double m_Total;
        /// <summary>
        /// Returns the same strings as DataBaseFieldName through instance getters, so an instance
        /// must be created before reading them. Its Id getter also yields "Num_Doc".
        /// </summary>
        public class FieldNames
        {
            public string Id
            {
                get
                {
                    return "Num_Doc";
                }
            }

            public string Nombre
            {
                get
                {
                    return "Nombre";
                }
            }

            public string IsDefault
            {
                get
                {
                    return "IsDefault";
                }
            }

            public string Descripcion
            {
                get
                {
                    return "Descripcion";
                }
            }

            public string PrintFormaName
            {
                get
                {
                    return "PrintFormaName";
                }
            }

            public string ParentId
            {
                get
                {
                    return "ParentId";
                }
            }

            public string Origen
            {
                get
                {
                    return "Origen";
                }
            }

            public string TipoComprobante
            {
                get
                {
                    return "TipoComprobante";
                }
            }
        }

        /// <summary>Numero Interno</summary>
        public int Id { get; set; }

        /// <summary>Nombre de la AGR</summary>
        public string Nombre { get; set; }

        /// <summary>Descripción de la AGR</summary>
        public string Descripcion { get; set; }

        /// <summary>Nombre para impresion</summary>
        public string PrintFormaName { get; set; }

        /// <summary>Id del padre (agr)</summary>
        public double ParentId { get; set; }

        /// <summary>Origen de Datos</summary>
        public string Origen { get; set; }

        /// <summary>Tipo de comprobante</summary>
        public string TipoComprobante { get; set; }

        /// <summary>
        /// Has a column name in both lists but no XML summary, unlike the properties above it.
        /// </summary>
        public bool IsDefault { get; set; }

        /// <summary>
        /// Counter and Total are not listed in DataBaseFieldName or FieldNames, so any code that
        /// builds column lists from those classes leaves these two out.
        /// </summary>
        public int Counter { get; set; }
        public double Total { get; set; }


    }

}
