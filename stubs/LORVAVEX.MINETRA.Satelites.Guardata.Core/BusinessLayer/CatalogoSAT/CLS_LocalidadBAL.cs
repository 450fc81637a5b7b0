// Stand-in for the sister product's LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CatalogoSAT.CLS_LocalidadBAL: the SAT catalog book CatLocalidad.
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.PROCNASA.DataAccess;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CatalogoSAT
{
    public class CLS_LocalidadBAL
    {
        public const string BookName = "CatLocalidad";

        public CLS_BookStructure GetBookStructure(string assemblyName)
            => Books.Create(assemblyName, "CatLocalidad", "Catálogo de localidades", "TEXTO:LOCALIDAD:5", "TEXTO:ESTADO:5", "TEXTO:DESCRIPCION:200");
    }
}
