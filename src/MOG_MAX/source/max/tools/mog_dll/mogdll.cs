/*
 * Bridges a native host and the MOG managed client. Native code calls the static Module functions
 * with null-terminated byte strings, and MOG command and dialog events are forwarded back to
 * native code through imported callback functions. Every function shares the static state in
 * MOG_Dll_Global, so there is one session and at most one open asset at a time. The expected order
 * is mogInitialize (which builds the base and, on success, installs callbacks and runs one
 * processing pass), then mogConnect and periodic mogProcess, then mogAssetOpen, property or bless
 * calls, mogAssetClose, and finally mogClose.
 */
using System;
using System.Runtime.InteropServices;
using MOG.COMMAND;
using MOG.CONTROLLER;
using MOG.INI;
using MOG.REPORT; 
using MOG.CONTROLLER.CONTROLLERASSET;
using MOG.FILENAME;

/// <summary>
/// Session state shared by every Module function; all members are static, so they live for the
/// whole process rather than in any instance of this struct.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal unsafe struct MOG_Dll_Global
{
   /// <summary>
   /// Non-null only between a mogInitialize call and mogClose; mogProcess and mogConnect do nothing
   /// while it is null.
   /// </summary>
   public static MOG.BASE Base;
   /// <summary>
   /// Replaced by mogAssetOpen, which closes any previous controller first; closed and cleared by
   /// mogAssetClose and mogClose.
   /// </summary>
   public static MOG.CONTROLLER.CONTROLLERASSET.MOG_ControllerAsset AssetController;
   /// <summary>
   /// Source and target are built from the same asset name; only the target may be rebuilt by
   /// ConstructAssetName.
   /// </summary>
   public static MOG_Filename SourceFilename;
   public static MOG_Filename TargetFilename;
   public static MOG.COMMAND.MOG_Callbacks Callbacks;
   /// <summary>
   /// Holds the object whose methods the callback delegates are bound to.
   /// </summary>
   public static MOG_Dll_CallbackMethods CallbackDummy;
}

internal partial class Module
{
   /// <summary>
   /// Spaces added to the nesting level by each debugStart or logged entry function.
   /// </summary>
   private const Int32 indentSize = 2;

   //---[ Extern functions ]------------------------------
   [DllImport("impl")]
   [System.Security.SuppressUnmanagedCodeSecurity]
   public static extern unsafe void* malloc(System.UInt32 size);

   [DllImport("impl")]
   [System.Security.SuppressUnmanagedCodeSecurity]
   public static extern void mogCallbackCommandEvent(Int32 command);
   [DllImport("impl")]
   [System.Security.SuppressUnmanagedCodeSecurity]
   [return:MarshalAs(UnmanagedType.U1)]
   public static extern bool mogCallbackCommandProcess(Int32 command);
   [DllImport("impl")]
   [System.Security.SuppressUnmanagedCodeSecurity]
   public static extern unsafe Int32 mogCallbackDialogInit(sbyte* title, sbyte* message, sbyte* button);
   [DllImport("impl")]
   [System.Security.SuppressUnmanagedCodeSecurity]
   public static extern unsafe void mogCallbackDialogUpdate(Int32 id, Int32 percent, sbyte* description);
   [DllImport("impl")]
   [System.Security.SuppressUnmanagedCodeSecurity]
   [return:MarshalAs(UnmanagedType.U1)]
   public static extern bool mogCallbackDialogProcess(Int32 id);
   [DllImport("impl")]
   [System.Security.SuppressUnmanagedCodeSecurity]
   public static extern Int32 mogCallbackModalDialogProcess(Int32 id);
   [DllImport("impl")]
   [System.Security.SuppressUnmanagedCodeSecurity]
   public static extern void mogCallbackDialogKill(Int32 id);
   [DllImport("impl")]
   [System.Security.SuppressUnmanagedCodeSecurity]
   public static extern unsafe Int32 o(void* p0, System.UInt32 p1, void* p2);

