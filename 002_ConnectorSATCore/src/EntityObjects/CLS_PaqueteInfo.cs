/*
 * Data holder implementing IPaquete with a package id, message and downloaded flag; FieldNames
 * exposes the IdPaquete property name as a constant.
 */
using ConnectorSATCore.EntityObjects.Interfaces;

namespace ConnectorSATCore.EntityObjects
{
    public class CLS_PaqueteInfo : IPaquete
    {      
        public string IdPaquete { set; get; }
        public string Message { set; get; }
        public bool Downloaded { set; get; }

        public class FieldNames
        {
            public const string IdPaquete = "IdPaquete";
            
        }
    }
}
