/*
 * Loads a MOG client's settings from an INI config and opens its server connection.
 * InitializeEditor reads the server name and port from the NETWORK section, resolves the PROJECT
 * section's Repository and Workspace against the config's own folder, then builds a command
 * manager over a new client network. Process and the getters rely on a prior successful
 * InitializeEditor; Shutdown checks for a missing manager itself.
 */
using System;
using System.IO;
using MOG.COMMAND;
using MOG.INI;
using MOG.NETWORK;
using MOG.REPORT;

namespace MOG
{
   // MOG's client: its config, and the command manager over its connection to the MOG server
   public class BASE
   {
      private MOG_CommandManager mCommandManager;
      private String mRepository;
      private String mWorkspace;

      // Folders are taken from the config's folder
      public bool InitializeEditor(String configFile)
      {
         if (!File.Exists(configFile))
         {
            MOG_REPORT.ReportLog("Config file not found: " + configFile);
            return false;
         }

         MOG_Ini config = new MOG_Ini(configFile);
         String folder = Path.GetDirectoryName(Path.GetFullPath(configFile));
         Int32 port;
         // TryParse sets port to 0 when ServerPort is missing or not a number, and that 0 is
         // passed on to the network.
         Int32.TryParse(config.GetString("NETWORK", "ServerPort"), out port);
         // Example: a config at /p/Mog.ini with Repository=repository gives /p/repository; a
         // rooted setting is kept as it is by Path.Combine.
         mRepository = Path.Combine(folder, config.GetString("PROJECT", "Repository"));
         mWorkspace = Path.Combine(folder, config.GetString("PROJECT", "Workspace"));
         mCommandManager = new MOG_CommandManager(new MOG_ClientNetwork(config.GetString("NETWORK", "ServerName"), port));
         // Zero retries means exactly one connection attempt, and its outcome is this method's
         // result.
         return mCommandManager.GetClientNetwork().ConnectToServer(0);
      }

      public void Process()
      {
         mCommandManager.Process();
      }

      public void Shutdown(bool bNotifyServer)
      {
         // Null when InitializeEditor was never called or stopped at the missing-config check.
         if (mCommandManager != null)
         {
            if (bNotifyServer)
            {
               // The DISCONNECT goes out before Close so it travels on the still-open socket; with
               // empty fields it serialises as DISCONNECT||.
               mCommandManager.GetClientNetwork().SendCommand(new MOG_Command(MOG_COMMAND.DISCONNECT, "", ""));
            }
            mCommandManager.GetClientNetwork().Close();
         }
      }

      public MOG_CommandManager GetCommandManager()
      {
         return mCommandManager;
      }

      public String GetRepository()
      {
         return mRepository;
      }

      public String GetWorkspace()
      {
         return mWorkspace;
      }
   }
}
