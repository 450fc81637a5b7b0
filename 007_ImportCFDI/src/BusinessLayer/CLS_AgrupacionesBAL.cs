/*
 * Exposes grouping lookups for one product by passing each call straight to a data-access object
 * built in the constructor, with no filtering or caching here.
 */
using ImportCFDI.DataLayer;
using ReaderCFDI.EntityObjects;
using System.Collections.Generic;

namespace ImportCFDI.BusinessLayer
{
    public class CLS_AgrupacionesBAL
    {
#region Variables Globales
        public string ConnectionString { get; set; }
#endregion
#region Metodos
        /// <summary>
        /// Both arguments must be non-blank; otherwise the data-access field stays null and either
        /// lookup method throws when called.
        /// </summary>
        public CLS_AgrupacionesBAL(string Producto, string ConnectionString)
        {
            if (!string.IsNullOrWhiteSpace(Producto) && !string.IsNullOrWhiteSpace(ConnectionString))
            {
                this.ConnectionString = ConnectionString;
                AgrupacionesDAL = new CLS_AgrupacionesDAL(Producto, this.ConnectionString);
            }
        }

        private readonly CLS_AgrupacionesDAL AgrupacionesDAL;

        public CLS_AgrupacionesInfo GetAgrupacionSinClasificar(string Origen, string TipoComprobante)
        {
            return AgrupacionesDAL.GetAgrupacionSinClasificar(Origen, TipoComprobante);
        }

        public List<CLS_AgrupacionesInfo> GetAgrupacionesDefault()
        {
            return AgrupacionesDAL.GetAgrupacionesDefault();
        }

#endregion
    }
}
