/*
 * Describes a certificate file by its directory and file name, plus its password and validity
 * dates, implementing ICertificate; the constructors either split a full path or take the parts.
 */
using ConnectorSATCore.EntityObjects.Interfaces;
using System;
using System.IO;

namespace ConnectorSATCore.EntityObjects
{
    public class Certificate : ICertificate
    {
        public Certificate()
        {
        }

        /// <summary>
        /// Splits the path: for example, "keys/a.cer" gives Name "a.cer" and PathFile "keys".
        /// </summary>
        public Certificate(string fullName, string password)
        {
            Name = Path.GetFileName(fullName);
            PathFile = Path.GetDirectoryName(fullName);
            Password = password;
        }

        public Certificate(string name, string path, string password)
        {
            Name = name;
            PathFile = path;
            Password = password;
        }

        public string PathFile { get; set; }

        public string Name { get; set; }

        public string FullName
        {
            // Recombines the two parts, undoing the split in the full-path constructor.
            get { return Path.Combine(PathFile, Name); }
        }

        public string Password { get; set; }

        public DateTime NotBefore { get; set; }

        public DateTime NotAfter { get; set; }
    }
}
