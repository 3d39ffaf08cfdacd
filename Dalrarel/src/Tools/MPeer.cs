/*
 * Carries one peer's identity, product, ports and last-seen address. PeerSwapService sends the
 * identity fields and ports in a request, and from a reply it fills only InstanceID, the two
 * names, ActiveIP and the ports.
 */
using System;

namespace Dalrarel.Tools
{
    /// <summary>
    /// 一个节点(产品实例)的信息，用于节点交换
    /// </summary>
    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class MPeer
    {
        public string InstanceID { get; set; }
        public string MachineID { get; set; }
        public string ProductID { get; set; }
        public string Version { get; set; }
        public string PeerName { get; set; }
        public string CustomName { get; set; }
        public string CustomInformation { get; set; }
        /// <summary>
        /// 服务端口(UDP)
        /// </summary>
        public int ServicePort { get; set; }
        /// <summary>
        /// 扩展服务端口(TCP)
        /// </summary>
        public int ExtServicePort { get; set; }
        /// <summary>
        /// ActiveIP is the address the peer was seen at, as given in the swap reply.
        /// </summary>
        public string ActiveIP { get; set; }
        public DateTime ActiveUTCTime { get; set; }
    }
}
