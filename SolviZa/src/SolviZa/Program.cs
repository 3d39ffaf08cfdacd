/*
 * Runs the service in one of two ways: with a debugger attached it drives an InternalService
 * directly from the console until a line is entered; otherwise it hands a SolviZa instance to the
 * service control manager through ServiceBase.Run.
 */
using System;
using System.ServiceProcess;

using SolviZa.ServiceCore;

namespace SolviZa
{
    internal static class Program
    {
        static void Main()
        {
            if (System.Diagnostics.Debugger.IsAttached)
            {
                using (var service = new InternalService())
                {
                    service.Start();
                    Console.ReadLine();
                    service.Stop();
                }
            }
            else
            {
                var ServicesToRun = new ServiceBase[]
                      {
                      new SolviZa()
                      };
                ServiceBase.Run(ServicesToRun);
            }
        }
    }
}
