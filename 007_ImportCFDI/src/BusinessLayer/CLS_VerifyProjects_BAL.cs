/*
 * Wraps a data-layer object that checks whether a module is installed, building it from the
 * connection string given at construction.
 */
using ImportCFDI.DataLayer;

namespace ImportCFDI.BusinessLayer
{
    public class CLS_VerifyProjects_BAL
    {
        public string ConnectionString { get; set; }

        private CLS_VerifyProjects_DAL VerifyProjectsDAL;
        public CLS_VerifyProjects_BAL(string connectionString) {
           
            // A blank string returns early, leaving ConnectionString and the data-layer object
            // unset.
            if (string.IsNullOrWhiteSpace(connectionString)) {
                return;
            }

            ConnectionString = connectionString;
            VerifyProjectsDAL = new CLS_VerifyProjects_DAL(ConnectionString);
          }

        public bool IsModuleInstalled(string ProgramCode) {
            return  VerifyProjectsDAL.IsModuleInstalled(ProgramCode, ConnectionString);
        }

    }
}
