// Stand-in for the sister product's LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_VisoresSATDataBAL:
// the book VisoresSATData (one row per viewer query with its cut-off and generation dates).
using System;
using System.Data;
using System.Linq;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer
{
    public class CLS_VisoresSATDataBAL
    {
        public const string BookName = "VisoresSATData";

        public CLS_BookStructure GetBookStructure(string assemblyName)
            => Books.Create(assemblyName, BookName + "|VisoresSATData_ENC", "Fechas de corte de los visores del SAT", "TEXTO:FACTURA_DIRECCION:20", "TEXTO:CFDI_TIPO:20",
                            "TEXTO:REGIMEN:200", "NUMERO:EJERCICIO:4", "TEXTO:VISOR_TIPO:20", "TEXTO:METODO_DE_PAGO:10", "TEXTO:CON_LEYENDA_FISCAL_PODEBI:10",
                            "FECHA:FECHA_DE_CORTE:10", "FECHA:FECHA_DE_GENERACION:10");

        /// <summary>Updates the dates of the row that matches the key fields, or adds it.</summary>
        public void FindAndSave(CLS_VisoresSATDataInfo key, CLS_VisoresSATDataInfo values)
        {
            string[] cols = { "FACTURA_DIRECCION", "CFDI_TIPO", "REGIMEN", "VISOR_TIPO", "METODO_DE_PAGO", "CON_LEYENDA_FISCAL_PODEBI" };
            string[] vals = { key.FacturaDireccion, key.CFDITipo, key.Regimen, key.VisorTipo, key.MetodoDePago, key.ConLeyendaFiscalPODEBI };
            string filter = string.Join(" AND ", cols.Select((c, i) => vals[i] == null ? $"{c} IS NULL" : $"{c} = '{vals[i].Replace("'", "''")}'")) + $" AND EJERCICIO = {key.Ejercicio}";
            CLS_BookDataset book = new CLS_BookDataset(BookName, filter);
            DataRow row = book.HeaderTable.Rows.Count > 0 ? book.HeaderTable.Rows[0] : book.HeaderTable.NewRow();
            if (row.RowState == DataRowState.Detached)
            {
                for (int i = 0; i < cols.Length; i++) row[cols[i]] = (object)vals[i] ?? DBNull.Value;
                row["EJERCICIO"] = key.Ejercicio;
                book.HeaderTable.Rows.Add(row);
            }
            row["FECHA_DE_CORTE"] = (object)values.FechaDeCorte ?? DBNull.Value;
            row["FECHA_DE_GENERACION"] = (object)values.FechaDeGeneracion ?? DBNull.Value;
            book.Update();
        }
    }
}
