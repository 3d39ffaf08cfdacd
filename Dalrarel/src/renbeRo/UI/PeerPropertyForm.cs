/*
 * Read-only dialog that lists one online peer's fields as name and value rows, all filled in the
 * constructor from the row passed in.
 */
using System.Windows.Forms;
using Dalrarel.Tools;
using Dalrarel.renbeRo.Core;

namespace Dalrarel.renbeRo.UI
{
    /// <summary>
    /// 在线用户的属性对话框
    /// </summary>
    partial class PeerPropertyForm : Form
    {
        internal PeerPropertyForm(ActivePeerRow row)
        {
            InitializeComponent();

            PeerInfo peer = row.Peer;
            AddProperty("序号", row.Number.ToString());
            AddProperty("用户ID", peer.PeerID);
            AddProperty("用户名", peer.PeerName);
            AddProperty("自定义名称", peer.CustomName);
            AddProperty("IP地址", peer.IP);
            AddProperty("局域网IP", peer.LocalIP);
            AddProperty("UDP端口", peer.UDPPort.ToString());
            AddProperty("TCP端口", peer.TCPPort.ToString());
            AddProperty("发现时间", peer.CreateTime.ToString("yyyy-MM-dd HH:mm:ss"));
            // Shows the time since ActiveTime, taking GT.TickCountInSecond as now. For example,
            // 120 minus 100 shows 20 seconds ago.
            AddProperty("最近活动", string.Format("{0}秒前", GT.TickCountInSecond - peer.ActiveTime));
            AddProperty("已验证", peer.Verified ? "是" : "否");

            this.Text = string.Format("用户属性 - {0}", peer.PeerName);
        }

        private void AddProperty(string name, string value)
        {
            ListViewItem item = new ListViewItem(name);
            // A null value becomes an empty cell, so every row has a value column.
            item.SubItems.Add(value ?? string.Empty);
            propertyList.Items.Add(item);
        }
    }
}
