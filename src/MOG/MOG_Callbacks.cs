/*
 * Declares the delegates through which MOG calls back into its host, and a holder with one field
 * of each. The command manager uses the two command delegates, and a bless uses the dialog ones,
 * passing the id returned by mDialogInit to the others.
 */
using System;

namespace MOG.COMMAND
{
   public delegate void MOG_CallbackCommandEvent(MOG_Command command);
   /// <summary>
   /// True means the host accepted the command; false leaves it queued for the next Process call.
   /// </summary>
   public delegate bool MOG_CallbackCommandProcess(MOG_Command command);
   public delegate Int32 MOG_CallbackDialogInit(String title, String message, String button);
   public delegate void MOG_CallbackDialogUpdate(Int32 id, Int32 percent, String description);
   public delegate bool MOG_CallbackDialogProcess(Int32 id);
   public delegate void MOG_CallbackDialogKill(Int32 id);
   public delegate Int32 MOG_CallbackModalDialogProcess(Int32 id);

   // What the host (the editor) hands MOG for its commands and dialogs
   public class MOG_Callbacks
   {
      public MOG_CallbackCommandEvent mCommandEvent;
      public MOG_CallbackCommandProcess mCommandProcess;
      public MOG_CallbackDialogInit mDialogInit;
      public MOG_CallbackDialogUpdate mDialogUpdate;
      public MOG_CallbackDialogProcess mDialogProcess;
      public MOG_CallbackDialogKill mDialogKill;
      public MOG_CallbackModalDialogProcess mModalDialogProcess;
   }
}
