/*
 * Three book classes for local tax complements, each reusing a Guardata base class and changing
 * only the book name that its NameBook override returns. The names are ImpuestoLocalesSAT,
 * ImpuestosRetencionesLocalesSAT and ImpuestosTrasladosLocalesSAT. Each constructor creates a
 * CLS_ImpuestosLocalesDAL and keeps it in a private field.
 */
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.Complementos.ImpLocal;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.Guardata.Core;
namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Complementos.ImpLocal
{
    public class CLS_ImpuestosLocalesBAL : Satelites.Guardata.Core.BusinessLayer.Complementos.CLS_ImpuestosLocalesBAL
    {
        #region Miembros

        private CLS_ImpuestosLocalesDAL ImpuestosLocalesDAL;
        public const string BookName = "ImpuestoLocalesSAT";
        #endregion
        #region Constructores

        public CLS_ImpuestosLocalesBAL()
        {
            ImpuestosLocalesDAL = new CLS_ImpuestosLocalesDAL();
        }
        #endregion

        /// <summary>
        /// Returns this class's constant, so the book is named ImpuestoLocalesSAT whatever the base
        /// class would return.
        /// </summary>
        public override string NameBook()
        {
            return BookName;
        }

    }

    public class CLS_RetencionesLocalesBAL : Satelites.Guardata.Core.BusinessLayer.Complementos.CLS_RetencionesLocalesBAL
    {
        #region Miembros

        private CLS_ImpuestosLocalesDAL ImpuestosLocalesDAL;
        public const string BookName = "ImpuestosRetencionesLocalesSAT";
        #endregion
        #region Constructores

        public CLS_RetencionesLocalesBAL()
        {
            ImpuestosLocalesDAL = new CLS_ImpuestosLocalesDAL();
        }
        #endregion

        /// <summary>
        /// Names the retentions book ImpuestosRetencionesLocalesSAT through its own constant.
        /// </summary>
        public override string NameBook()
        {
            return BookName;
        }

    }

    public class CLS_TrasladosLocalesBAL : Satelites.Guardata.Core.BusinessLayer.Complementos.CLS_TrasladosLocalesBAL
    {
        #region Miembros

        private CLS_ImpuestosLocalesDAL ImpuestosLocalesDAL;
        public const string BookName = "ImpuestosTrasladosLocalesSAT";
        #endregion
        #region Constructores

        public CLS_TrasladosLocalesBAL()
        {
            ImpuestosLocalesDAL = new CLS_ImpuestosLocalesDAL();
        }
        #endregion

        /// <summary>
        /// Names the transfers book ImpuestosTrasladosLocalesSAT through its own constant.
        /// </summary>
        public override string NameBook()
        {
            return BookName;
        }

    }

}
