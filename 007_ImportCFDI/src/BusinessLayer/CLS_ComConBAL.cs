/*
 * Reads ComCon records by delegating to a data-access object created from the connection string,
 * and filters out empty single-record results.
 */
using ImportCFDI.DataLayer;
using ImportCFDI.EntityObjects;
using System;

namespace ImportCFDI.BusinessLayer
{
    public class CLS_ComConBAL
    {
#region Variables Globales
        public const string BookName = "ComCon";
        public string ConnectionString { get; set; }
        private readonly CLS_ComConDAL ComConDAL;        
#endregion
#region Metodos
        /// <summary>
        /// A blank connection string leaves the data-access field null, so both lookups would then
        /// fail.
        /// </summary>
        public CLS_ComConBAL(string ConnectionString)
        {
            if (!string.IsNullOrWhiteSpace(ConnectionString))
            {
                this.ConnectionString = ConnectionString;
                ComConDAL = new CLS_ComConDAL(this.ConnectionString);
            }
        }

        public CLS_ComConInfo GetEntityObject(int Id)
        {
            try
            {
                CLS_ComConInfo Entity = ComConDAL.GetEntityObject(Id);
                // Only a record with a positive Id is returned; a null result or an Id of 0 gives
                // null to the caller.
                if (Entity != null && Entity.Id > 0)
                {
                    return Entity;
                }
                return null;
            }
            catch (Exception Ex)
            {
                // The error the caller receives is a plain Exception carrying only the message.
                throw new Exception(Ex.Message);
            }
        }

        public System.Collections.Generic.List<CLS_CompConInfo> GetEntityObject()
        {
            try
            {
                return ComConDAL.GetEntityObject();
            }
            catch (Exception)
            {
                throw;
            }
            
        }
#endregion
    }
}
