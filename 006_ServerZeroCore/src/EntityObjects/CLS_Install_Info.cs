using System;

namespace ServerZeroCore.EntityObjects
{
    /// <summary>
    /// Información de la instalación y del periodo de prueba (se guarda en el registro de Windows).
    /// </summary>
    public class CLS_Install_Info
    {
        public const int DemoDays = 30;

        public bool Registered { get; set; }
        public DateTime InstallationDate { get; set; }
        public DateTime LastVerificationDate { get; set; }

        /// <summary>
        /// The trial lasts DemoDays from the installation date.
        /// </summary>
        public bool DemoIsAvailable
        {
            get { return DateTime.Now < InstallationDate.AddDays(DemoDays); }
        }
    }
}
