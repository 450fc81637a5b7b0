/*
 * Contract for one package: its ID, a message, and a flag saying whether it was downloaded.
 */
namespace ConnectorSATCore.EntityObjects.Interfaces
{
    public interface IPaquete
    {
        string IdPaquete { get; set; }
        string Message { get; set; }
        bool Downloaded { get; set; }
    }
}
