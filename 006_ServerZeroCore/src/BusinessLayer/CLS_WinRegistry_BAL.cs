/*
 * Keeps the installation's dates and registration flag as encrypted strings under a fixed
 * HKEY_LOCAL_MACHINE key. LoadDemoInfo opens or creates the key. When no installation date is
 * stored, it dates the installation now, writes it through SaveDemoInfo and returns it. Otherwise
 * it decrypts and parses the three values. Registry and decryption errors come out as exceptions
 * prefixed with the method name.
 */
using LORVAVEX.PROCNASA.BusinessLayer;
using Microsoft.Win32;
using ServerZeroCore.EntityObjects;
using System;
using System.Globalization;

namespace ServerZeroCore.BusinessLayer
{
    /// <summary>
    /// Información de la instalación en HKLM\SOFTWARE\LORVAVEX\ServerZero, con los valores cifrados.
    /// </summary>
    public static class CLS_WinRegistry_BAL
    {
        /// <summary>
        /// Under HKEY_LOCAL_MACHINE, so creating or writing the key needs administrative rights.
        /// </summary>
        private const string KeyPath = @"SOFTWARE\LORVAVEX\ServerZero";

        /// <summary>
        /// On the first start there is nothing stored yet: the installation is dated now and saved.
        /// </summary>
        public static CLS_Install_Info LoadDemoInfo()
        {
            try
            {
                using (RegistryKey Key = Registry.LocalMachine.CreateSubKey(KeyPath))
                {
                    // Only the installation date decides whether this is a first start. Once it
                    // exists, the other two values are read as if present.
                    string InstallationDate = Key.GetValue("InstallationDate") as string;
                    if (string.IsNullOrWhiteSpace(InstallationDate))
                    {
                        DateTime Now = DateTime.Now;
                        // Both dates start equal, and Registered keeps its default of false.
                        CLS_Install_Info NewInfo = new CLS_Install_Info { InstallationDate = Now, LastVerificationDate = Now };
                        SaveDemoInfo(NewInfo);
                        return NewInfo;
                    }

                    // Registered is true only when the decrypted text equals "True". Any other
                    // text counts as not registered.
                    return new CLS_Install_Info
                    {
                        InstallationDate = DateTime.Parse(CLS_Encryption.Decrypt(InstallationDate), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind),
                        LastVerificationDate = DateTime.Parse(CLS_Encryption.Decrypt(Key.GetValue("LastVerificationDate") as string), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind),
                        Registered = CLS_Encryption.Decrypt(Key.GetValue("Registered") as string) == bool.TrueString
                    };
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("LoadDemoInfo: {0}", ex.Message));
            }
        }

        public static void SaveDemoInfo(CLS_Install_Info InstallInfo)
        {
            try
            {
                using (RegistryKey Key = Registry.LocalMachine.CreateSubKey(KeyPath))
                {
                    // The round-trip "o" format keeps the DateTimeKind, which RoundtripKind
                    // restores in LoadDemoInfo.
                    Key.SetValue("InstallationDate", CLS_Encryption.Encrypt(InstallInfo.InstallationDate.ToString("o", CultureInfo.InvariantCulture)));
                    Key.SetValue("LastVerificationDate", CLS_Encryption.Encrypt(InstallInfo.LastVerificationDate.ToString("o", CultureInfo.InvariantCulture)));
                    // bool.ToString writes True or False, matching the TrueString comparison made
                    // when loading.
                    Key.SetValue("Registered", CLS_Encryption.Encrypt(InstallInfo.Registered.ToString()));
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("SaveDemoInfo: {0}", ex.Message));
            }
        }
    }
}
