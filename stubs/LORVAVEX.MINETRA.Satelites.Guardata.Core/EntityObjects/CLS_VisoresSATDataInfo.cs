// Stand-in for the sister product's LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects.CLS_VisoresSATDataInfo:
// cut-off and generation dates of one SAT viewer query (book VisoresSATData).
using System;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects
{
    public class CLS_VisoresSATDataInfo
    {
        public enum TipoVisorEnum { Factura, Ingreso }
        public enum FacturaDireccionEnum { Todas, Emitidas, Recibidas }
        public enum CFDITipoEnum { Todos, Ingreso, Egreso }

        public string FacturaDireccion { get; set; }
        public string CFDITipo { get; set; }
        public string Regimen { get; set; }
        public int Ejercicio { get; set; }
        public string VisorTipo { get; set; }
        public string MetodoDePago { get; set; }
        public string ConLeyendaFiscalPODEBI { get; set; }
        public DateTime? FechaDeCorte { get; set; }
        public DateTime? FechaDeGeneracion { get; set; }
    }
}
