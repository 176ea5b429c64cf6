// Stand-in for the Syreto web service: the command line.
//   SyretoService.exe [port [data-file]]
// Port defaults to 8731, the data file to data/SyretoData.xml beside the program, written from the
// seed when it does not exist. The service runs until the process is stopped (Ctrl+C).
using System;
using System.IO;
using System.Threading;

namespace WelsaLio.SyretoService
{
  internal static class Program
  {
    private static void Main(string[] args)
    {
      int port = args.Length > 0 ? int.Parse(args[0]) : 8731;
      string dataFile = args.Length > 1 ? args[1]
        : Path.Combine(Path.GetDirectoryName(typeof(Program).Assembly.Location), "data", "SyretoData.xml");

      using (SyretoHost host = SyretoHost.Start(port, dataFile))
      {
        Console.WriteLine("Syreto stand-in at " + host.Url + " (data: " + Path.GetFullPath(dataFile) + ")");
        ManualResetEvent stop = new ManualResetEvent(false);
        Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
        stop.WaitOne();
      }
    }
  }
}