   //---[ String functions ]------------------------------
   public static void debug(String Str)
   {
      // Logs the message without changing the nesting level.
      Str.PadLeft(indent);
      MOG_REPORT.ReportLog(Str);
   }
   
   public static void debugStart(String Str)
   {
      // Raises the nesting level before logging; pair each call with debugEnd so the level returns
      // to where it was.
      indent = indent + indentSize;
      Str.PadLeft(indent);
      MOG_REPORT.ReportLog(Str);
   }

   public static void debugEnd()
   {
      // No lower bound is checked, so an unmatched call leaves indent below its starting value.
      indent = indent - indentSize;
   }
   /// <summary>
   /// Copies a managed string into a new native buffer from malloc. The caller receives that
   /// buffer. For example, "ab" gives three bytes: 'a', 'b', 0.
   /// </summary>
   public static unsafe SByte* StringToCharPtr(String str)
   {
      Int32 i = 0;
      CharEnumerator iter;
      // The extra byte holds the terminating zero written after the loop.
      SByte* charArray = (SByte*)malloc((uint)str.Length + 1);
      iter = str.GetEnumerator();

      // Each UTF-16 character is narrowed to a single byte, one byte per character.
      while (iter.MoveNext())
      {
         *(charArray + i) = (SByte)iter.Current;
         ++i;
      }
      *(charArray + i) = 0;
      return charArray;
  }

   /// <summary>
   /// Same conversion as StringToCharPtr, so the caller receives a fresh native buffer.
   /// </summary>
   public static unsafe SByte* ToMOGstring(String inStr)
   {
      return StringToCharPtr(inStr);
   }

   /// <summary>
   /// Reads bytes up to the first zero and builds a managed string from them; the reverse of
   /// ToMOGstring.
   /// </summary>
   public static unsafe String FromMOGstring(SByte* inString)
   {
      String Str = new String(inString);
      if (Str == null) Str = "";
      return Str;
   }

