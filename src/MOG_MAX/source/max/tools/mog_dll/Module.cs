/*
 * Part of Module holding a static log indent counter and the plug-in's numbering of callback
 * commands.
 */
using System;

// Module's log indent, and the command numbers of the plug-in
internal partial class Module
{
   private static Int32 indent = 0;

   /// <summary>
   /// Numbers run from NONE at 0 to MAX_AVAILABLE at 31, and differ from MOG_COMMAND's: BLESS is 2
   /// here but 1 there.
   /// </summary>
   public enum EnumCallbackCommand
   {
      NONE,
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
      REPORT,
      CREATE_REVISION,
      CREATE_VERSION,
      DEPEND,
      GET_FILE,
      GET_REVISION,
      GET_LOCATION,
      GET_PROPERTIES_FILE,
      GET_VERSION,
      INFO,
      LOG,
      RESOLVE,
      SET_COMMENT,
      SET_PROPERTY,
      STORAGE,
      MAX_AVAILABLE
   }
}
