using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test gets the MOG server stand-in on a free loopback port, a config and a local file in a new temp folder
public class MOG_ServerTest : IDisposable
{
   public String mFolder = Directory.CreateTempSubdirectory("mog").FullName;
   public String mConfig;
   public String mLocal;
   /// <summary>
   /// Field initializers run before the constructor, so the server is already started when its port
   /// is read.
   /// </summary>
   public Process mServer = Start("MOG_Server.dll", "0");

   public MOG_ServerTest()
   {
      // The server's first line ends with the port it was given.
      String port = mServer.StandardOutput.ReadLine().Split(' ')[^1];
      mConfig = Path.Combine(mFolder, "Mog.ini");
      // Relative Repository and Workspace resolve under mFolder.
      File.WriteAllText(mConfig, "[NETWORK]\nServerName=localhost\nServerPort=" + port + "\n[PROJECT]\nRepository=repository\nWorkspace=workspace\n");
      // Lying in workspace/Art/Models, this file gets the name Art~Models~Hero.max.
      mLocal = Path.Combine(mFolder, "workspace", "Art", "Models", "Hero.max");
      Directory.CreateDirectory(Path.GetDirectoryName(mLocal));
      File.WriteAllText(mLocal, "Hero mesh");
   }

   // Runs a program built beside the tests
   public static Process Start(String program, params String[] args)
   {
      // Runs as "dotnet <program> <args>".
      ProcessStartInfo start = new ProcessStartInfo("dotnet", args.Prepend(Path.Combine(AppContext.BaseDirectory, program)));
      start.RedirectStandardOutput = true;
      return Process.Start(start);
   }

   // The next command line that the server got
   public String NextCommand()
   {
      // Blocks until the server prints another line.
      return mServer.StandardOutput.ReadLine();
   }

   // Two seconds at most
   public static void Until(Func<bool> done, Action process)
   {
      // 100 tries of 20 ms. done is not checked after the last process, so callers assert for
      // themselves.
      for (Int32 tries = 0; !done() && tries < 100; tries++)
      {
         Thread.Sleep(20);
         process();
      }
   }

   public void Dispose()
   {
      mServer.Kill();
   }
}
