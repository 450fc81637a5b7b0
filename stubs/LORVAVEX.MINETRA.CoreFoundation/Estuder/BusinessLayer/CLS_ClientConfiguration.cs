// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.Estuder.BusinessLayer.CLS_ClientConfiguration: the
// client configuration row of dbCLIENTCONFIG.
using System.Data;
using System.IO;
using LORVAVEX.MINETRA.CoreFoundation.Estuder.EntityObjects;

namespace LORVAVEX.MINETRA.CoreFoundation.Estuder.BusinessLayer
{
    public class CLS_ClientConfiguration
    {
        /// <summary>Null when there is no configuration row.</summary>
        public CLS_EstuderConfigurationInfo GetConfig()
        {
            DataTable t = Db.Table(Db.Estuder, "SELECT TOP 1 * FROM dbCLIENTCONFIG ORDER BY ID");
            if (t.Rows.Count == 0) return null;
            DataRow r = t.Rows[0];
            return new CLS_EstuderConfigurationInfo { Id = Db.Num(r, "ID"), Theme = Db.Str(r, "THEME"), ImageName = Db.Str(r, "IMAGENAME"), OptionTypeId = Db.Num(r, "OPTIONTYPEID"),
                AdministratorEmail = Db.Str(r, "ADMINISTRATOREMAIL"), SmtpServer = Db.Str(r, "SMTPSERVER"), SmtpPort = Db.Num(r, "SMTPPORT"), SmtpLogin = Db.Str(r, "SMTPLOGIN"), SmtpPass = Db.Str(r, "SMTPPASS"), SmtpSSL = Db.Bool(r, "SMTPSSL") };
        }

        public int Save(CLS_EstuderConfigurationInfo info)
            => info.Id = Db.Save(Db.Estuder, "dbCLIENTCONFIG", info.Id, "THEME", info.Theme, "IMAGENAME", info.ImageName, "OPTIONTYPEID", info.OptionTypeId);

        /// <summary>Menu item run at start-up; 0 when none.</summary>
        public int GetOptionType() => GetConfig()?.OptionTypeId ?? 0;

        /// <summary>Stores the image file as the client's background.</summary>
        public void InstallBackgroundImage(string path)
            => Db.Table(Db.Estuder, "UPDATE dbCLIENTCONFIG SET IMAGENAME = @NAME, IMAGE = @IMAGE", "@NAME", Path.GetFileName(path), "@IMAGE", File.ReadAllBytes(path));
    }
}
