/*
 * Tells whether a module is installed by counting active menu rows in DBNIVMEN00 that carry the
 * given program code.
 */
using Dapper;
using System;
using System.Data.SqlClient;

namespace ImportCFDI.DataLayer
{
    /// <summary>
    /// Consulta si un módulo está instalado: tiene opciones de menú activas con su código de programa.
    /// </summary>
    public class CLS_VerifyProjects_DAL
    {
        private readonly string ConnectionString;

        public CLS_VerifyProjects_DAL(string ConnectionString)
        {
            this.ConnectionString = ConnectionString;
        }

        /// <summary>
        /// The parameter hides the field of the same name. Passing null falls back to the
        /// constructor's connection, so one instance can check another database.
        /// </summary>
        public bool IsModuleInstalled(string ProgramCode, string ConnectionString)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(ConnectionString ?? this.ConnectionString))
                {
                    // True only when at least one row has ID above zero and ACTIVA00 = 1; inactive
                    // rows alone give false.
                    return connection.ExecuteScalar<int>("SELECT COUNT(*) FROM DBNIVMEN00 WHERE ID > 0 AND ACTIVA00 = 1 AND PROGRAMCODE00 = @ProgramCode", new { ProgramCode }, commandTimeout: 900) > 0;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("IsModuleInstalled: {0}", ex.Message));
            }
        }
    }
}
