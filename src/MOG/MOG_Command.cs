/*
 * Defines the command kinds and the command value exchanged with the MOG server, together with its
 * one-line text form. ToLine and FromLine invert each other as long as the asset name holds no
 * '|', while the description may hold any number of them.
 */
using System;

namespace MOG.COMMAND
{
   public enum MOG_COMMAND
   {
      AUTH,
      BLESS,
      BRANCH,
      CHECKOUT,
      COPY,
      CURRENT_BRANCH,
      CURRENT_BRANCH_LOCATION,
      GET_ASSET_BRANCH_STATUS,
      CHECKOUT_ASSET_BRANCH,
      CHECK_IN_ASSET_BRANCH,
      GET_SLAVE_BRANCH,
      CHECK_SLAVE_ASSET_BACK_INTO_BRANCH,
      MESSAGE_BRANCH,
      MESSAGE_BRANCH_LOCATION,
      BRANCH_REPORT,
      BLESS_RESULTS,
      REPORT,
      CREATE_REVISION,
      CREATE_VERSION,
      DEPEND,
      DEPENDENTS,
      DISCONNECT,
      EMPTY,
      GET_FILE,
      GET_REVISION,
      GET_LOCATION,
      GET_PROPERTIES_FILE,
      GET_VERSION,
      INFO,
      INFO_ASSET,
      INFO_EXISTS,
      INFO_IS_MEMBER_OF,
      INFO_PROPERTY,
      INFO_REVISION,
      INFO_USER,
      INFO_VERSION,
      LABEL,
      LIST,
      LIST_USER,
      LIST_USER_STATUS,
      LOG,
      READY,
      REFERENCES,
      RESET,
      RESET_OVERRIDE,
      RESOLVE,
      SET_COMMENT,
      SET_PROPERTY,
      STORAGE
   }

   // A command between MOG's client and its server, one text line on the wire: Type|AssetName|Description
   public class MOG_Command
   {
      private MOG_COMMAND mCommandType;
      private String mAssetName;
      private String mDescription;

      public MOG_Command(MOG_COMMAND commandType, String assetName, String description)
      {
         mCommandType = commandType;
         mAssetName = assetName;
         mDescription = description;
      }

      public MOG_COMMAND GetCommandType()
      {
         return mCommandType;
      }

      public String ToLine()
      {
         // The enum prints as its name, so a DISCONNECT with empty fields becomes DISCONNECT||.
         return mCommandType + "|" + mAssetName + "|" + mDescription;
      }

      public static MOG_Command FromLine(String line)
      {
         // Limiting the split to three parts keeps any '|' in the description:
         // BLESS|A~B|note|OnlyUseMySlaves=False gives description note|OnlyUseMySlaves=False.
         String[] parts = line.Split('|', 3);
         // Enum.Parse throws on an unknown type name, and a line with fewer than two '|' throws
         // when indexing parts.
         return new MOG_Command(Enum.Parse<MOG_COMMAND>(parts[0]), parts[1], parts[2]);
      }
   }
}
