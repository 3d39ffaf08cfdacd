/*
 * Posts this peer's identity and ports to the swap server as form fields and turns the plain-text
 * reply into MPeer objects. The call blocks on the web request, and network errors reach the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using Dalrarel.renbeRo.Core;

namespace Dalrarel.Tools
{
    /// <summary>
    /// 中心交换服务器的客户端：报告本节点，取回其他在线节点
    /// 请求: POST {DATA_SWAP_SERVER_URL}{service}，表单字段为本节点的信息
    /// 回应: 每行一个节点 "InstanceID&amp;PeerName&amp;CustomName&amp;IP&amp;UDP&amp;TCP"(各字段URL编码)
    /// </summary>
    internal static class PeerSwapService
    {
        internal static List<MPeer> PeerSwap(MPeer me, string service)
        {
            NameValueCollection form = new NameValueCollection();
            form["InstanceID"] = me.InstanceID;
            form["MachineID"] = me.MachineID;
            form["ProductID"] = me.ProductID;
            form["Version"] = me.Version;
            form["PeerName"] = me.PeerName;
            form["CustomName"] = me.CustomName;
            // The ports are sent under the names UDP and TCP, the same order as the last two
            // fields of each reply line.
            form["UDP"] = me.ServicePort.ToString();
            form["TCP"] = me.ExtServicePort.ToString();

            string response;
            using (WebClient wc = new WebClient())
            {
                // UploadValues sends a form POST, and the reply bytes are decoded as UTF-8.
                response = Encoding.UTF8.GetString(wc.UploadValues(Constants.DATA_SWAP_SERVER_URL + service, form));
            }

            List<MPeer> peers = new List<MPeer>();
            // Splitting on both CR and LF with empty entries removed accepts either line ending
            // and skips blank lines.
            foreach (string line in response.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] s = line.Split('&');
                // Lines with fewer than six fields are skipped and extra fields are ignored; a
                // port that does not parse becomes 0.
                if (s.Length < 6)
                {
                    continue;
                }
                peers.Add(new MPeer
                {
                    InstanceID = ParamEncoder.Decode(s[0]),
                    PeerName = ParamEncoder.Decode(s[1]),
                    CustomName = ParamEncoder.Decode(s[2]),
                    ActiveIP = ParamEncoder.Decode(s[3]),
                    ServicePort = GT.StringToIntDef(s[4], 0),
                    ExtServicePort = GT.StringToIntDef(s[5], 0),
                });
            }
            return peers;
        }
    }
}
