using System;
using MOG;
using MOG.COMMAND;
using MOG.CONTROLLER.CONTROLLERASSET;
using MOG.FILENAME;
using Xunit;

// The MOG library's rules that the jobs rest on, with a host that refuses or cancels
public class LibraryTests : MOG_ServerTest
{
   [Fact]
   public void ARefusedCommandStaysQueuedForTheNextProcess()
   {
      BASE mog = new BASE();
      mog.InitializeEditor(mConfig);
      Int32 offered = 0;
      Int32 announced = 0;
      MOG_Callbacks callbacks = new MOG_Callbacks();
      // The first two offers are refused and the third accepted, so the one echoed command is
      // offered three times before it is announced.
      callbacks.mCommandProcess = command => ++offered > 2;
      callbacks.mCommandEvent = command => announced++;
      mog.GetCommandManager().SetCallbacks(callbacks);

      mog.GetCommandManager().GetClientNetwork().SendCommand(new MOG_Command(MOG_COMMAND.INFO, "Art~Models~Hero.max", ""));
      // Polls until the echoed INFO arrives and gets its first offer; the next Process gives the
      // second refusal.
      Until(() => offered > 0, mog.Process);
      mog.Process();
      Assert.Equal(0, announced);
      mog.Process();
      mog.Process();
      Assert.Equal(1, announced);
      Assert.Equal(3, offered);
      mog.Shutdown(true);
   }

   [Fact]
   public void ABlessTheUserCancelsSendsNothing()
   {
      BASE mog = new BASE();
      mog.InitializeEditor(mConfig);
      Int32 killed = 0;
      MOG_Callbacks callbacks = new MOG_Callbacks();
      callbacks.mDialogInit = (title, message, button) => 7;
      callbacks.mDialogUpdate = (id, percent, description) => { };
      callbacks.mDialogProcess = id => false;
      callbacks.mDialogKill = id => killed = id;
      mog.GetCommandManager().SetCallbacks(callbacks);

      MOG_Filename filename = new MOG_Filename("Art~Models~Hero.max");
      Assert.False(new MOG_ControllerAsset(mog, filename, filename).Bless("cancelled", false));
      Assert.Equal(7, killed);
      mog.Shutdown(true);
      // The server's first printed line is the DISCONNECT, so the cancelled bless sent no BLESS
      // line.
      Assert.Equal("DISCONNECT||", NextCommand());
   }
}
