// Stand-in for the sister product's LORVAVEX.MINETRA.Satelites.Guardata.Core.DataLayer.CLS_FixesDAL.
using LORVAVEX.PROCNASA.DataAccess;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.DataLayer
{
    public class CLS_FixesDAL
    {
        public string ConnectionString { get; set; } = Books.System;

        /// <summary>Runs a CREATE FUNCTION script as CREATE OR ALTER, so it also updates an existing function.</summary>
        public int CreateOrAlterSQLFunction(string sql)
            => SqlHelper.ExecuteNonQuery(sql.Replace("CREATE FUNCTION", "CREATE OR ALTER FUNCTION"), ConnectionString);
    }
}
