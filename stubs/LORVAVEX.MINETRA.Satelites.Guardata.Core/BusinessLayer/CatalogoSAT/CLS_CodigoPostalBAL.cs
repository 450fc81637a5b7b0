// Stand-in for the sister product's LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CatalogoSAT.CLS_CodigoPostalBAL: the SAT catalog book CatCodigoPostal.
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.PROCNASA.DataAccess;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CatalogoSAT
{
    public class CLS_CodigoPostalBAL
    {
        public const string BookName = "CatCodigoPostal";

        public CLS_BookStructure GetBookStructure(string assemblyName)
            => Books.Create(assemblyName, "CatCodigoPostal", "Catálogo de códigos postales", "TEXTO:CODIGOPOSTAL:10", "TEXTO:ESTADO:5", "TEXTO:MUNICIPIO:5", "TEXTO:LOCALIDAD:5");
    }
}
