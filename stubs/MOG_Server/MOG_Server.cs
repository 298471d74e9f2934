// Stand-in for the MOG server: listens on loopback on the port of its command line (0: a free one), prints
// each command line it gets, closes a client on DISCONNECT, sends any other back as done (it has no slaves).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

internal class MOG_Server
{
   static void Main(String[] args)
   {
      TcpListener listener = new TcpListener(IPAddress.Loopback, Int32.Parse(args[0]));
      listener.Start();
      Console.WriteLine("MOG server listening on port " + ((IPEndPoint)listener.LocalEndpoint).Port);
      while (true)
      {
         TcpClient client = listener.AcceptTcpClient();
         new Thread(() => Serve(client)).Start();
      }
   }

   static void Serve(TcpClient client)
   {
      using (client)
      {
         try
         {
            StreamReader reader = new StreamReader(client.GetStream());
            StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
            String line;
            while ((line = reader.ReadLine()) != null)
            {
               Console.WriteLine(line);
               if (line.StartsWith("DISCONNECT"))
               {
                  break;
               }
               writer.Write(line + "\n");
            }
         }
         catch (IOException)
         {
         }
      }
   }
}
