using System;
using System.Collections.Generic;
using MOG.NETWORK;

namespace MOG.COMMAND
{
   // Queues the commands that the server sent and hands them to the host's callbacks
   public class MOG_CommandManager
   {
      private MOG_ClientNetwork mClientNetwork;
      private MOG_Callbacks mCallbacks;
      private List<MOG_Command> mCommands = new List<MOG_Command>();

      public MOG_CommandManager(MOG_ClientNetwork clientNetwork)
      {
         mClientNetwork = clientNetwork;
      }

      public void SetCallbacks(MOG_Callbacks callbacks)
      {
         mCallbacks = callbacks;
      }

      public MOG_Callbacks GetCallbacks()
      {
         return mCallbacks;
      }

      public MOG_ClientNetwork GetClientNetwork()
      {
         return mClientNetwork;
      }

      // A command that the host accepts leaves the queue and is announced; one it refuses stays for the next Process()
      public void Process()
      {
         // Commands are received even without callbacks, so they pile up until the host sets them.
         mCommands.AddRange(mClientNetwork.ReceiveCommands());
         if (mCallbacks == null)
         {
            return;
         }

         // The loop runs over a copy because accepted commands are removed from the list during
         // it.
         foreach (MOG_Command command in mCommands.ToArray())
         {
            // Once callbacks are set, both mCommandProcess and mCommandEvent must be non-null.
            if (mCallbacks.mCommandProcess(command))
            {
               mCommands.Remove(command);
               mCallbacks.mCommandEvent(command);
            }
         }
      }
   }
}
