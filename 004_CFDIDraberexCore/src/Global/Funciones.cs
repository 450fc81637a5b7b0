/*
 * Static helpers shared by the program. Some methods only forward to ServerZeroCore's Funciones;
 * others give Spanish month names, read the clock in Mexico central time, widen date ranges to
 * whole days and append timestamped lines to daily log files. Logging reads the clock through
 * GetDateTimeNow, writes under ExecPath, and runs only while a control file exists.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace CFDI.Draberex.Core.Global
{
  public static class Funciones
  {
    public static string GenerateId()
    {
      // Returns a new GUID in its hyphenated 36-character form.
      return Guid.NewGuid().ToString();
    }

    public static string GetWindowsCurrentUserName()
    {
      return ServerZeroCore.Global.Funciones.GetWindowsCurrentUserName();
    }

    public static List<String> GetWindowsUsersNames()
    {
      return ServerZeroCore.Global.Funciones.GetWindowsUsersNames();
    }

    /// <summary>
    /// TimeOut is passed on unchanged, and its unit and meaning are set by the called library.
    /// </summary>
    public static void FileAppendAllText(String FilePath, String Content, double TimeOut = 10000)
    {
      ServerZeroCore.Global.Funciones.FileAppendAllText(FilePath, Content, TimeOut);
    }

    public static void FileWriteAllText(String FilePath, String Content, double TimeOut = 10000)
    {
      ServerZeroCore.Global.Funciones.FileWriteAllText(FilePath, Content, TimeOut);
    }


    public static string FileReadAllText(String FilePath, double TimeOut = 10000)
    {
      return ServerZeroCore.Global.Funciones.FileReadAllText(FilePath, TimeOut);
    }

    /// <summary>
    /// Control file: while it is missing from BaseDirectory's Temp/Logs folder, Log writes nothing.
    /// </summary>
    private static readonly String LogsFile = "logs.txt";
    /// <summary>
    /// Log output goes under this path, which defaults to the application base directory; changing
    /// it moves the logs but not the control-file check.
    /// </summary>
    public static String ExecPath { get; set; } = AppDomain.CurrentDomain.BaseDirectory;

    /// <summary>
    /// Appends to that day's Process_Log.txt in a yyyy-MM-dd folder, creating the folder first; any
    /// failure goes only to Trace, so callers never see an exception.
    /// </summary>
    public static void Log(String Message)
    {
      try
      {
        var timeExecution = GetDateTimeNow();
        var timeClock = $"{timeExecution:yyyy-MM-dd HH:mm:sss fff}";
        var fileVerification = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp", "Logs"), LogsFile);
        if (!File.Exists(fileVerification))
        {
          return;
        }
        var path = Path.Combine(ExecPath, "Temp", "Logs", $"{timeExecution:yyyy-MM-dd}");
        if (!Directory.Exists(path))
        {
          Directory.CreateDirectory(path);
        }
        var fileName = Path.Combine(path, "Process_Log.txt");

        var s = $"{timeClock} - {Message}{Environment.NewLine}";
        File.AppendAllText(fileName, s);
      }
      catch (Exception ex)
      {
        Trace.WriteLine("LOG: " + ex.Message);
      }
    }

    public static void Log(String Message, String FileName)
    {
      Log(Message, FileName, true);
    }

    /// <summary>
    /// With verifyLogControlFile false the line is written even without the control file; FileName
    /// gets a .txt extension added.
    /// </summary>
    public static void Log(String Message, String FileName, bool verifyLogControlFile)
    {
      try
      {
        var timeExecution = GetDateTimeNow();
        var timeClock = $"{timeExecution:yyyy-MM-dd HH:mm:sss fff}";
        var fileVerification = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp", "Logs"), LogsFile);
        if (verifyLogControlFile && !File.Exists(fileVerification))
        {
          return;
        }
        var path = Path.Combine(ExecPath, "Temp", "Logs", $"{timeExecution:yyyy-MM-dd}");
        if (!Directory.Exists(path))
        {
          Directory.CreateDirectory(path);
        }
        var fileName = Path.Combine(path, FileName + ".txt");

        var s = $"{timeClock} - {Message}{Environment.NewLine}";
        File.AppendAllText(fileName, s);
      }
      catch (Exception ex)
      {
        Trace.WriteLine("LOG: " + ex.Message);
      }
    }

    public static string GetProcessUserName(int ProcessId)
    {
      return ServerZeroCore.Global.Funciones.GetProcessUserName(ProcessId);
    }

    /// <summary>
    /// Assembly.GetEntryAssembly can be null in some hosts, so a fixed string is returned then and
    /// on any error.
    /// </summary>
    public static string GetVersion()
    {
      try
      {
        var entryAssembly = Assembly.GetEntryAssembly();
        if (entryAssembly != null)
        {
          return entryAssembly.GetName().Version.ToString();
        }
        return "5.2.5.2";
      }
      catch
      {
        return "5.2.5.2";
      }
    }

    public static string GetMonthString(int month)
    {
      return ServerZeroCore.Global.Funciones.GetMonthString(month);
    }

    /// <summary>
    /// Doubles each single quote so the text can sit inside a SQL string literal: "it's" becomes
    /// "it''s"; a null argument throws.
    /// </summary>
    public static string SQLFormatText(string nombreReceptor)
    {
      return nombreReceptor.Replace("'", "''");
    }

    public static string GetMonthName(DateTime fechaEmision)
    {
      // es-MX gives lowercase full month names, so month 3 yields "marzo".
      var cultureInfo = new CultureInfo("es-MX", false);
      return cultureInfo.DateTimeFormat.GetMonthName(fechaEmision.Month);
    }

    public static int GeyMonthValue(string Month)
    {
      // Parses a full Spanish month name with es-ES, so "marzo" gives 3; text that is not a month
      // name throws FormatException.
      return DateTime.ParseExact(Month, "MMMM", new CultureInfo("es-ES")).Month;
    }

    public static DateTime GetDateTimeNow()
    {
      // Looks up a Windows time zone ID, so the lookup throws if the system does not know it.
      var mexico = TimeZoneInfo.FindSystemTimeZoneById("Central Standard Time (Mexico)");
      return TimeZoneInfo.ConvertTime(DateTime.Now.ToUniversalTime(), TimeZoneInfo.Utc, mexico);
    }

    public static bool IsStartDateFlat(DateTime startDate)
    {
      var flatDate = startDate.Date;
      return startDate == flatDate;
    }

    public static bool IsEndDateFlat(DateTime endDate)
    {
      // A flat end is exactly 23:59:59 of its day; a time of 23:59:59.5 fails because the
      // comparison includes fractions of a second.
      var flatDate = endDate.Date.AddDays(1).AddSeconds(-1);
      return endDate == flatDate;
    }

    public static bool AreDatesFlat(DateTime startDate, DateTime endDate)
    {
      var flatStartDate = startDate.Date;
      var flatEndDate = endDate.Date.AddDays(1).AddSeconds(-1);
      return startDate == flatStartDate && endDate == flatEndDate;
    }

    public static DateTime GetFlatStartDate(DateTime startDate)
    {
      return IsStartDateFlat(startDate) ? startDate : startDate.Date;
    }

    public static DateTime GetFlatEndDate(DateTime endDate)
    {
      // An end of 14:30 becomes 23:59:59 of the same day.
      return IsEndDateFlat(endDate) ? endDate : endDate.Date.AddDays(1).AddSeconds(-1);
    }

    /// <summary>
    /// Adds one second back to the flat end, so a start at 10:00 on one day and an end at 09:00 two
    /// days later give exactly three days.
    /// </summary>
    public static TimeSpan GetFixedTimeSpan(DateTime startDate, DateTime endDate)
    {
      return GetFlatEndDate(endDate).AddSeconds(1) - GetFlatStartDate(startDate);
    }

    public static Stream GenerateStreamFromString(string text)
    {
      // GetBytes adds no byte-order mark; the stream starts at position 0 and can't grow, and a
      // null text throws.
      byte[] byteArray = new UTF8Encoding().GetBytes(text);
      return new MemoryStream(byteArray, 0, byteArray.Length);
    }
  }
}
