/*
 * Defines the seven books of the payment complement downloaded from the SAT and brings existing
 * tables up to date with added or widened columns. GetBookStructure through GetBookStructure7 each
 * build one layout through CLS_Libros.Libro, and every layout has OPERACIONIDSAT (40 characters)
 * as its first field. The Check and Alter methods pass SQL column definitions to
 * CLS_Libros.AgregaCampos or CambiaCampos, using table names read from the Books data-layer
 * object.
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
    /// Libros del complemento de pagos descargado del SAT (operación, pagos, documentos relacionados e impuestos) y sus campos nuevos.
    /// </summary>
    public class CLS_ComplementosPagosSATBAL
    {
        /// <summary>
        /// The Check and Alter methods take book names from this object, while the layouts below
        /// use literal names. The fields each method adds appear in layout N for the BookNameN it
        /// uses, e.g. TIPOFACTORPSAT in layout 5 with BookName5, so both sets of names must agree.
        /// </summary>
        private readonly LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.Complementos.Pagos.CLS_ComplementosPagosSATDAL Books = new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.Complementos.Pagos.CLS_ComplementosPagosSATDAL();

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            return CLS_Libros.Libro(AssemblyName, "ComplementosPagosSAT", "Operaciones del complemento de pagos", "TEXTO:OPERACIONIDSAT:40", "NUMERO:IDGMAESTRASAT:18", "TEXTO:UUIDSAT:40", "TEXTO:VERSIONSAT:5");
        }
        public CLS_BookStructure GetBookStructure2(string AssemblyName)
        {
            // The Pagos book has one row per payment with its date, payment form, currency,
            // exchange rate and amount.
            return CLS_Libros.Libro(AssemblyName, "ComplementosPagosPagoSAT", "Pagos del complemento de pagos", "TEXTO:OPERACIONIDSAT:40", "NUMERO:IDGMAESTRASAT:18", "FECHA:FECHAPAGOSAT:10", "TEXTO:FORMADEPAGOPSAT:5", "TEXTO:MONEDAPSAT:5", "NUMERO:TIPOCAMBIOPSAT:18", "NUMERO:MONTOSAT:18");
        }
        public CLS_BookStructure GetBookStructure3(string AssemblyName)
        {
            // IDDOCUMENTOSAT identifies the related voucher. The three IMP amounts declared here
            // are the columns that AlterFieldsPagos changes to six decimals.
            return CLS_Libros.Libro(AssemblyName, "ComplementosPagosDoctoRelacionadoSAT", "Documentos relacionados del complemento de pagos", "TEXTO:OPERACIONIDSAT:40", "TEXTO:IDDOCUMENTOSAT:40", "TEXTO:SERIESAT:25", "TEXTO:FOLIOSAT:40", "TEXTO:MONEDADRSAT:5", "NUMERO:NUMPARCIALIDADSAT:5", "NUMERO:IMPSALDOANTSAT:18", "NUMERO:IMPPAGADOSAT:18", "NUMERO:IMPSALDOINSOLUTOSAT:18", "TEXTO:OBJETOIMPDRSAT:5");
        }
        public CLS_BookStructure GetBookStructure4(string AssemblyName)
        {
            // Withholdings at payment level carry only the tax and the amount. The transfer layout
            // below also carries the base, factor type and rate.
            return CLS_Libros.Libro(AssemblyName, "ComplementosPagosRetencionSAT", "Retenciones de los pagos", "TEXTO:OPERACIONIDSAT:40", "TEXTO:IMPUESTOPSAT:5", "NUMERO:IMPORTEPSAT:18");
        }
        public CLS_BookStructure GetBookStructure5(string AssemblyName)
        {
            // TIPOFACTORPSAT and TASAOCUOTAPSAT here are the columns that
            // AlterTipoFactorANDTasaOCuota adds to tables that lack them.
            return CLS_Libros.Libro(AssemblyName, "ComplementosPagosTrasladoSAT", "Traslados de los pagos", "TEXTO:OPERACIONIDSAT:40", "NUMERO:BASEPSAT:18", "TEXTO:IMPUESTOPSAT:5", "TEXTO:TIPOFACTORPSAT:10", "NUMERO:TASAOCUOTAPSAT:18", "NUMERO:IMPORTEPSAT:18");
        }
        public CLS_BookStructure GetBookStructure6(string AssemblyName)
        {
            // Withholdings and transfers of related documents share the same column list; only the
            // book name and description differ.
            return CLS_Libros.Libro(AssemblyName, "ComplementosPagosDoctoRelRetencionSAT", "Retenciones de los documentos relacionados", "TEXTO:OPERACIONIDSAT:40", "TEXTO:IDDOCUMENTOSAT:40", "NUMERO:BASEDRSAT:18", "TEXTO:IMPUESTODRSAT:5", "TEXTO:TIPOFACTORDRSAT:10", "NUMERO:TASAOCUOTADRSAT:18", "NUMERO:IMPORTEDRSAT:18");
        }
        public CLS_BookStructure GetBookStructure7(string AssemblyName)
        {
            // TIPOFACTORDRSAT and TASAOCUOTADRSAT are added to this book by the second call in
            // AlterTipoFactorANDTasaOCuota.
            return CLS_Libros.Libro(AssemblyName, "ComplementosPagosDoctoRelTrasladoSAT", "Traslados de los documentos relacionados", "TEXTO:OPERACIONIDSAT:40", "TEXTO:IDDOCUMENTOSAT:40", "NUMERO:BASEDRSAT:18", "TEXTO:IMPUESTODRSAT:5", "TEXTO:TIPOFACTORDRSAT:10", "NUMERO:TASAOCUOTADRSAT:18", "NUMERO:IMPORTEDRSAT:18");
        }

        /// <summary>Campos de tipo de factor y tasa de los traslados (pagos 2.0).</summary>
        public void AlterTipoFactorANDTasaOCuota()
        {
            try
            {
                // Fields listed in a layout as NUMERO are added as DECIMAL(28, 6), and TEXTO
                // fields as NVARCHAR with the layout size, e.g. TEXTO:TIPOFACTORPSAT:10 becomes
                // NVARCHAR(10).
                CLS_Libros.AgregaCampos(Books.BookName5, "TIPOFACTORPSAT NVARCHAR(10)", "TASAOCUOTAPSAT DECIMAL(28, 6)");
                CLS_Libros.AgregaCampos(Books.BookName7, "TIPOFACTORDRSAT NVARCHAR(10)", "TASAOCUOTADRSAT DECIMAL(28, 6)");
            }
            catch (Exception ex)
            {
                // If the call for BookName7 fails, the change to BookName5 has already been made,
                // and the rethrown message names only this method.
                throw new Exception(String.Format("AlterTipoFactorANDTasaOCuota: {0}", ex.Message));
            }
        }

        public void CheckFieldsPagosPagosSAT()
        {
            try
            {
                // IDGMAESTRASAT is added as NUMERIC(18, 0), a whole number, while TIPOCAMBIOPSAT
                // keeps six decimals.
                CLS_Libros.AgregaCampos(Books.BookName2, "IDGMAESTRASAT NUMERIC(18, 0)", "TIPOCAMBIOPSAT DECIMAL(28, 6)");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("CheckFieldsPagosPagosSAT: {0}", ex.Message));
            }
        }

        public void CheckFieldsDoctoRelacionadoSAT()
        {
            try
            {
                // OBJETOIMPDRSAT is the last field of the related-document layout and is added
                // with its layout size of 5.
                CLS_Libros.AgregaCampos(Books.BookName3, "OBJETOIMPDRSAT NVARCHAR(5)");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("CheckFieldsDoctoRelacionadoSAT: {0}", ex.Message));
            }
        }

        public void CheckFieldsPagosRetencionSAT()
        {
            try
            {
                // Adds the tax code and amount columns of the withholding layout, with the same
                // types used for the transfer book.
                CLS_Libros.AgregaCampos(Books.BookName4, "IMPUESTOPSAT NVARCHAR(5)", "IMPORTEPSAT DECIMAL(28, 6)");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("CheckFieldsPagosRetencionSAT: {0}", ex.Message));
            }
        }

        public void CheckFieldsPagosTrasladoSAT()
        {
            try
            {
                // Covers the base, tax and amount columns of the transfer book. The factor type
                // and rate columns are handled by AlterTipoFactorANDTasaOCuota.
                CLS_Libros.AgregaCampos(Books.BookName5, "BASEPSAT DECIMAL(28, 6)", "IMPUESTOPSAT NVARCHAR(5)", "IMPORTEPSAT DECIMAL(28, 6)");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("CheckFieldsPagosTrasladoSAT: {0}", ex.Message));
            }
        }

        /// <summary>Montos de los documentos relacionados con 6 decimales.</summary>
        public void AlterFieldsPagos()
        {
            try
            {
                // CambiaCampos is given columns that the layout already declares, unlike the
                // AgregaCampos calls above. All three amounts get DECIMAL(28, 6), which keeps six
                // decimal places.
                CLS_Libros.CambiaCampos(Books.BookName3, "IMPSALDOANTSAT DECIMAL(28, 6)", "IMPPAGADOSAT DECIMAL(28, 6)", "IMPSALDOINSOLUTOSAT DECIMAL(28, 6)");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("AlterFieldsPagos: {0}", ex.Message));
            }
        }
    }
}
