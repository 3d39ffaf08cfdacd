/*
 * Supplies product monitoring data read from renbeRoConfig, and stores the registration ID it
 * receives back.
 */
using Dalrarel.Tools;

namespace Dalrarel.renbeRo.Core
{
  internal class renbeRoMonitor : ProductMonitor
  {
    internal renbeRoMonitor()
    { 
    }

    protected override void OnGetMonitorInformation(out MonitorInformation monitorInfo, ref bool cancelAll)
    {
      monitorInfo = new MonitorInformation();
      //不用重复生成iXareConfig
      using (renbeRoConfig iConfig = new renbeRoConfig())
      {
        // With fewer than 10 recorded starts, cancelAll is set and monitorInfo stays as freshly
        // created.
        if (iConfig.StartCount < 10)
        {
          cancelAll = true;
          return;
        }
        // RegisterProduct is true only when the config already holds a positive RegisterID.
        monitorInfo.RegisterProduct = iConfig.RegisterID > 0;
        // 20 * 60 gives a delay of 1200 seconds.
        monitorInfo.RegisterDelaySeconds = 20 * 60;
        monitorInfo.RegisterRetryTimes = 2;
        monitorInfo.ReportActive = false;
        monitorInfo.ProductID = "renbeRo";
        monitorInfo.InstanceID = iConfig.InstanceID;
        monitorInfo.PeerName = iConfig.PeerName;
        monitorInfo.CustomName = iConfig.CustomName;
        monitorInfo.CustomInformation = string.Empty;
        //监控IP使用UDP，目前还没有做TCP
        monitorInfo.ServiceIPPort = "?" + iConfig.UDPPort;
      }
    }

    protected override void OnRegistered(int registerID)
    {
      using (renbeRoConfig iConfig = new renbeRoConfig())
      {
        // The ID is stored through a fresh config object that is disposed at the end of the using
        // block.
        iConfig.RegisterID = registerID;
      }
    }

    public override void Dispose()
    {
      base.Dispose();
    }
  }
}
