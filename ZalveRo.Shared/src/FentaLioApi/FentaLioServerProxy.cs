using System;
using System.ServiceModel;
using ZalveRo.Shared.Mobi.FentalioService;

namespace ZalveRo.FentaLioApi
{
    /// <summary>
    /// The node's side of the FentaLio web service: asks once whether this client is supported,
    /// then fetches tasks and posts results under the client's version, ID and tag.
    /// </summary>
    public class FentaLioServerProxy
    {
        private const string SERVICE_URL = "http://service.fentalio.example/Api2015.asmx";

        private readonly string clientVersion;
        private readonly string clientID;
        private readonly string tag;
        private readonly bool asService;
        private readonly Api2015SoapClient client;
        private bool? isSupported;

        public FentaLioServerProxy(string clientVersion, string clientID, string tag, bool asService)
        {
            this.clientVersion = clientVersion;
            this.clientID = clientID;
            this.tag = tag;
            this.asService = asService;
            this.client = new Api2015SoapClient(new BasicHttpBinding(), new EndpointAddress(SERVICE_URL));
        }

        /// <summary>
        /// The server's answer to IsSupport, asked on first use; a failed call answers false and
        /// is asked again next time.
        /// </summary>
        public bool CanCallServer
        {
            get
            {
                if (!this.isSupported.HasValue)
                {
                    try
                    {
                        MSupportResponse response = this.client.IsSupport(this.clientVersion, this.clientID, this.tag);
                        this.isSupported = response != null && response.IsSupported;
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
                return this.isSupported.Value;
            }
        }

        /// <summary>
        /// A null request asks for this client's tasks.
        /// </summary>
        public MTaskResponse GetTasks(MTaskRequest request)
        {
            if (request == null)
            {
                request = new MTaskRequest()
                {
                    ClientVersion = this.clientVersion,
                    ClientID = this.clientID,
                    Tag = this.tag,
                    AsService = this.asService
                };
            }
            return this.client.GetTasks(request);
        }

        public void PostResult(MTaskResult result)
        {
            this.client.PostResults(this.clientID, new MTaskResult[] { result }, this.tag);
        }
    }
}
