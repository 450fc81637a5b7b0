using System;

using CFDI.Draberex.Core.BusinessLayer;
using LORVAVEX.PROCNASA;
using LORVAVEX.PROCNASA.BusinessLayer;

namespace Examples
{
    /// <summary>
    /// Part 004: the platform's structure check (CHK) host loading ChkDraberex: the project's settings,
    /// the module's names and book structures (from its configuration file), then the check itself,
    /// which reaches SQL Server (not here). Args: [sql server connection string].
    /// </summary>
    public static class Draberex
    {
        public static void Run(string[] args)
        {
            var sql = args.Length > 0 ? args[0] : "Data Source=127.0.0.1;Initial Catalog=Draberex;User ID=sa;Password=;Connect Timeout=3";

            // The host has the project's settings loaded before it runs a module's check.
            GLOBAL.CONFIG = new CLS_Config99("Lorvavex", AppDomain.CurrentDomain.BaseDirectory)
            {
                SystemConnectionString = sql,
                EstuderConnectionString = sql,
                PassConnectionString = sql,
                ProjectCode = "1"
            };

            var chk = new ChkDraberex();
            Console.WriteLine($"Módulo {chk.GetAssemblyName()}: {chk.GetAssemblyDescription()}");
            foreach (var book in chk.GetDefaultBookStruct())
                Console.WriteLine($"  book {book.BookInfo.Name}: tabla {book.BookInfo.HeaderTableName}, plantilla {book.Template.Version}, {book.Template.Fields.Count} campos");

            try
            {
                chk.ExecuteAssemblyBookStructure();
                Console.WriteLine("Estructura verificada.");
            }
            catch (Exception ex)
            {
                Console.WriteLine("CHK: " + ex.Message);
            }
        }
    }
}
