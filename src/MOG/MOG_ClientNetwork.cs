using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using MOG.COMMAND;
using MOG.REPORT;

namespace MOG.NETWORK
{
   // MOG's client side of its TCP connection to the MOG server, a command a line
   public class MOG_ClientNetwork
   {
      private String mServerName;
      private Int32 mServerPort;
      private TcpClient mClient;
      private bool mConnected = false;
      private String mReceived = "";

      public MOG_ClientNetwork(String serverName, Int32 serverPort)
      {
         mServerName = serverName;
         mServerPort = serverPort;
      }

      // False once a read or write found the server gone
      public bool Connected()
      {
         return mConnected;
      }

      // One try more than retries
      public bool ConnectToServer(Int32 retries)
      {
         // Closing first drops any old client and its half-received line, so a reconnect starts
         // clean.
         Close();
         // Negative retries make no attempt at all.
         for (Int32 attempt = 0; attempt <= retries && !mConnected; attempt++)
         {
            try
            {
               mClient = new TcpClient(mServerName, mServerPort);
               mConnected = true;
            }
            catch (SocketException e)
            {
               MOG_REPORT.ReportLog(e.Message);
            }
         }
         return mConnected;
      }

      public bool SendCommand(MOG_Command command)
      {
         if (!Alive())
         {
            return false;
         }

         try
         {
            byte[] line = Encoding.UTF8.GetBytes(command.ToLine() + "\n");
            mClient.GetStream().Write(line, 0, line.Length);
         }
         catch (IOException)
         {
            // A failed write marks the connection lost; the command is not resent.
            mConnected = false;
         }
         return mConnected;
      }

      // The commands received so far, without waiting
      public MOG_Command[] ReceiveCommands()
      {
         Alive();
         // The last piece is the unfinished line, or empty when input ended in a newline. It stays
         // buffered until its newline arrives: "A\nB" yields command A and keeps "B".
         String[] lines = mReceived.Split('\n');
         mReceived = lines[lines.Length - 1];
         return Array.ConvertAll(lines[..^1], MOG_Command.FromLine);
      }

      public void Close()
      {
         if (mClient != null)
         {
            mClient.Close();
         }
         mConnected = false;
         mReceived = "";
      }

      // Takes in what the server sent; readable with nothing left means the server closed
      private bool Alive()
      {
         // mConnected guards mClient, which is null before the first successful connect. Only
         // bytes already available are read, so this does not wait.
         if (mConnected && mClient.Available > 0)
         {
            byte[] buffer = new byte[mClient.Available];
            Int32 read = mClient.GetStream().Read(buffer, 0, buffer.Length);
            mReceived += Encoding.UTF8.GetString(buffer, 0, read);
         }
         // Draining runs first, so lines sent just before the server closed are kept in mReceived
         // for ReceiveCommands.
         if (mConnected && mClient.Client.Poll(0, SelectMode.SelectRead) && mClient.Available == 0)
         {
            mConnected = false;
         }
         return mConnected;
      }
   }
}
