// The 3ds Max plug-in's part: calls Module's jobs in the plug-in's order and prints each result.
// example <config> <asset> <default names> <section> <key> <value> <comment>
using System;
using System.Threading;
using static Module;

internal class Example
{
   static unsafe void Main(String[] args)
   {
      // args[0] to args[6] follow the usage line above; the steps run in the plug-in's order, each
      // needing the one before.
      Console.WriteLine("mogInitialize " + mogInitialize(ToMOGstring(args[0]), false));
      Console.WriteLine("mogConnect " + mogConnect());
      Console.WriteLine("mogAssetOpen " + mogAssetOpen(ToMOGstring(args[1]), ToMOGstring(args[2])));
      Console.WriteLine("mogAssetSetProperty " + mogAssetSetProperty(ToMOGstring(args[3]), ToMOGstring(args[4]), ToMOGstring(args[5])));
      Console.WriteLine("mogAssetBless " + mogAssetBless(ToMOGstring(args[6]), false));
      // Five passes 100 ms apart let the server's replies to the bless arrive before the asset
      // closes.
      for (Int32 i = 0; i < 5; i++)
      {
         Thread.Sleep(100);
         mogProcess();
      }
      Console.WriteLine("mogAssetClose " + mogAssetClose());
      mogClose();
      Console.WriteLine("mogClose");
   }
}
