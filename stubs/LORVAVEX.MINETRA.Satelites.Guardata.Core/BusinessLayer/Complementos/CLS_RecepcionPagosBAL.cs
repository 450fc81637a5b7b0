// Stand-in for the sister product's LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.Complementos.CLS_RecepcionPagosBAL: subsets of received and issued payments (complemento de pagos).
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.PROCNASA.DataAccess;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.Complementos
{
    public class CLS_RecepcionPagosBAL
    {
        /// <summary>Subset "Subset_Pagos_&lt;origen&gt;_&lt;product&gt;" over the payments book.</summary>
        public CLS_SubsetInfo GetOrCreateSubsetGenericPagosProveedoresClientes(int productId, string origen)
            => Books.Subset($"Subset_Pagos_{origen}_{productId}", "Pagos " + origen, "ComplementosPagosPagoSAT");

        /// <summary>Buttons that open the paid invoice and the payment receipt from the subset.</summary>
        public void AddBotonesVisualesToSubsetPagosProveedoresClientes(int subsetId, int productId)
        {
            var bal = new CLS_Button();
            foreach (string prompt in new[] { "Ver Factura", "Ver Complemento de Pago" })
                if (bal.GetEntityObject(CLS_ButtonInfo.eProgramName.eSubSet.ToString(), CLS_ButtonInfo.eSectionProgramName.eSectionList.ToString(), prompt) == null)
                    bal.Save(new CLS_ButtonInfo { ProgramName = CLS_ButtonInfo.eProgramName.eSubSet.ToString(), ProgramSectionName = CLS_ButtonInfo.eSectionProgramName.eSectionList.ToString(),
                                                  Prompt = prompt, Description = prompt, ProcessType = CLS_ButtonInfo.eType.REPORT, IdConfiguracion = subsetId, Enabled = true, OptionTypeId = productId.ToString() });
        }
    }
}
