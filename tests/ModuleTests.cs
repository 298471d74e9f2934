using System;
using System.IO;
using static Module;
using MOG.COMMAND;
using MOG.INI;
using MOG.NETWORK;
using Xunit;

// The jobs, through Module as the 3ds Max plug-in calls it
public unsafe class ModuleTests : MOG_ServerTest
{
   [Fact]
   public void InitializeConnectAgainAndClose()
   {
      Assert.True(mogInitialize(ToMOGstring(mConfig), false));
      MOG_ClientNetwork network = MOG_Dll_Global.Base.GetCommandManager().GetClientNetwork();
      network.SendCommand(new MOG_Command(MOG_COMMAND.DISCONNECT, "", ""));
      Until(() => !network.Connected(), mogProcess);
      Assert.False(network.Connected());
      // A fresh connection succeeds after the server dropped the first.
      Assert.True(mogConnect());
      mogClose();
      // The first line is the hand-sent DISCONNECT; the second comes from mogClose on the new
      // socket.
      Assert.Equal("DISCONNECT||", NextCommand());
      Assert.Equal("DISCONNECT||", NextCommand());
      Assert.False(mogConnect());

      Assert.False(mogInitialize(ToMOGstring(mConfig + ".missing"), false));
      // A failed initialize leaves no BASE behind.
      Assert.Null(MOG_Dll_Global.Base);
   }

   [Fact]
   public void ProcessHandsTheBlessThatThePlugInAskedForBack()
   {
      String output = Start("example.dll", mConfig, mLocal, "Art~Props", "Info", "Author", "me", "First bless").StandardOutput.ReadToEnd();
      // The bless dialog, numbered 1, must be killed before mogAssetBless prints True, then the
      // echoed BLESS is offered and announced under plug-in number 2.
      Assert.Matches(@"DialogInit 1 Bless: Blessing Art~Models~Hero.max \[Cancel\]\n(Dialog.*\n)*DialogKill 1\nmogAssetBless True\nCommandProcess 2\nCommandEvent 2\n", output);
      Assert.Equal("BLESS|Art~Models~Hero.max|First bless|OnlyUseMySlaves=False", NextCommand());
      String asset = Path.Combine(mFolder, "repository", "Art~Models~Hero.max");
      Assert.Equal("Hero mesh", File.ReadAllText(Path.Combine(asset, "Hero.max")));
      Assert.Equal("me", new MOG_Ini(Path.Combine(asset, "Properties.info")).GetString("Info", "Author"));
   }

   [Fact]
   public void OpenAndSetAProperty()
   {
      mogInitialize(ToMOGstring(mConfig), false);
      // With no asset open, setting a property fails.
      Assert.False(mogAssetSetProperty(ToMOGstring("Info"), ToMOGstring("Author"), ToMOGstring("me")));
      Assert.True(mogAssetOpen(ToMOGstring("Art~Models~Hero.max"), ToMOGstring("")));
      Assert.False(mogAssetSetProperty(ToMOGstring("Info"), ToMOGstring(""), ToMOGstring("me")));
      // A path outside the workspace takes its classification from the default names.
      Assert.True(mogAssetOpen(ToMOGstring(mFolder + "/Hero.max"), ToMOGstring("Art~Props")));
      Assert.Equal("Art~Props~Hero.max", MOG_Dll_Global.TargetFilename.GetFilename());
      // Without default names the open fails and clears the asset controller.
      Assert.False(mogAssetOpen(ToMOGstring(mFolder + "/Hero.max"), ToMOGstring("")));
      Assert.Null(MOG_Dll_Global.AssetController);
      mogClose();
   }

   [Fact]
   public void BlessFailsWhenTheServerIsGone()
   {
      mogInitialize(ToMOGstring(mConfig), false);
      mogAssetOpen(ToMOGstring("Art~Models~Hero.max"), ToMOGstring(""));
      mServer.Kill();
      mServer.WaitForExit();
      // With the server gone the send fails, so the bless returns false.
      Assert.False(mogAssetBless(ToMOGstring("First bless"), true));
      mogClose();
   }

   [Fact]
   public void CommandToIntHasNoNumberForNullOrAnUnmappedCommand()
   {
      Assert.Equal(31, commandToInt(null));
      Assert.Equal(0, commandToInt(new MOG_Command(MOG_COMMAND.DISCONNECT, "", "")));
   }

   [Fact]
   public void LogGoesToMOGlogUnlessSilentAndStringsPassBothWays()
   {
      String log = Path.Combine(Path.GetTempPath(), "MOG.log");
      String line = "logged " + Guid.NewGuid();
      mogInitialize(ToMOGstring("missing.ini"), false);
      debug(line);
      // Passing true makes logging silent, so the second line must never reach MOG.log.
      mogInitialize(ToMOGstring("missing.ini"), true);
      debug(line + " silent");
      Assert.Contains(line + "\n", File.ReadAllText(log));
      Assert.DoesNotContain(line + " silent", File.ReadAllText(log));
      // A string passed through ToMOGstring and back through FromMOGstring comes out unchanged.
      Assert.Equal(line, FromMOGstring(ToMOGstring(line)));
   }
}
