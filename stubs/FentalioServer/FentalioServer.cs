// Stand-in for FentalioServer.exe, the Go server component that SolviZa hosts (a game's server,
// not rebuilt here). It exports the IGoService that SolviZa imports through MEF and only logs its
// start and stop, so the FentalioServerService path of SolviZa runs.
using System;
using System.ComponentModel.Composition;
using NLog;
using ZalveRo.Shared.Interface;

namespace FentalioServer
{
    [Export(typeof(IGoService))]
    public class FentalioGoService : IGoService
    {
        private static readonly Logger log = LogManager.GetLogger("FentalioServer");

        public bool Running { get; private set; }

        public void Start(bool asService)
        {
            Running = true;
            log.Info("FentalioServer stand-in started, asService: " + asService);
        }

        public void Stop()
        {
            Running = false;
            log.Info("FentalioServer stand-in stopped");
        }

        public override string ToString()
        {
            return "FentalioServer (stand-in)";
        }

        internal static void Main()
        {
            var service = new FentalioGoService();
            service.Start(false);
            Console.WriteLine("FentalioServer stand-in running; press Enter to stop.");
            Console.ReadLine();
            service.Stop();
        }
    }
}
