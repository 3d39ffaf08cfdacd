/*
 * Hosts InternalService as a Windows service. The service name comes from the static component
 * probe when the instance is created. OnStart creates or reuses the InternalService and starts it,
 * while OnStop and Dispose release it and clear the field.
 */
namespace SolviZa
{
    using NLog;
    using System;
    using System.ServiceProcess;
    using global::SolviZa.ServiceCore;

    public class SolviZa : ServiceBase
    {
        private InternalService iService;
        private static Logger logger = LogManager.GetCurrentClassLogger();

        public SolviZa()
        {
            // Reading ServiceName here runs the component file probe, so the name is fixed when
            // this instance is created.
            base.ServiceName = InternalService.ServiceName;
        }

        protected override void Dispose(bool disposing)
        {
            // Stops through OnStop before base disposal; OnStop handles a null iService, so
            // disposing after a stop does nothing more.
            this.OnStop();
            base.Dispose(disposing);
        }

        /// <summary>
        /// An existing InternalService is reused; after a failure it is disposed and dropped so the
        /// next start builds a fresh one, and the failure goes on to the host as a failed start.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            try
            {
                logger.Info("Start Service");
                if (this.iService == null)
                {
                    this.iService = new InternalService();
                }
                this.iService.Start();
                logger.Info("Service started");
            }
            catch (Exception exception)
            {
                logger.Error<Exception>(exception);
                this.iService?.Dispose();
                this.iService = null;
                throw;
            }
        }

        protected override void OnStop()
        {
            try
            {
                try
                {
                    logger.Info("Stop Service");
                    if (this.iService != null)
                    {
                        this.iService.Dispose();
                    }
                    logger.Info("Serviced stopped");
                }
                catch (Exception exception)
                {
                    logger.Error<Exception>(exception);
                }
            }
            finally
            {
                // Cleared even if Dispose threw, so the next OnStart builds a new InternalService.
                this.iService = null;
            }
        }
    }
}
