// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.Chk_Net.BusinessLayer.CLS_Project: the projects of the
// installation file Projects.sys (in the application folder): XML, whole file optionally AES256-encrypted, with one
// "project" element per project whose values are each encrypted with CLS_Encryption.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects;
using LORVAVEX.PROCNASA.BusinessLayer;

namespace LORVAVEX.MINETRA.CoreFoundation.Chk_Net.BusinessLayer
{
    public class CLS_Project
    {
        public string ProjectsFile { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Projects.sys");

        /// <summary>The project with the given id, or null when the file or the project is not there.</summary>
        public CLS_ProjectInfo GetProjectFromSys(int projectId)
        {
            if (!File.Exists(ProjectsFile))
                return null;
            string content = File.ReadAllText(ProjectsFile).Trim();
            XElement xml = XElement.Parse(content.StartsWith("<") ? content : CLS_Encryption.AES256_Decrypt(content));
            foreach (XElement project in xml.DescendantsAndSelf("project"))
            {
                string Value(string name) => CLS_Encryption.Decrypt(project.Element(name)?.Value) ?? string.Empty;
                int Number(string name) { int n; return int.TryParse(Value(name), out n) ? n : 0; }
                if (Number("ProjectId") != projectId)
                    continue;
                return new CLS_ProjectInfo
                {
                    Id = projectId, IdSerial = Number("IdSerial"), LicenseObjectId = Number("LicenseObjectId"), ProjectCode = Value("ProjectCode"),
                    ConfigurationName = Value("ProjectName"), EbookDatabase = Value("EbookDatabase"), EstuderDatabase = Value("EstuderDatabase"),
                    PasswordDatabase = Value("PasswordDatabase"), PasswordServer = Value("PasswordServer"), PasswordUser = Value("PasswordUser"),
                    PasswordPassword = Value("PasswordPassword"), LicenseSerial = Value("LicenseSerial")
                };
            }
            return null;
        }
    }
}
