/*
 * Describes the SolicitudSAT book of bulk-download requests and moves CLS_SolicitudInfo objects in
 * and out of it. Save flattens the object into named field values and either inserts a new
 * document or updates the one whose NUM_DOC equals Id; GetEntityObject reads one row back by
 * NUM_DOC straight from the book's header table and rebuilds the object. Both use the
 * ConnectionString property, so set it before calling when the default database is not wanted. The
 * column names in GetBookStructure, Save and GetEntityObject must stay in step.
 */
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Funciones;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.SATWSProcess;
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using System.Collections;
using System.Data;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATWSProcess
{
    /// <summary>
    /// Libro SolicitudSAT: solicitudes de descarga masiva enviadas al SAT.
    /// </summary>
    public class CLS_Solicitud_BAL
    {
        public const string BookName = "SolicitudSAT";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // The eight LOGICO columns hold the import and file-handling options that Save writes
            // as "1" or "0".
            return CLS_Libros.Libro(AssemblyName, "SolicitudSAT", "Solicitudes de descarga masiva", "TEXTO:RFCSOLICITANTE:13", "TEXTO:RFCEMISOR:13", "TEXTO:RFCRECEPTOR:13", "FECHA:FECHASOLICITUD:10", "FECHA:FECHAINICIAL:10", "FECHA:FECHAFINAL:10", "TEXTO:IDSOLICITUD:40", "TEXTO:CODESTATUS:10", "TEXTO:MENSAJE:500", "NUMERO:ESTATUSAUDITANET:2", "TEXTO:DESCESTATUSAUDITANET:50",
                "LOGICO:IMPORTCLIENTS:1", "LOGICO:IMPORTEMPLOYES:1", "LOGICO:IMPORTEMPLOYESPRODUCT:1", "LOGICO:IMPORTPRODUCTS:1", "LOGICO:IMPORTSUPLIERPRODUCT:1", "LOGICO:IMPORTSUPPLIERS:1", "LOGICO:KEEPFILES:1", "LOGICO:OVERWRITE:1");
        }

        /// <summary>
        /// Read from CLS_Libros.ConnectionString when the object is created, not at each call.
        /// </summary>
        public string ConnectionString { get; set; } = CLS_Libros.ConnectionString;

        /// <summary>Inserta (Id 0) o actualiza la solicitud; regresa su Id (NUM_DOC).</summary>
        public int Save(CLS_SolicitudInfo info)
        {
            try
            {
                // Book fields are passed as text, so each boolean option becomes "1" for true and
                // "0" for false.
                string Flag(bool value) => value ? "1" : "0";
                List<CLS_FieldValues> header = new List<CLS_FieldValues>
                {
                    new CLS_FieldValues("RFCSOLICITANTE", info.RFCSolicitante), new CLS_FieldValues("RFCEMISOR", info.RFCEmisor), new CLS_FieldValues("RFCRECEPTOR", info.RFCReceptor),
                    new CLS_FieldValues("FECHASOLICITUD", info.FechaSolicitud.ToString(), ModEnums.FieldType.Date), new CLS_FieldValues("FECHAINICIAL", info.FechaInicial.ToString(), ModEnums.FieldType.Date),
                    new CLS_FieldValues("FECHAFINAL", info.FechaFinal.ToString(), ModEnums.FieldType.Date), new CLS_FieldValues("IDSOLICITUD", info.IdSolicitud), new CLS_FieldValues("CODESTATUS", info.CodEstatus),
                    new CLS_FieldValues("MENSAJE", info.Mensaje), new CLS_FieldValues("ESTATUSAUDITANET", ((int)info.EstatusAuditaNET).ToString()), new CLS_FieldValues("DESCESTATUSAUDITANET", info.DescEstatusAuditaNET),
                    new CLS_FieldValues("IMPORTCLIENTS", Flag(info.ImportClients)), new CLS_FieldValues("IMPORTEMPLOYES", Flag(info.ImportEmployes)), new CLS_FieldValues("IMPORTEMPLOYESPRODUCT", Flag(info.ImportEmployesProduct)),
                    new CLS_FieldValues("IMPORTPRODUCTS", Flag(info.ImportProducts)), new CLS_FieldValues("IMPORTSUPLIERPRODUCT", Flag(info.ImportSuplierProduct)), new CLS_FieldValues("IMPORTSUPPLIERS", Flag(info.ImportSuppliers)),
                    new CLS_FieldValues("KEEPFILES", Flag(info.KeepFiles)), new CLS_FieldValues("OVERWRITE", Flag(info.Overwrite))
                };
                // Id 0 marks an unsaved request: InsertinBook returns the new NUM_DOC, which is
                // stored back into info.Id and returned, so a second Save of the same object
                // updates instead of inserting again.
                if (info.Id == 0)
                    return info.Id = Functions.InsertinBook(BookName, header, null, ConnectionString);
                // Any other Id is updated in place and returned unchanged.
                Functions.UpdateinBook(BookName, header, null, info.Id, ConnectionString);
                return info.Id;
            }
            catch (Exception ex)
            {
                // Only the message is kept, prefixed with the method name.
                throw new Exception(String.Format("Save: {0}", ex.Message));
            }
        }

        /// <summary>La solicitud con el Id (NUM_DOC) dado; null cuando no existe.</summary>
        public CLS_SolicitudInfo GetEntityObject(int id)
        {
            try
            {
                // The physical table behind the book is looked up through CLS_MAESTRA on this
                // instance's connection.
                string table = new CLS_MAESTRA { ConnectionString = ConnectionString }.GetHeaderTableName(BookName);
                DataTable t = LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable($"SELECT TOP 1 * FROM [{table}] WHERE NUM_DOC = @ID", new Hashtable { { "@ID", id } }, ConnectionString, 300);
                // No row with that NUM_DOC gives null rather than an empty object.
                if (t.Rows.Count == 0) return null;
                DataRow r = t.Rows[0];
                // These local readers turn DBNull into defaults: text to null, dates to
                // DateTime.MinValue and flags to false, so an unset option reads as false.
                string Text(string column) => r[column] == DBNull.Value ? null : r[column].ToString();
                DateTime Date(string column) => r[column] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(r[column]);
                bool Flag(string column) => r[column] != DBNull.Value && Convert.ToBoolean(r[column]);
                // ESTATUSAUDITANET is cast straight to the enum; NULL becomes 0 and a stored 3
                // becomes (Estatus)3 whether or not the enum names that value.
                return new CLS_SolicitudInfo
                {
                    Id = id, RFCSolicitante = Text("RFCSOLICITANTE"), RFCEmisor = Text("RFCEMISOR"), RFCReceptor = Text("RFCRECEPTOR"), FechaSolicitud = Date("FECHASOLICITUD"),
                    FechaInicial = Date("FECHAINICIAL"), FechaFinal = Date("FECHAFINAL"), IdSolicitud = Text("IDSOLICITUD"), CodEstatus = Text("CODESTATUS"), Mensaje = Text("MENSAJE"),
                    EstatusAuditaNET = r["ESTATUSAUDITANET"] == DBNull.Value ? 0 : (CLS_SolicitudInfo.Estatus)Convert.ToInt32(r["ESTATUSAUDITANET"]), DescEstatusAuditaNET = Text("DESCESTATUSAUDITANET"),
                    ImportClients = Flag("IMPORTCLIENTS"), ImportEmployes = Flag("IMPORTEMPLOYES"), ImportEmployesProduct = Flag("IMPORTEMPLOYESPRODUCT"), ImportProducts = Flag("IMPORTPRODUCTS"),
                    ImportSuplierProduct = Flag("IMPORTSUPLIERPRODUCT"), ImportSuppliers = Flag("IMPORTSUPPLIERS"), KeepFiles = Flag("KEEPFILES"), Overwrite = Flag("OVERWRITE")
                };
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("GetEntityObject: {0}", ex.Message));
            }
        }
    }
}