   //---[ Command functions]-------------------------------------
   public static Int32 commandToInt(MOG_Command command)
   {
      // A missing command gets MAX_AVAILABLE, which native code can tell apart from NONE.
      if (command == null)
      {
         return (Int32)EnumCallbackCommand.MAX_AVAILABLE;
      }

      // A listed type that returns maps to the same-named callback value. Types that only break,
      // and any type not listed, fall through to NONE. For example, BLESS_RESULTS breaks and
      // yields NONE.
      switch (command.GetCommandType())
      {
      case MOG_COMMAND.AUTH:
         return (Int32)EnumCallbackCommand.AUTH;
      case MOG_COMMAND.BLESS:
         return (Int32)EnumCallbackCommand.BLESS;
      case MOG_COMMAND.BRANCH:
         return (Int32)EnumCallbackCommand.BRANCH;
      case MOG_COMMAND.CHECKOUT:
         return (Int32)EnumCallbackCommand.CHECKOUT;
      case MOG_COMMAND.COPY:
         return (Int32)EnumCallbackCommand.COPY;
      case MOG_COMMAND.CURRENT_BRANCH:
         return (Int32)EnumCallbackCommand.CURRENT_BRANCH;
      case MOG_COMMAND.CURRENT_BRANCH_LOCATION:
         return (Int32)EnumCallbackCommand.CURRENT_BRANCH_LOCATION;
      case MOG_COMMAND.GET_ASSET_BRANCH_STATUS:
         return (Int32)EnumCallbackCommand.GET_ASSET_BRANCH_STATUS;
      case MOG_COMMAND.CHECKOUT_ASSET_BRANCH:
         return (Int32)EnumCallbackCommand.CHECKOUT_ASSET_BRANCH;
      case MOG_COMMAND.CHECK_IN_ASSET_BRANCH:
         return (Int32)EnumCallbackCommand.CHECK_IN_ASSET_BRANCH;
      case MOG_COMMAND.GET_SLAVE_BRANCH:
         return (Int32)EnumCallbackCommand.GET_SLAVE_BRANCH;
      case MOG_COMMAND.CHECK_SLAVE_ASSET_BACK_INTO_BRANCH:
         return (Int32)EnumCallbackCommand.CHECK_SLAVE_ASSET_BACK_INTO_BRANCH;
      case MOG_COMMAND.MESSAGE_BRANCH:
         return (Int32)EnumCallbackCommand.MESSAGE_BRANCH;
      case MOG_COMMAND.MESSAGE_BRANCH_LOCATION:
         return (Int32)EnumCallbackCommand.MESSAGE_BRANCH_LOCATION;
      case MOG_COMMAND.BRANCH_REPORT:
         return (Int32)EnumCallbackCommand.BRANCH_REPORT;
      case MOG_COMMAND.BLESS_RESULTS:
         break;
      case MOG_COMMAND.REPORT:
         return (Int32)EnumCallbackCommand.REPORT;
      case MOG_COMMAND.CREATE_REVISION:
         return (Int32)EnumCallbackCommand.CREATE_REVISION;
      case MOG_COMMAND.CREATE_VERSION:
         return (Int32)EnumCallbackCommand.CREATE_VERSION;
      case MOG_COMMAND.DEPEND:
         return (Int32)EnumCallbackCommand.DEPEND;
      case MOG_COMMAND.DEPENDENTS:
         break;
      case MOG_COMMAND.DISCONNECT:
         break;
      case MOG_COMMAND.EMPTY:
         break;
      case MOG_COMMAND.GET_FILE:
         return (Int32)EnumCallbackCommand.GET_FILE;
      case MOG_COMMAND.GET_REVISION:
         return (Int32)EnumCallbackCommand.GET_REVISION;
      case MOG_COMMAND.GET_LOCATION:
         return (Int32)EnumCallbackCommand.GET_LOCATION;
      case MOG_COMMAND.GET_PROPERTIES_FILE:
         return (Int32)EnumCallbackCommand.GET_PROPERTIES_FILE;
      case MOG_COMMAND.GET_VERSION:
         return (Int32)EnumCallbackCommand.GET_VERSION;
      case MOG_COMMAND.INFO:
         return (Int32)EnumCallbackCommand.INFO;
      case MOG_COMMAND.INFO_ASSET:
         break;
      case MOG_COMMAND.INFO_EXISTS:
         break;
      case MOG_COMMAND.INFO_IS_MEMBER_OF:
         break;
      case MOG_COMMAND.INFO_PROPERTY:
         break;
      case MOG_COMMAND.INFO_REVISION:
         break;
      case MOG_COMMAND.INFO_USER:
         break;
      case MOG_COMMAND.INFO_VERSION:
         break;
      case MOG_COMMAND.LABEL:
         break;
      case MOG_COMMAND.LIST:
         break;
      case MOG_COMMAND.LIST_USER:
         break;
      case MOG_COMMAND.LIST_USER_STATUS:
         break;
      case MOG_COMMAND.LOG:
         return (Int32)EnumCallbackCommand.LOG;
      case MOG_COMMAND.READY:
         break;
      case MOG_COMMAND.REFERENCES:
         break;
      case MOG_COMMAND.RESET:
         break;
      case MOG_COMMAND.RESET_OVERRIDE:
         break;
      case MOG_COMMAND.RESOLVE:
         return (Int32)EnumCallbackCommand.RESOLVE;
      case MOG_COMMAND.SET_COMMENT:
         return (Int32)EnumCallbackCommand.SET_COMMENT;
      case MOG_COMMAND.SET_PROPERTY:
         return (Int32)EnumCallbackCommand.SET_PROPERTY;
      case MOG_COMMAND.STORAGE:
         return (Int32)EnumCallbackCommand.STORAGE;
     
      }

      return (Int32)EnumCallbackCommand.NONE;
   }

