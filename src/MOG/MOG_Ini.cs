/*
 * Reads and writes INI files as a dictionary of sections, each a dictionary of keys to values. The
 * constructor loads the file when it exists, GetString and PutString work in memory only, and Save
 * rewrites the whole file from memory, so lines that are neither headers nor Key=Value pairs are
 * not written back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MOG.REPORT;

namespace MOG.INI
{
   // An INI file: [Section] lines, each followed by its Key=Value lines
   public class MOG_Ini
   {
      private String mFilename;
      private Dictionary<String, Dictionary<String, String>> mSections = new Dictionary<String, Dictionary<String, String>>();

      public MOG_Ini(String filename)
      {
         mFilename = filename;
         if (File.Exists(filename))
         {
            String section = "";
            foreach (String line in File.ReadAllLines(filename))
            {
               // Only the first '=' splits, so a value may itself contain '='.
               String[] pair = line.Split('=', 2);
               if (line.StartsWith("["))
               {
                  // Brackets and spaces are trimmed at both ends, so [ Info ] gives Info.
                  section = line.Trim('[', ']', ' ');
               }
               else if (pair.Length == 2)
               {
                  // Pairs before any header carry an empty section, which PutString drops.
                  PutString(section, pair[0].Trim(), pair[1].Trim());
               }
            }
         }
      }

      public String GetString(String section, String key)
      {
         Dictionary<String, String> keys;
         // A missing section or key gives an empty string, never null.
         return mSections.TryGetValue(section, out keys) ? keys.GetValueOrDefault(key, "") : "";
      }

      // Non-zero when set, 0 for an empty section or key
      public Int32 PutString(String section, String key, String value)
      {
         if (section.Length == 0 || key.Length == 0)
         {
            return 0;
         }
         // TryAdd keeps an existing section's keys; a repeated key overwrites its value.
         mSections.TryAdd(section, new Dictionary<String, String>());
         mSections[section][key] = value;
         return 1;
      }

      public bool Save()
      {
         List<String> lines = new List<String>();
         foreach (KeyValuePair<String, Dictionary<String, String>> section in mSections)
         {
            lines.Add("[" + section.Key + "]");
            foreach (KeyValuePair<String, String> key in section.Value)
            {
               lines.Add(key.Key + "=" + key.Value);
            }
         }

         try
         {
            // Creating the folder first lets a new asset's Properties.info be saved before its
            // repository folder exists.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(mFilename)));
            File.WriteAllLines(mFilename, lines);
            return true;
         }
         catch (IOException e)
         {
            // Only IO errors are caught; they are logged and reported as false.
            MOG_REPORT.ReportLog(e.Message);
            return false;
         }
      }
   }
}
