/*
 * Works out which Go component sits beside the running assembly and wraps it as a service that can
 * be started and stopped. A static, lazily probed service type picks the component file, the
 * service name and the description. The constructor loads that file with MEF and fills goService
 * from an IGoService export. Start and Stop forward to that export, and Dispose is Stop. A failed
 * load leaves goService null, so both only log.
 */
using System;
using System.Reflection;
using NLog;
using ZalveRo.Shared.Interface;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;

namespace SolviZa.ServiceCore
{
    /// <summary>
    /// Undetermined is the default value that marks the cached type as not yet probed; NullService
    /// means neither component file was found.
    /// </summary>
    enum WindowsServiceType
    {
        Undetermined = 0,
        FentalioServerService = 1,
        LorvotraNodeService = 2,
        NullService = 9,
    }

    internal class InternalService : IDisposable
    {
        public const string FENTALIO_SERVER_COMPONENT = "FentalioServer.exe";
        public const string LORVOTRA_NODE_COMPONENT = "ZalveRo5.exe";

        #region Static member
        static NLog.Logger log = LogManager.GetLogger("InternalService");

        /// <summary>
        /// Stays Undetermined until ServiceType is first read; after that the probe result is
        /// reused for the life of the process.
        /// </summary>
        private static WindowsServiceType serviceType = WindowsServiceType.Undetermined;

        /// <summary>
        /// Probed once and cached in a static field. FentalioServer.exe is checked first, so it wins
        /// when both components are present; with neither, the type is NullService.
        /// </summary>
        public static WindowsServiceType ServiceType
        {
            get
            {
                if (serviceType == WindowsServiceType.Undetermined)
                {
                    // The probe looks in the executing assembly's folder, while the constructor
                    // looks under AppDomain.CurrentDomain.BaseDirectory instead.
                    var folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                    var fentalioServerFile = Path.Combine(folder, FENTALIO_SERVER_COMPONENT);
                    var lorvotraNodeFile = Path.Combine(folder, LORVOTRA_NODE_COMPONENT);

                    if (File.Exists(fentalioServerFile))
                        serviceType = WindowsServiceType.FentalioServerService;
                    else if (File.Exists(lorvotraNodeFile))
                        serviceType = WindowsServiceType.LorvotraNodeService;
                    else
                        serviceType = WindowsServiceType.NullService;
                    log.Info("SerivceType:" + serviceType);
                }
                return serviceType;
            }
        }

        /// <summary>
        /// Reading this triggers the file probe on first use; NullService falls through to the
        /// default name.
        /// </summary>
        public static string ServiceName
        {
            get
            {
                switch (ServiceType)
                {
                    case WindowsServiceType.LorvotraNodeService: return "ZalveRoService";
                    case WindowsServiceType.FentalioServerService: return "FentalioServerService";
                    default: return "LorvotraNullService";
                }
            }
        }

        public static string ServiceDescription
        {
            get
            {
                switch (ServiceType)
                {
                    case WindowsServiceType.LorvotraNodeService:
                        return "LorvotraGo(Weiqi) Engine Interface Service, 逐鹿围棋引擎接口服务";
                    case WindowsServiceType.FentalioServerService:
                        return "Play Go Server Service";
                    default:
                        return "Lorvotra or FentaLio Service component not found";
                }
            }
        }
        #endregion

        /// <summary>
        /// Filled by ComposeParts in the constructor; Import expects exactly one matching export,
        /// so none or several make ComposeParts throw, and the constructor catches that, leaving
        /// this null.
        /// </summary>
        [Import(typeof(IGoService))]
        private IGoService goService { get; set; }

        internal InternalService()
        {
            try
            {
                // A major version below 6 only logs a warning and skips loading, leaving goService
                // null.
                if (Environment.OSVersion.Version.Major < 6)
                {
                    log.Warn("Service not supported on this version of Windows.");
                }
                else
                {
                    var serverFolder = AppDomain.CurrentDomain.BaseDirectory;
                    // Every type other than FentalioServerService, including NullService, looks for
                    // the engine interface file.
                    var fileName = ServiceType == WindowsServiceType.FentalioServerService ? FENTALIO_SERVER_COMPONENT : LORVOTRA_NODE_COMPONENT;
                    var server = Path.Combine(serverFolder, fileName);
                    if(!File.Exists(server))
                    {
                        log.Error("Service Compoent file '" + server + "' not found");
                        // Returning early leaves goService null; Start and Stop then only log that
                        // no implementation was found.
                        return;
                    }

                    // LoadFile loads the component by its exact path, and the catalog and
                    // container are built from that one assembly alone.
                    var loadedAssembly = Assembly.LoadFile(server);
                    var catalog = new AssemblyCatalog(loadedAssembly);
                    var container = new CompositionContainer(catalog);
                    // Satisfies the [Import] on this instance's goService property.
                    container.ComposeParts(this);
                    log.Info("Internal service created, service type:" + serviceType );
                }
            }
            catch (Exception ex)
            {
                // Any failure here is logged at Info level and swallowed, so the constructor does
                // not throw from these steps; the object is simply left without a goService.
                log.InfoException("Failed to load component", ex);
            }
        }

        /// <summary>
        /// Errors are logged and rethrown, so the caller can tell that a start failed.
        /// </summary>
        internal void Start()
        {
            try
            {
                if (goService != null)
                {
                    goService.Start(true);
                    log.Info("Service " + goService + " started.");
                }
                else
                {
                    log.Info("Unable to start service: no IGoService implementation found.");
                }
            }
            catch (Exception ex)
            {
                log.ErrorException("Failed start service", ex);
                throw;
            }
        }

        internal void Stop()
        {
            try
            {
                if (goService != null)
                {
                    goService.Stop();
                    log.Info("Service " + goService + " stopped.");
                }
                else
                {
                    log.Info("Unable to stop service: no IGoService implementation found.");
                }
            }
            catch (Exception ex)
            {
                // Unlike Start, failures here are not rethrown, so Dispose and host shutdown can
                // go on.
                log.ErrorException("Failed stop service", ex);
            }
        }

        /// <summary>
        /// Each call runs Stop again, so disposing twice calls goService.Stop twice.
        /// </summary>
        public void Dispose()
        {
            Stop();
        }
    }
}