   public static void mogInitCallbacks()
   {
      // The delegates all bind to the single CallbackDummy instance, so each MOG callback reaches
      // the matching Module native function.
      MOG_Dll_Global.Callbacks = new MOG_Callbacks();
      MOG_Dll_Global.CallbackDummy = new MOG_Dll_CallbackMethods();

      MOG_Dll_Global.Callbacks.mCommandEvent = new MOG_CallbackCommandEvent(MOG_Dll_Global.CallbackDummy.CallbackCommandEvent);
      MOG_Dll_Global.Callbacks.mCommandProcess = new MOG_CallbackCommandProcess(MOG_Dll_Global.CallbackDummy.CallbackCommandProcess);
      MOG_Dll_Global.Callbacks.mDialogInit = new MOG_CallbackDialogInit(MOG_Dll_Global.CallbackDummy.CallbackDialogInit);
      MOG_Dll_Global.Callbacks.mDialogUpdate = new MOG_CallbackDialogUpdate(MOG_Dll_Global.CallbackDummy.CallbackDialogUpdate);
      MOG_Dll_Global.Callbacks.mDialogProcess = new MOG_CallbackDialogProcess(MOG_Dll_Global.CallbackDummy.CallbackDialogProcess);
      MOG_Dll_Global.Callbacks.mDialogKill = new MOG_CallbackDialogKill(MOG_Dll_Global.CallbackDummy.CallbackDialogKill);
      MOG_Dll_Global.Callbacks.mModalDialogProcess = new MOG_CallbackModalDialogProcess(MOG_Dll_Global.CallbackDummy.CallbackModalDialogProcess);

      // Requires Base to be set; registering with the command manager is what routes its events to
      // native code.
      MOG_Dll_Global.Base.GetCommandManager().SetCallbacks(MOG_Dll_Global.Callbacks);
   }

   public static void mogProcess()
   {
      // Runs one processing pass of the base; a no-op when no session exists.
      if (MOG_Dll_Global.Base != null)
      {
         MOG_Dll_Global.Base.Process();
      }
   }

   /// <summary>
   /// Reuses an existing connection and only calls ConnectToServer(0) when not yet connected;
   /// returns false when no session exists.
   /// </summary>
   [return: MarshalAs(UnmanagedType.U1)]
   public static bool mogConnect()
   {
      bool connected = false;

      if (MOG_Dll_Global.Base != null)
      {
         connected = MOG_Dll_Global.Base.GetCommandManager().GetClientNetwork().Connected();
         if (!connected)
         {
            connected = MOG_Dll_Global.Base.GetCommandManager().GetClientNetwork().ConnectToServer(0);
         }
      }
      return connected;
   }

   /// <summary>
   /// Starts a fresh session, closing any existing one first. Returns whether InitializeEditor
   /// succeeded.
   /// </summary>
   [return: MarshalAs(UnmanagedType.U1)]
   public static unsafe bool mogInitialize(SByte* inConfigFileName, [MarshalAs(UnmanagedType.U1)] bool bSilent)
   {
      String ConfigFile;
      bool connected;
      String osStr = "mogInitialize";
      indent += indentSize;
      osStr.PadLeft(indent);
      MOG_REPORT.ReportLog(osStr);
      // When bSilent is set, the SILENT mode call below replaces LOGFILE_ONLY.
      MOG_REPORT.SetMode(MOG_REPORT_MODE_TYPE.LOGFILE_ONLY);
      if (bSilent)
      {
         MOG_REPORT.SetMode(MOG_REPORT_MODE_TYPE.SILENT);
      }
      
      //always clean base before you start.
      if (MOG_Dll_Global.Base != null)
      {
         mogClose();
      }

      MOG_Dll_Global.Base = new MOG.BASE();

      ConfigFile = new String(inConfigFileName);
     
      if (ConfigFile == null) ConfigFile = "";
      
      String FullConfig = ConfigFile;
      // An empty name selects a fixed default configuration path.
      if (ConfigFile.Length == 0)
      {
         FullConfig = "M:\\MOG\\Tools\\Mog.ini";
      }

      osStr = "ConfigFile = " + FullConfig;
      osStr.PadLeft(indent);
      MOG_REPORT.ReportLog(osStr);
      // The nesting level is restored here, before editor initialization starts.
      indent -= indentSize;

      connected = MOG_Dll_Global.Base.InitializeEditor(FullConfig);
      if (connected)
      {
         // Callbacks are installed before the first Process call so that events raised during that
         // pass already reach native code.
         mogInitCallbacks();
         if (MOG_Dll_Global.Base != null)
         {
            MOG_Dll_Global.Base.Process();
         }
      }
      else
      {
         // Failure tears the session down, leaving Base null so later mogProcess and mogConnect
         // calls do nothing.
         mogClose();   
      }
      return connected;
   }

