/*
 * Holds a MOG name and whether it is an asset name or a local file path. The constructor
 * classifies by the presence of a path separator, and ConstructAssetName turns a local path into
 * an asset name from its folder under the workspace.
 */
using System;
using System.IO;

namespace MOG.FILENAME
{
   public enum MOG_FILENAME_TYPE
   {
      ASSET,
      MAYA_ASSET_EXPLORED_LOCAL
   }

   // A MOG asset name (Class~SubClass~Label), or a local file explored out of an asset
   public class MOG_Filename
   {
      private String mFilename;
      private MOG_FILENAME_TYPE mType;

      public MOG_Filename(String filename)
      {
         mFilename = filename;
         // Any '/' or '\\' marks a local path; Art~Models~Hero.max is an asset name.
         mType = (filename.IndexOfAny(new char[] { '/', '\\' }) >= 0) ? MOG_FILENAME_TYPE.MAYA_ASSET_EXPLORED_LOCAL : MOG_FILENAME_TYPE.ASSET;
      }

      public new MOG_FILENAME_TYPE GetType()
      {
         return mType;
      }

      public String GetFilename()
      {
         return mFilename;
      }

      // The classification is the file's folder below the workspace, else defaultNames
      public bool ConstructAssetName(BASE mog, String localFilename, String defaultNames)
      {
         String classification = defaultNames;
         String folder = Path.GetRelativePath(Path.GetFullPath(mog.GetWorkspace()), Path.GetFullPath(Path.GetDirectoryName(localFilename)));
         // The relative folder is used only for files strictly below the workspace; '.',
         // '..'-prefixed or rooted results keep defaultNames.
         if (folder != "." && !folder.StartsWith("..") && !Path.IsPathRooted(folder))
         {
            // Example: workspace/Art/Models/Hero.max gives Art~Models, so the name becomes
            // Art~Models~Hero.max.
            classification = folder.Replace(Path.DirectorySeparatorChar, '~');
         }
         // A file outside the workspace with empty defaultNames fails and leaves the name and type
         // unchanged.
         if (classification.Length == 0)
         {
            return false;
         }

         mFilename = classification + "~" + Path.GetFileName(localFilename);
         mType = MOG_FILENAME_TYPE.ASSET;
         return true;
      }
   }
}
