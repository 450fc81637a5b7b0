using System;
using System.Data;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess.Importacion
{
    /// <summary>
    /// Estructuras en memoria de las tablas que la importación llena antes de enviarlas a la base de datos.
    /// </summary>
    public static class CLS_SchemaTables
    {
        /// <summary>DataSet con la tabla "Divisas" (columnas de libro + las del complemento de divisas).</summary>
        public static DataSet StructureGenericDataset()
        {
            DataSet data = new DataSet("Generic");
            DataTable divisas = data.Tables.Add("Divisas");
            divisas.Columns.Add("CVE_ENC", typeof(int));
            divisas.Columns.Add("CVE_BLOQ", typeof(int));
            divisas.Columns.Add("NUM_DOC", typeof(int));
            divisas.Columns.Add("FHA_ALTA", typeof(DateTime));
            divisas.Columns.Add("FHA_CAMBIO", typeof(DateTime));
            divisas.Columns.Add("USUARIO", typeof(string));
            divisas.Columns.Add("ULTIMOUSR", typeof(string));
            divisas.Columns.Add("ACTUALIZADO", typeof(DateTime));
            divisas.Columns.Add("NUMDOCPADRE", typeof(int));
            divisas.Columns.Add("BLQPADRE", typeof(int));
            divisas.Columns.Add("CONT_ENC", typeof(int));
            divisas.Columns.Add("IdOperacion", typeof(int));
            divisas.Columns.Add("UUID", typeof(string));
            divisas.Columns.Add("Version", typeof(string));
            divisas.Columns.Add("TipoDeOperacion", typeof(string));
            return data;
        }
    }
}