   public static void mogClose()
   {
      String osStr = "mogClose";

      indent += indentSize;
      osStr.PadLeft(indent);
      MOG_REPORT.ReportLog(osStr);

      // Clears everything in dependency order. Filenames and the asset controller go first, then
      // callbacks, then the base that the controller was built on.
      MOG_Dll_Global.SourceFilename = null;
      MOG_Dll_Global.TargetFilename = null;

      if (MOG_Dll_Global.AssetController != null)
      {
         MOG_Dll_Global.AssetController.Close();
         MOG_Dll_Global.AssetController = null;
      }
      if (MOG_Dll_Global.Callbacks != null)
      {
         MOG_Dll_Global.Callbacks = null;
      }
      if (MOG_Dll_Global.Base != null)
      {
         // Shutdown(true) stops the base before the reference is dropped; a later mogInitialize
         // builds a new one.
         MOG_Dll_Global.Base.Shutdown(true);
         MOG_Dll_Global.Base = null;
      }

      indent -= indentSize;

   }
   /// <summary>
   /// Opens one asset as the current asset, replacing any asset already open. Returns false when
   /// the target name cannot be built.
   /// </summary>
   [return: MarshalAs(UnmanagedType.U1)]
   public static unsafe bool mogAssetOpen(SByte* inAssetName, SByte* defaultNames)
   {
      String AssetName, DefaultName, OutStr;
      String osStr = "mogAssetOpen";
      indent += indentSize;
      osStr.PadLeft(indent);
      MOG_REPORT.ReportLog(osStr);

      if (MOG_Dll_Global.AssetController != null)
      {
         mogAssetClose();
      }

      AssetName = new String(inAssetName);
      if (AssetName == null) AssetName = "";
      MOG_Dll_Global.SourceFilename = new MOG_Filename(AssetName);
      MOG_Dll_Global.TargetFilename = new MOG_Filename(AssetName);

      // Only this filename type has its target name rebuilt from the supplied default names; other
      // types use the name as given.
      if (MOG_Dll_Global.TargetFilename.GetType() == MOG_FILENAME_TYPE.MAYA_ASSET_EXPLORED_LOCAL)
      {
         DefaultName = new String(defaultNames);
         if (DefaultName == null) DefaultName = "";
         if (MOG_Dll_Global.TargetFilename.ConstructAssetName(MOG_Dll_Global.Base, AssetName, DefaultName) == false)
         {
            // Returns without creating a controller. SourceFilename stays set until the next
            // close.
            MOG_Dll_Global.TargetFilename = null;
            return false;
         }
      }

      // The controller receives the shared Base, so an asset is expected to be opened only after a
      // successful mogInitialize.
      MOG_Dll_Global.AssetController = new MOG_ControllerAsset(MOG_Dll_Global.Base, MOG_Dll_Global.SourceFilename, MOG_Dll_Global.TargetFilename);
   
      OutStr = "Made new controller for " + AssetName;
      OutStr.PadLeft(indent);
      MOG_REPORT.ReportLog(OutStr);

      indent -= indentSize;

      // Once the constructor returns, this is true.
      return(MOG_Dll_Global.AssetController != null);
   }
   /// <summary>
   /// Returns true when nothing was open; otherwise returns the result of the controller's Close.
   /// The filenames are cleared in both cases.
   /// </summary>
   [return: MarshalAs(UnmanagedType.U1)]
   public static bool mogAssetClose()
   {
      bool success;

      String osStr = "mogAssetClose";
      indent += indentSize;
      osStr.PadLeft(indent);
      MOG_REPORT.ReportLog(osStr);

      success = true;
      if (MOG_Dll_Global.AssetController != null)
      {
         success = MOG_Dll_Global.AssetController.Close();
         MOG_Dll_Global.AssetController = null;
      }

      MOG_Dll_Global.SourceFilename = null;
      MOG_Dll_Global.TargetFilename = null;

      indent -= indentSize;

      return (success);
   }

