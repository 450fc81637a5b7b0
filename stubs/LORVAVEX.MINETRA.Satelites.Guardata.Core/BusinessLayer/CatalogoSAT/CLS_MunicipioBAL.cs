// Stand-in for the sister product's LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CatalogoSAT.CLS_MunicipioBAL: the SAT catalog book CatMunicipio.
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.PROCNASA.DataAccess;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CatalogoSAT
{
    public class CLS_MunicipioBAL
    {
        public const string BookName = "CatMunicipio";

        public CLS_BookStructure GetBookStructure(string assemblyName)
            => Books.Create(assemblyName, "CatMunicipio", "Catálogo de municipios", "TEXTO:MUNICIPIO:5", "TEXTO:ESTADO:5", "TEXTO:DESCRIPCION:200");
    }
}
