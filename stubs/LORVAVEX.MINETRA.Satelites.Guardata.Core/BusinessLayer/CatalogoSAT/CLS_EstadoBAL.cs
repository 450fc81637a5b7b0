// Stand-in for the sister product's LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CatalogoSAT.CLS_EstadoBAL: the SAT catalog book CatEstado.
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.PROCNASA.DataAccess;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CatalogoSAT
{
    public class CLS_EstadoBAL
    {
        public const string BookName = "CatEstado";

        public CLS_BookStructure GetBookStructure(string assemblyName)
            => Books.Create(assemblyName, "CatEstado", "Catálogo de estados", "TEXTO:ESTADO:5", "TEXTO:PAIS:5", "TEXTO:NOMBRE:100");
    }
}
