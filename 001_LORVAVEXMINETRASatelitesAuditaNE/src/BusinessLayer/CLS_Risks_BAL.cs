/*
 * Creates the AN_RIESGOS table directly with SQL, outside the book layer, and then seeds four risk
 * keys into it. VerifyRequiredBooks must run before VerifyDefaultRisks, because the inserts need
 * the table. Both steps are guarded, so rerunning them skips the table or any key that already
 * exists.
 */
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Funciones;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer
{
    /// <summary>
    /// Catálogo oficial de riesgos fiscales (tabla AN_RIESGOS) con el que se califica a clientes y proveedores.
    /// </summary>
    public class CLS_Risks_BAL
    {


        /// <summary>Crea la tabla del catálogo si no existe.</summary>
        public void VerifyRequiredBooks()
        {
            try
            {
                // OBJECT_ID with type N'U' looks for a user table. ID is an identity that starts
                // at 1, and CLAVE and NIVEL are required.
                LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery("IF OBJECT_ID(N'AN_RIESGOS', N'U') IS NULL CREATE TABLE AN_RIESGOS (ID INT IDENTITY(1,1) PRIMARY KEY, CLAVE NVARCHAR(20) NOT NULL, DESCRIPCION NVARCHAR(500) NULL, NIVEL INT NOT NULL)", CLS_Libros.ConnectionString);
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("VerifyRequiredBooks: {0}", ex.Message));
            }
        }

        /// <summary>Registros del catálogo oficial que faltan.</summary>
        public void VerifyDefaultRisks()
        {
            try
            {
                // Each row holds key, description and level as strings, with levels from 1 to 3.
                // The level goes through int.Parse, so a non-numeric value throws after earlier
                // rows were already inserted.
                string[,] riesgos = { { "EFOS69B", "Contribuyente en el listado del artículo 69-B (operaciones inexistentes)", "3" }, { "LISTADO69", "Contribuyente en los listados del artículo 69", "2" },
                                      { "CANCELADO", "Comprobante cancelado ante el SAT", "2" }, { "SINPAGO", "Factura PPD sin complemento de pago", "1" } };
                // GetLength(0) gives the row count, 4, and each row runs its own statement; an
                // existing CLAVE keeps its stored description and level.
                for (int i = 0; i < riesgos.GetLength(0); i++)
                    LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable("IF NOT EXISTS (SELECT 1 FROM AN_RIESGOS WHERE CLAVE = @C) INSERT INTO AN_RIESGOS (CLAVE, DESCRIPCION, NIVEL) VALUES (@C, @D, @N)",
                        new System.Collections.Hashtable { { "@C", riesgos[i, 0] }, { "@D", riesgos[i, 1] }, { "@N", int.Parse(riesgos[i, 2]) } }, CLS_Libros.ConnectionString, 300);
            }
            catch (Exception ex)
            {
                // Any failure, including a parse or insert error partway through the loop, is
                // reported under VerifyDefaultRisks.
                throw new Exception(String.Format("VerifyDefaultRisks: {0}", ex.Message));
            }
        }
    }
}