   /// <summary>
   /// Blesses the open asset with the given comment and returns the result of Bless. Returns false
   /// when no asset is open.
   /// </summary>
   [return: MarshalAs(UnmanagedType.U1)]
   public static unsafe bool mogAssetBless(SByte* Comment, [MarshalAs(UnmanagedType.U1)] bool bOnlyUseMySlaves)
   {
      String osStr = "mogAssetBless";
      indent += indentSize;
      osStr.PadLeft(indent);
      MOG_REPORT.ReportLog(osStr);

      if (MOG_Dll_Global.AssetController != null)
      {
         return MOG_Dll_Global.AssetController.Bless(new String(Comment), bOnlyUseMySlaves);
      }
      indent -= indentSize;
      return false;
   }

   /// <summary>
   /// Writes one property of the open asset, using an empty string in place of any missing
   /// argument. Returns false when no asset is open.
   /// </summary>
   [return: MarshalAs(UnmanagedType.U1)]
   public static unsafe bool mogAssetSetProperty(SByte* inSection, SByte* inKey, SByte* inValue)
   {
      String Val, Key, Section;
      String osStr = "mogAssetSetProperty";
      indent += indentSize;
      osStr.PadLeft(indent);
      MOG_REPORT.ReportLog(osStr);

      if (MOG_Dll_Global.AssetController == null) return false;

      Section = new String(inSection);
      if (Section == null) Section = "";
      Key = new String(inKey);
      if (Key == null) Key = "";
      Val = new String(inValue);
      if (Val == null) Val = "";

      MOG_Ini PropsFile = MOG_Dll_Global.AssetController.GetPropertiesFile();
      indent -= indentSize;
      // A PutString result above zero counts as success.
      return (PropsFile.PutString(Section, Key, Val) > 0);
   }
   //-----------------------------------------------------
}

/// <summary>
/// Adapts MOG callback signatures to the native functions. Commands are turned into integers by
/// commandToInt, and strings are copied into native buffers.
/// </summary>
internal class MOG_Dll_CallbackMethods
{
   public void CallbackCommandEvent(MOG_Command command)
   {
      // Native code receives only the mapped command value, not the command object.
      Module.mogCallbackCommandEvent(Module.commandToInt(command));
   }

   [return: MarshalAs(UnmanagedType.U1)]
   public bool CallbackCommandProcess(MOG_Command command)
   {
      return Module.mogCallbackCommandProcess(Module.commandToInt(command));
   }

   public unsafe Int32 CallbackDialogInit(String inTitle, String inMessage, String inButton)
   {
      // Each call allocates three new native buffers, one per string, and passes them to native
      // code.
      return Module.mogCallbackDialogInit(Module.StringToCharPtr(inTitle), Module.StringToCharPtr(inMessage), Module.StringToCharPtr(inButton));
   }

   public unsafe void CallbackDialogUpdate(Int32 id, Int32 percent, String description)
   {
      // The description is copied into a new native buffer on every progress update.
      Module.mogCallbackDialogUpdate(id, percent, Module.StringToCharPtr(description));
   }

   [return: MarshalAs(UnmanagedType.U1)]
   public bool CallbackDialogProcess(Int32 id)
   {
      return Module.mogCallbackDialogProcess(id);
   }

   public Int32 CallbackModalDialogProcess(Int32 id)
   {
      return Module.mogCallbackModalDialogProcess(id);
   }

   public void CallbackDialogKill(Int32 id)
   {
      Module.mogCallbackDialogKill(id);
   }
}
