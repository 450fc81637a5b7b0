/*
 * Three comprobante states, numbered implicitly 0, 1 and 2.
 */
namespace ConnectorSATCore.EntityObjects.Enumeradores
{
    public enum Estado_Comprobante
    {
        Cancelado,
        Vigente,
        Vigente_Cancelado
    }
}
