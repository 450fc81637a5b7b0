/*
 * Checks whether a data-source key is one of three known names; the three constants give a display
 * label for each key.
 */
namespace ReaderCFDI.EntityObjects
{
    using System;
   
    public class CLS_OrgienDatos
    {
        public const string Facturak = "Clientes";
        public const string ValidaNET = "Proveedores";
        public const string ReciboNET = "Recibos de Nómina";

        public static bool Exist(String Origen)
        {
            // The comparison is against the uppercased constant names, not their values, so
            // "facturak" matches but "Clientes" does not. A null Origen throws
            // NullReferenceException.
            switch (Origen.ToUpper())
            {
                case "FACTURAK":
                    return true;

                case "RECIBONET":
                    return true;

                case "VALIDANET":
                    return true;
            }
            return false;
        }
    }
}
