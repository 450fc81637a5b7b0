/*
 * Runs one of several console demos of the AuditaNET core library, chosen by the first argument.
 * Run fills the global configuration and signed-in user shared by every demo, then dispatches on
 * the command. Calls that may fail go through Step, which prints either the result or the
 * exception, so one failing call does not stop the ones after it. The satws demo reaches the core
 * assembly's settings and request type by reflection and rewrites the service addresses before its
 * calls.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Funciones;
using LORVAVEX.PROCNASA;
using LORVAVEX.PROCNASA.BusinessLayer;
using LORVAVEX.PROCNASA.Classes;

namespace Examples
{
    /// <summary>
    /// Part 001 (AuditaNET.Core) doing the host's part. Sub-commands:
    /// <c>funciones</c> the pure helpers of CLS_Funciones; <c>satws [url] [pfx] [password]</c> CLS_SATWSProcess against the SAT
    /// stand-in; <c>reportes</c> ChkAuditaNET's calls into CLS_Reports_BAL; <c>chk</c> the structure check (names, icon, books,
    /// ExecuteAssemblyBookStructure). SQL Server is looked for on 127.0.0.1 (second argument of reportes/chk: a connection string).
    /// </summary>
    public static class AuditaNET
    {
        public static void Run(string[] args)
        {
            // With no arguments the helper demo runs; lowercasing makes "SATWS" and "satws" the
            // same command.
            string command = args.Length > 0 ? args[0].ToLowerInvariant() : "funciones";
            // Everything after the command goes to the chosen demo, whose argument positions count
            // from here.
            string[] rest = args.Skip(1).ToArray();
            // The host's start-up: project configuration and signed-in user.
            string cs = rest.FirstOrDefault(a => a.Contains("=")) ?? "Data Source=127.0.0.1;Initial Catalog=AuditaNET;User ID=sa;Password=Sa12345678;Connect Timeout=3";
            // cs is the first remaining argument that contains "=", so "chk Server=x" uses
            // "Server=x". The same string feeds all four connection properties.
            GLOBAL.CONFIG = new CLS_Config99("AuditaNET", Environment.CurrentDirectory)
            {
                SystemConnectionString = cs, EstuderConnectionString = cs, PassConnectionString = cs, CONN_STRING_BOOK = cs, ProjectCode = "1", LicenseSerial = "AUDI-0000-0000-0001"
            };
            // Both globals are set before the switch, so every demo runs with the same
            // configuration and user.
            GLOBAL.gUsuario = new CLS_USUARIO { Login = "ADMIN" };
            switch (command)
            {
                case "satws": SatWs(rest); break;
                case "reportes": Reportes(); break;
                case "chk": Chk(); break;
                case "visores": Visores(); break;
                // Any unrecognised command falls back to the helper demo.
                default: Funciones(); break;
            }
        }

        /// <summary>
        /// Reflection wraps a thrown exception in TargetInvocationException, so the printed type is
        /// the inner one. For any exception the message comes from the inner exception when there
        /// is one, and only its first line is kept.
        /// </summary>
        private static void Step(string name, Func<object> call)
        {
            try { Console.WriteLine("{0}: {1}", name, call()); }
            catch (Exception ex) { Console.WriteLine("{0}: {1}: {2}", name, (ex is TargetInvocationException ? ex.InnerException : ex).GetType().Name, (ex.InnerException ?? ex).Message.Split('\n')[0]); }
        }

        /// <summary>
        /// Only the last call is wrapped in Step; an exception from the earlier lines ends the run.
        /// </summary>
        private static void Funciones()
        {
            var fun = new CLS_Funciones();
            string dim = fun.GetDimStringSAT("EPR010101AB1");
            Console.WriteLine("GetDimStringSAT(EPR010101AB1) = {0} ({1} random characters today)", dim, fun.GetKeySAT());
            // Decodes the encoded value, so the round trip can be compared by eye with the input.
            Console.WriteLine("GetUnDimStringSAT(...) = {0}", fun.GetUnDimStringSAT(dim));
            Console.WriteLine("ComputeMD5(EPR010101AB1) = {0}", fun.ComputeMD5("EPR010101AB1"));
            Console.WriteLine("Multi-company: MinetraCorp.sys {0}, Projects.sys {1}", CLS_Funciones.EsMultiEmpresaByMinetraCorpSys(), CLS_Funciones.EsMultiEmpresaByProjectsSys());
            // The working directory moves to the temp folder and stays there for the rest of the
            // process; GLOBAL.CONFIG was already built with the earlier directory.
            Environment.CurrentDirectory = Path.GetTempPath();
            Console.WriteLine("Log written to {0}", CLS_Funciones.GetLogPathAndSave("Ejemplo de AuditaNET", "Ejemplo"));
            Step("CreateVarEnvRowsPerPage (SQL Server)", () => fun.CreateVarEnvRowsPerPage());
        }

        /// <summary>CLS_SATWSProcess against the SAT stand-in: signature, token, request, verification and download.</summary>
        private static void SatWs(string[] args)
        {
            // The first argument is used as the address only if it starts with "http". Otherwise
            // the default is used, but pfx and password are still read from the second and third
            // positions. The trailing slash is trimmed so the appended paths do not double it.
            string url = (args.Length > 0 && args[0].StartsWith("http") ? args[0] : "http://127.0.0.1:8443").TrimEnd('/');
            string pfx = args.Length > 1 ? args[1] : "examples/Data/SAT/EPR010101AB1.pfx", password = args.Length > 2 ? args[2] : "12345678a";
            Assembly core = typeof(CLS_Funciones).Assembly;
            Type ws = typeof(LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATWSProcess.CLS_SATWSProcess);
            // The host's .config part: the SAT addresses point at the stand-in.
            var settings = (System.Configuration.ApplicationSettingsBase)core.GetType("LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Properties.Settings").GetProperty("Default").GetValue(null);
            settings["SATUrlAutenticacion"] = new UriBuilder(url) { Scheme = "https" }.Uri + "Autenticacion/Autenticacion.svc";
            settings["SATUrlSolicitud"] = url + "/SolicitaDescargaService.svc";
            settings["SATUrlVerificacion"] = url + "/VerificaSolicitudDescargaService.svc";
            settings["SATUrlDescarga"] = url + "/DescargaMasivaService.svc";
            Type info = core.GetType("LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.SATWSProcess.CLS_SolicitudInfo");
            // The request type is looked up by name in the core assembly, so its properties are
            // set by reflection.
            object solicitud = Activator.CreateInstance(info);
            info.GetProperty("RFCSolicitante").SetValue(solicitud, "EPR010101AB1");
            info.GetProperty("RFCReceptor").SetValue(solicitud, "EPR010101AB1");
            info.GetProperty("FechaInicial").SetValue(solicitud, new DateTime(2023, 1, 1));
            info.GetProperty("FechaFinal").SetValue(solicitud, new DateTime(2023, 1, 31, 23, 59, 59));
            // The returned signature is read through dynamic to reach the digest of its signed
            // info, which is printed as base64.
            Step("Signature of the request (public key hash)", () => Convert.ToBase64String((byte[])((dynamic)ws.GetMethod("SignatureSolicitaDescargaService").Invoke(null, new object[] { pfx, password })).SignedInfo.Reference.DigestValue));
            Step("Authenticate: GetToken", () => ws.GetMethod("GetToken").Invoke(null, new object[] { pfx, password }));
            // The enum type comes from the method's second parameter, so "CFDI" is parsed into
            // whatever enum that parameter declares.
            Step("Request: SendRequestWSSAT", () => ws.GetMethod("SendRequestWSSAT").Invoke(null, new[] { solicitud, Enum.Parse(ws.GetMethod("SendRequestWSSAT").GetParameters()[1].ParameterType, "CFDI") }));
            // A null result prints as the word "null" instead of an empty value.
            Step("Verify: VerifyRequestWSSAT (null = error)", () => ws.GetMethod("VerifyRequestWSSAT").Invoke(null, new[] { solicitud }) ?? "null");
            // The array is kept because Invoke copies the by-ref error argument back into its
            // third element, which is then printed.
            object[] download = { solicitud, Path.Combine(Path.GetTempPath(), "AuditaNET"), "" };
            Step("Download: DownloadFromSWSAT", () => ((System.Collections.ICollection)ws.GetMethod("DownloadFromSWSAT").Invoke(null, download)).Count + " packages; errors: " + download[2]);
        }

        /// <summary>The SAT invoice viewer sync drives a WinForms WebBrowser over the SAT portal (an outside site).</summary>
        private static void Visores()
        {
            Step("Visor sync", () =>
            {
                // The run's outcome is ErrorMessage, or "finished" when that is null.
                var visor = new CLS_VisoresSATEndpointBAL { RFC = "EPR010101AB1", Ejercicio = 2023, WaitForFinish = true, TimeOut = 20 };
                visor.Start(new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.CLS_FielTemporalInfo { RFC = "EPR010101AB1", Certificado = new byte[1], Llave = new byte[1], Password = "12345678a" });
                return visor.ErrorMessage ?? "finished";
            });
        }

        private static void Reportes()
        {
            // ChkAuditaNET.Ayudas, verifyDefaultStoredProcedures and verifyDefaultReport, in its order.
            var reports = new CLS_Reports_BAL();
            // The script's first line carries the version tag that GetQueryVersion reads.
            Console.WriteLine("Version tag of a script: {0}", reports.GetQueryVersion("--Version: !v1.2.3\nSELECT 1"));
            // The DDL is split on line breaks and rejoined with spaces, so it prints on one line.
            Console.WriteLine("Index DDL: {0}", string.Join(" ", reports.BuildIndexgMaestra().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)));
            // Void calls return "ok" so Step has a value to print.
            Step("CreateGroupHelpers", () => { reports.CreateGroupHelpers(); return "ok"; });
            Step("VerifyDefaultProcedures", () => { reports.VerifyDefaultProcedures(); return "ok"; });
            Step("CreateProductsCube", () => { reports.CreateProductsCube(); return "ok"; });
            Step("GetOrCreateResumenMensual", () => reports.GetOrCreateResumenMensual());
            Step("GetOrCreateReporteAuditoria", () => reports.GetOrCreateReporteAuditoria());
            Step("GetOrCreateReportDashboardPagosERPvsAuditaNET", () => reports.GetOrCreateReportDashboardPagosERPvsAuditaNET());
            Step("GetOrCreateReportIVAMaster", () => reports.GetOrCreateReportIVAMaster());
            Step("GetOrCreateReportedevoluciónIVASAT", () => CLS_Reports_BAL.GetOrCreateReportedevoluciónIVASAT());
        }

        private static void Chk()
        {
            // The host platform's structure check: it loads the module's CLS_AssemblyStructure and runs it.
            CLS_AssemblyStructure module = new ChkAuditaNET();
            Console.WriteLine("Module: {0} - {1} ({2}); icon {3}x{4}", module.GetAssemblyName(), module.GetAssemblyDescription(), module.GetAssemblyUrl(),
                module.GetAssemblyIcon().Width, module.GetAssemblyIcon().Height);
            // Unlike the calls below, this read is not wrapped in Step, so a failure here ends the
            // demo.
            CLS_BookStructure maestra = new CLS_gMaestraSAT_BAL().GetBookStructure("AuditaNET");
            Console.WriteLine("Book {0} ({1}): {2} fields", maestra.BookInfo.Name, maestra.BookInfo.HeaderTableName, maestra.Template.Fields.Count);
            Step("GetDefaultBookStruct", () => module.GetDefaultBookStruct().Count + " books");
            Step("ExecuteAssemblyBookStructure", () => module.ExecuteAssemblyBookStructure());
        }
    }
}
