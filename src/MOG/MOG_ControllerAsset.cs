/*
 * Wraps one repository asset for property editing and blessing. The constructor derives the
 * asset's folder from the repository and the target name, and loads Properties.info from there,
 * which starts empty when absent; Close and Bless write it back. Bless steps the host's dialog
 * callbacks, copies an explored local source into the folder and sends a BLESS command, so it
 * needs BASE initialised and callbacks set.
 */
using System;
using System.IO;
using MOG.COMMAND;
using MOG.FILENAME;
using MOG.INI;

namespace MOG.CONTROLLER.CONTROLLERASSET
{
   // An asset in the repository: <Repository>/<asset name>/, its properties in Properties.info there
   public class MOG_ControllerAsset
   {
      private BASE mMog;
      private MOG_Filename mSource;
      private MOG_Filename mTarget;
      private String mFolder;
      private MOG_Ini mProperties;

      public MOG_ControllerAsset(BASE mog, MOG_Filename source, MOG_Filename target)
      {
         mMog = mog;
         mSource = source;
         mTarget = target;
         // Example: repository /p/repository and target Art~Models~Hero.max give
         // /p/repository/Art~Models~Hero.max.
         mFolder = Path.Combine(mog.GetRepository(), target.GetFilename());
         mProperties = new MOG_Ini(Path.Combine(mFolder, "Properties.info"));
      }

      public MOG_Ini GetPropertiesFile()
      {
         return mProperties;
      }

      public bool Close()
      {
         return mProperties.Save();
      }

      // Copies a local source into the asset's folder, saves the properties and asks the server for the bless
      public bool Bless(String comment, bool bOnlyUseMySlaves)
      {
         MOG_Callbacks callbacks = mMog.GetCommandManager().GetCallbacks();
         Int32 id = callbacks.mDialogInit("Bless", "Blessing " + mTarget.GetFilename(), "Cancel");

         // Each Progress call shows a percentage and returns false on a cancel, which stops the
         // chain.
         bool blessed = Progress(callbacks, id, 0, "Copying " + mSource.GetFilename());
         // Only a source path with a slash or backslash is a file to copy; an asset-name source
         // copies nothing.
         if (blessed && mSource.GetType() == MOG_FILENAME_TYPE.MAYA_ASSET_EXPLORED_LOCAL)
         {
            Directory.CreateDirectory(mFolder);
            // The copy keeps the file's own name and overwrites an earlier copy.
            File.Copy(mSource.GetFilename(), Path.Combine(mFolder, Path.GetFileName(mSource.GetFilename())), true);
         }
         // Short-circuiting means a cancel or a failed save skips every later step, including the
         // send.
         blessed = blessed && Progress(callbacks, id, 50, "Saving properties") && mProperties.Save() && Progress(callbacks, id, 90, "Sending the bless");
         if (blessed && !mMog.GetCommandManager().GetClientNetwork().SendCommand(new MOG_Command(MOG_COMMAND.BLESS, mTarget.GetFilename(), comment + "|OnlyUseMySlaves=" + bOnlyUseMySlaves)))
         {
            // A failed send shows its own modal error dialog and kills it before the progress
            // dialog goes.
            Int32 error = callbacks.mDialogInit("Bless", "The MOG server cannot be reached", "OK");
            callbacks.mModalDialogProcess(error);
            callbacks.mDialogKill(error);
            blessed = false;
         }

         // Reached on every path, so the progress dialog is killed after cancels and failures too.
         callbacks.mDialogKill(id);
         return blessed;
      }

      // Shows the step; false when the user cancelled
      private bool Progress(MOG_Callbacks callbacks, Int32 id, Int32 percent, String description)
      {
         callbacks.mDialogUpdate(id, percent, description);
         return callbacks.mDialogProcess(id);
      }
   }
}
