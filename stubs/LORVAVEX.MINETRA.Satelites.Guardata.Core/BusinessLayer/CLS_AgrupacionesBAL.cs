// Stand-in for the sister product's LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_AgrupacionesBAL: the book of receipt groupings (gAgrupaciones) and its default rows.
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.PROCNASA.DataAccess;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer
{
    public class CLS_AgrupacionesBAL
    {
        public const string BookName = "gAgrupaciones";

        public CLS_BookStructure GetBookStructure(string assemblyName)
            => Books.Create(assemblyName, "gAgrupaciones", "Agrupaciones", "TEXTO:NOMBRE:100", "TEXTO:DESCRIPCION:300");

        public void FillDefaulDataBase()
            => Books.AddRows(BookName, new[] { "NOMBRE", "DESCRIPCION" }, new object[] { "General", "Agrupación general" });
    }
}
