// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks.CLS_SupplierBAL: the suppliers book eSupplier.
using System.Linq;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks
{
    public class CLS_SupplierBAL
    {
        public const string BookName = "eSupplier";

        public CLS_BookStructure GetBookStructure(string assemblyName)
            => Books.Create(assemblyName, BookName, "Proveedores", new[] { "TEXTO:RFC:13", "TEXTO:NOMBRECOMERCIAL:300", "TEXTO:RAZONSOCIAL:300" }.Concat(Books.Direccion.Split(',')).ToArray());

        /// <summary>Integrator "eIntegradorSupplier" over the book.</summary>
        public virtual CLS_IntegradorConfigInfo GetOrCreateDefaultIntegrador() => new CLS_IntegradorConfigBAL().GetOrCreate("eIntegradorSupplier", "Proveedores", BookName);
    }
}
