/*
 * Contract for a certificate file: settable path, name and password, a read-only FullName, and a
 * NotBefore–NotAfter validity window.
 */
using System;

namespace ConnectorSATCore.EntityObjects.Interfaces
{
    public interface ICertificate
    {
        string PathFile { get; set; }
        string Name { get; set; }
        string FullName { get; }
        string Password { get; set; }
        DateTime NotBefore { get; set; }
        DateTime NotAfter { get; set; }
    }
}
