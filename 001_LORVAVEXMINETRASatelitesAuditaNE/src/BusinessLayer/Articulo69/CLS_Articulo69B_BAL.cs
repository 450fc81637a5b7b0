/*
 * Defines the Articulo69B book, renames older status values in its table and makes sure its
 * notification and status-change email templates exist. The layout is built through
 * CLS_Libros.Libro. The rename runs raw SQL against the table name that CLS_Libros.Tabla returns
 * for BookName. The two template methods save a template only when the lookup by name yields null,
 * so every method here can be called again without duplicating data.
 */
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Funciones;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Articulo69
{
    /// <summary>
    /// Libro Articulo69B: contribuyentes del listado del artículo 69-B del CFF (operaciones inexistentes), sus estatus y plantillas de correo.
    /// </summary>
    public class CLS_Articulo69B_BAL
    {
        /// <summary>
        /// ActualizacionNuevosEstatus resolves the table from this constant, and GetBookStructure
        /// repeats it as a literal, so both must stay identical.
        /// </summary>
        public const string BookName = "Articulo69B";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // SITUACION holds the status text that ActualizacionNuevosEstatus rewrites.
            return CLS_Libros.Libro(AssemblyName, "Articulo69B", "Listado del artículo 69-B del CFF", "TEXTO:RFC:13", "TEXTO:NOMBRE:300", "TEXTO:SITUACION:100", "FECHA:FECHAPUBLICACION:10", "TEXTO:OFICIO:100");
        }

        /// <summary>Renombra a los estatus vigentes del SAT los de versiones anteriores del listado (sin tabla todavía no hay nada que renombrar).</summary>
        public void ActualizacionNuevosEstatus()
        {
            try
            {
                string table = CLS_Libros.Tabla(BookName);
                if (string.IsNullOrEmpty(table)) return;
                // Both UPDATE statements run in one batch. 'Sentencia favorable' becomes
                // 'Sentencia Favorable', and 'Desvirtuados' becomes 'Desvirtuado'. A second run
                // finds no 'Desvirtuados' rows and writes only values that are already in the
                // target form, so repeating the call leaves the data as it is.
                LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery($"UPDATE [{table}] SET SITUACION = 'Sentencia Favorable' WHERE SITUACION = 'Sentencia favorable'; UPDATE [{table}] SET SITUACION = 'Desvirtuado' WHERE SITUACION = 'Desvirtuados'", CLS_Libros.ConnectionString);
            }
            catch (Exception ex)
            {
                // The message keeps the method name in front of the original text, so the failing
                // step can be identified from the message alone.
                throw new Exception(String.Format("ActualizacionNuevosEstatus: {0}", ex.Message));
            }
        }

        public int VerifyMailTemplate()
        {
            try
            {
                var bal = new CLS_EmailTemplate();
                // A return of 0 means the template was already there; any other value is what Save
                // returned.
                if (bal.GetEmailTemplate("Articulo69B_Notificacion") != null) return 0;
                // The sender comes from the same EmailArticulo69 setting as the article 69
                // templates. The body is stored with the [DATA0], [TABLEDETAILS], [DETAILCOUNT]
                // and [FOOTER] tokens as they stand; nothing here replaces them.
                return bal.Save(new CLS_EmailTemplateInfo { Name = "Articulo69B_Notificacion", DisplayName = "AuditaNET", EmailSender = Properties.Settings.Default.EmailArticulo69, Subject = "Contribuyentes en el listado del artículo 69-B",
                    Body = "<p>[DATA0]</p><table>[TABLEDETAILS]</table><p>Registros: [DETAILCOUNT]</p><div id=\"footer\">[FOOTER]</div>" });
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("VerifyMailTemplate: {0}", ex.Message));
            }
        }

        public int GetOrCreateTemplateArticulo69B()
        {
            try
            {
                var bal = new CLS_EmailTemplate();
                // The status-change template is stored under its own name, so it can exist
                // alongside the notification template.
                if (bal.GetEmailTemplate("Articulo69B_Estatus") != null) return 0;
                return bal.Save(new CLS_EmailTemplateInfo { Name = "Articulo69B_Estatus", DisplayName = "AuditaNET", EmailSender = Properties.Settings.Default.EmailArticulo69, Subject = "Cambio de estatus en el listado del artículo 69-B",
                    Body = "<p>[DATA0]</p><table>[TABLEDETAILS]</table><p>Registros: [DETAILCOUNT]</p><div id=\"footer\">[FOOTER]</div>" });
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("GetOrCreateTemplateArticulo69B: {0}", ex.Message));
            }
        }
    }
}
