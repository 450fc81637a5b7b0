/*
 * Defines the Articulo69 book and makes sure its two email templates exist. GetBookStructure
 * builds the table layout through CLS_Libros.Libro. VerifyMailTemplate and
 * GetOrCreateTemplateArticulo69 each look a template up by name and save a new one only when the
 * lookup returns null, so both can be run again without creating duplicates.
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
    /// Libro Articulo69: contribuyentes de los listados del artículo 69 del CFF (listas en Settings) y sus plantillas de correo.
    /// </summary>
    public class CLS_Articulo69BAL
    {
        /// <summary>
        /// Callers use this name, while GetBookStructure passes the same text as a literal, so the
        /// two must be changed together.
        /// </summary>
        public const string BookName = "Articulo69";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // Each field descriptor joins a type word, a column name and a size with colons, e.g.
            // TEXTO:RFC:13 or NUMERO:MONTO:18.
            return CLS_Libros.Libro(AssemblyName, "Articulo69", "Listados del artículo 69 del CFF", "TEXTO:RFC:13", "TEXTO:NOMBRE:300", "TEXTO:SUPUESTO:100", "FECHA:FECHAPUBLICACION:10", "NUMERO:MONTO:18");
        }

        /// <summary>Plantilla de correo de la notificación del artículo 69.</summary>
        public int VerifyMailTemplate()
        {
            try
            {
                var bal = new CLS_EmailTemplate();
                // Returns 0 when a template with this name is already stored, so a repeat call
                // never saves a second copy. Otherwise the method returns the result of Save.
                if (bal.GetEmailTemplate("Articulo69_Notificacion") != null) return 0;
                return bal.Save(new CLS_EmailTemplateInfo { Name = "Articulo69_Notificacion", DisplayName = "AuditaNET", EmailSender = Properties.Settings.Default.EmailArticulo69, Subject = "Contribuyentes en los listados del artículo 69",
                    Body = "<p>[DATA0]</p><table>[TABLEDETAILS]</table><p>Registros: [DETAILCOUNT]</p><div id=\"footer\">[FOOTER]</div>" });
            }
            catch (Exception ex)
            {
                // The caught exception is replaced by one whose message starts with the method
                // name, e.g. 'VerifyMailTemplate: <original message>'.
                throw new Exception(String.Format("VerifyMailTemplate: {0}", ex.Message));
            }
        }

        public int GetOrCreateTemplateArticulo69()
        {
            try
            {
                var bal = new CLS_EmailTemplate();
                // Works the same way as VerifyMailTemplate, but for the status-change template.
                // That template uses the same sender setting and body layout.
                if (bal.GetEmailTemplate("Articulo69_Estatus") != null) return 0;
                return bal.Save(new CLS_EmailTemplateInfo { Name = "Articulo69_Estatus", DisplayName = "AuditaNET", EmailSender = Properties.Settings.Default.EmailArticulo69, Subject = "Cambio de estatus en los listados del artículo 69",
                    Body = "<p>[DATA0]</p><table>[TABLEDETAILS]</table><p>Registros: [DETAILCOUNT]</p><div id=\"footer\">[FOOTER]</div>" });
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("GetOrCreateTemplateArticulo69: {0}", ex.Message));
            }
        }
    }
}
