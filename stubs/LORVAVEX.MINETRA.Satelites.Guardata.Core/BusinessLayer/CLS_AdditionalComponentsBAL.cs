// Stand-in for the sister product's LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_AdditionalComponentsBAL: the
// platform's default books (products, workers, suppliers, customers) with the subsets and integrators the product adds.
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer
{
    public class CLS_AdditionalComponentsBAL
    {
        public class eProductSupplier
        {
            public CLS_SubsetInfo GetOrCreateDefaultSubset() => Books.Subset("eSubconjuntoProductSupplier", "Productos por proveedor", "eProductSupplier");
        }

        public class eProduct
        {
            public CLS_SubsetInfo GetOrCreateDefaultSubset() => Books.Subset("eSubconjuntoProduct", "Productos", "eProduct");
        }

        public class eProductTrabajador
        {
            public CLS_SubsetInfo GetOrCreateDefaultSubset() => Books.Subset("eSubconjuntoProductTrabajador", "Percepciones y deducciones por trabajador", "eProductTrabajador");
        }

        public class eTrabajador
        {
            public CLS_SubsetInfo GetOrCreateDefaultSubset() => Books.Subset("eSubconjuntoTrabajador", "Trabajadores", "eEmployee");
        }

        public class eSupplier : LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks.CLS_SupplierBAL
        {
            /// <summary>Integrator "eIntegradorSupplier" over eSupplier, titled as the product shows it.</summary>
            public override CLS_IntegradorConfigInfo GetOrCreateDefaultIntegrador() => new CLS_IntegradorConfigBAL().GetOrCreate("eIntegradorSupplier", "Proveedores SAT", BookName);
        }

        public class eClient : LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.DefaultBooks.Client
        {
            /// <summary>Integrator "eIntegradorClient" over eClient, titled as the product shows it.</summary>
            public override CLS_IntegradorConfigInfo GetOrCreateDefaultIntegrador() => new CLS_IntegradorConfigBAL().GetOrCreate("eIntegradorClient", "Clientes SAT", BookName);
        }
    }
}
