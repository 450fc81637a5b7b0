// Stand-in for LORVAVEX.PROCNASA.Clases.CLS_CHKConnections (maker's framework): one connection and transaction per
// database for a structure check; SqlHelper routes its commands through them while it is set in SqlHelper.CHKConnections.
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace LORVAVEX.PROCNASA.Clases
{
    public class CLS_CHKConnections
    {
        private readonly Dictionary<string, SqlTransaction> transactions = new Dictionary<string, SqlTransaction>();
        private bool started;

        public string SystemConnectionString { get; private set; }
        public string EstuderConnectionString { get; private set; }
        public string PassConnectionString { get; private set; }
        public string BookConnectionString { get; private set; }

        /// <summary>Toma las cadenas de conexión de la configuración; cada conexión se abre con su transacción al primer uso.</summary>
        public void StartConnectionsAndTransactions()
        {
            if (GLOBAL.CONFIG == null) throw new Exception("StartConnectionsAndTransactions: No existe configuración");
            SystemConnectionString = GLOBAL.CONFIG.SystemConnectionString;
            EstuderConnectionString = GLOBAL.CONFIG.EstuderConnectionString;
            PassConnectionString = GLOBAL.CONFIG.PassConnectionString;
            BookConnectionString = GLOBAL.CONFIG.CONN_STRING_BOOK;
            started = true;
        }

        /// <summary>Transacción abierta para la cadena dada, o null fuera del proceso de verificación.</summary>
        internal SqlTransaction GetTransaction(string connectionString)
        {
            if (!started) return null;
            SqlTransaction tran;
            if (!transactions.TryGetValue(connectionString, out tran))
            {
                SqlConnection conn = new SqlConnection(connectionString);
                conn.Open();
                tran = conn.BeginTransaction();
                transactions.Add(connectionString, tran);
            }
            return tran;
        }

        public void CloseWithCommit() => Close(true);

        public void CloseWithRollBack() => Close(false);

        private void Close(bool commit)
        {
            started = false;
            foreach (SqlTransaction tran in transactions.Values)
            {
                SqlConnection conn = tran.Connection;
                if (commit) tran.Commit(); else tran.Rollback();
                conn?.Close();
            }
            transactions.Clear();
        }
    }
}
