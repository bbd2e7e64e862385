// Part of the loopback stand-in for the remote session service (SELNEVO.RTA.API's server side):
// working replacement. Serves session files on 127.0.0.1 until Ctrl+C:
//   RTA.LoopbackService [--port N] <session file or folder>...
namespace RTA.LoopbackService
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Threading;

    public static class Program
    {
        public static int Main(string[] args)
        {
            var port = 0;
            var paths = new List<string>();
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length && int.TryParse(args[i + 1], NumberStyles.None, CultureInfo.InvariantCulture, out port))
                {
                    i++;
                }
                else
                {
                    paths.Add(args[i]);
                }
            }

            if (paths.Count == 0)
            {
                Console.Error.WriteLine("Usage: RTA.LoopbackService [--port N] <session file or folder>...");
                return 2;
            }

            using (var stop = new ManualResetEventSlim())
            using (var service = new LoopbackRtaService(SqlRaceSessionSource.ForPaths(paths)))
            {
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stop.Set();
                };
                Console.WriteLine(service.Start(port).AbsoluteUri);
                stop.Wait();
            }

            return 0;
        }
    }
}
