/*
 * Static logging that appends to a temp-folder log file or stays silent; the mode is shared by the
 * whole process.
 */
using System;
using System.IO;

namespace MOG.REPORT
{
   public enum MOG_REPORT_MODE_TYPE
   {
      LOGFILE_ONLY,
      SILENT
   }

   public class MOG_REPORT
   {
      private static MOG_REPORT_MODE_TYPE mMode = MOG_REPORT_MODE_TYPE.LOGFILE_ONLY;

      public static void SetMode(MOG_REPORT_MODE_TYPE mode)
      {
         mMode = mode;
      }

      // Appends a line to MOG.log in the temp folder, nothing when silent
      public static void ReportLog(String text)
      {
         if (mMode != MOG_REPORT_MODE_TYPE.SILENT)
         {
            // Each call opens, appends and closes the file, so a line is on disk as soon as it is
            // logged.
            File.AppendAllText(Path.Combine(Path.GetTempPath(), "MOG.log"), text + Environment.NewLine);
         }
      }
   }
}
