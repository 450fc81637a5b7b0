/*
 * Declares three chained books for the foreign-trade complement: the complement tied to the master
 * comprobante, its goods, and the specific descriptions of each good. VerifyFieldsComercioExterior
 * adds newer columns to the first two books on older tables.
 */
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Funciones;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Complementos.ComercioExterior
{
    /// <summary>
    /// Libros del complemento de comercio exterior: complemento, mercancías y descripciones específicas.
    /// </summary>
    public class CLS_ComercioExteriorSAT_BAL
    {
        public const string BookName = "ComercioExteriorSAT";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            return CLS_Libros.Libro(AssemblyName, "ComercioExteriorSAT", "Complemento de comercio exterior", "NUMERO:IDGMAESTRASAT:18", "TEXTO:VERSIONSAT:5", "TEXTO:TIPOOPERACIONSAT:5", "TEXTO:CLAVEDEPEDIMENTOSAT:5", "TEXTO:INCOTERMSAT:5", "NUMERO:TIPOCAMBIOUSDSAT:18", "NUMERO:TOTALUSDSAT:18");
        }
        /// <summary>
        /// Goods rows point to their complement through IDCOMERCIOEXTERIORSAT rather than to the
        /// master directly.
        /// </summary>
        public CLS_BookStructure GetBookStructure2(string AssemblyName)
        {
            return CLS_Libros.Libro(AssemblyName, "ComercioExteriorMercanciaSAT", "Mercancías de comercio exterior", "NUMERO:IDCOMERCIOEXTERIORSAT:18", "TEXTO:NOIDENTIFICACIONSAT:100", "TEXTO:FRACCIONARANCELARIASAT:20", "NUMERO:CANTIDADADUANASAT:18", "NUMERO:VALORDOLARESSAT:18");
        }
        /// <summary>
        /// Description rows point to a goods row through IDMERCANCIASAT, the third link in the
        /// chain.
        /// </summary>
        public CLS_BookStructure GetBookStructure3(string AssemblyName)
        {
            return CLS_Libros.Libro(AssemblyName, "MercanciaDescripcionEspecificaSAT", "Descripciones específicas de las mercancías", "NUMERO:IDMERCANCIASAT:18", "TEXTO:MARCASAT:100", "TEXTO:MODELOSAT:100", "TEXTO:NUMEROSERIESAT:100");
        }

        /// <summary>Campos del complemento 2.0 que falten.</summary>
        public void VerifyFieldsComercioExterior()
        {
            try
            {
                // Both columns are declared in the first structure; here they are added as
                // NVARCHAR(5) and DECIMAL(28, 6) for older tables.
                CLS_Libros.AgregaCampos(BookName, "TIPOOPERACIONSAT NVARCHAR(5)", "TOTALUSDSAT DECIMAL(28, 6)");
                // The goods book is named by its literal string because only the complement has a
                // BookName constant. If the line above throws, this one does not run.
                CLS_Libros.AgregaCampos("ComercioExteriorMercanciaSAT", "VALORDOLARESSAT DECIMAL(28, 6)");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("VerifyFieldsComercioExterior: {0}", ex.Message));
            }
        }
    }
}
