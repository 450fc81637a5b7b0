// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.DefaultBooks.Client: the customers book eClient.
using System.Linq;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;

namespace LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.DefaultBooks
{
    public class Client
    {
        public const string BookName = "eClient";

        public CLS_BookStructure GetClientsBookStructure(string assemblyName)
            => Books.Create(assemblyName, BookName, "Clientes", new[] { "TEXTO:RFC:13", "TEXTO:NOMBRECOMERCIAL:300", "TEXTO:RAZONSOCIAL:300" }.Concat(Books.Direccion.Split(',')).ToArray());

        /// <summary>Integrator "eIntegradorClient" over the book.</summary>
        public virtual CLS_IntegradorConfigInfo GetOrCreateDefaultIntegrador() => new CLS_IntegradorConfigBAL().GetOrCreate("eIntegradorClient", "Clientes", BookName);
    }
}
