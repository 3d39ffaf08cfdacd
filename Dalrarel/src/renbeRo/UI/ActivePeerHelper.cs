/*
 * Shows the most active peers in a grid. The active peer service calls OnActivePeerChanged, which
 * only sets a flag. ShowActivePeers, given a seconds count, rebuilds the rows only on multiples of
 * ten and only when flagged, which limits grid refreshes. ShowPeerProperty opens a modal dialog
 * for the selected row.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Dalrarel.renbeRo.Core.ActivePeers;
using Dalrarel.renbeRo.Core;

namespace Dalrarel.renbeRo.UI
{
    class ActivePeerHelper : IActivePeerObserver
    {
        DataGridView peerView;
        /// <summary>
        /// Set by the observer callback and cleared when the grid is rebuilt.
        /// </summary>
        bool activePeersChanged;

        internal ActivePeerHelper(DataGridView peerGrid)
        {
            peerView = peerGrid;
            // Registers as an observer during construction, so notifications can arrive before the
            // first refresh.
            ActivePeerService.TheActivePeerService.HookObserver(this);
        }

        internal void ShowActivePeers(int second)
        {
            // E.g. second 20 after a change refreshes; second 25 returns early, and the flag stays
            // set for second 30.
            if (second % 10 != 0 || !activePeersChanged)
                return;

            activePeersChanged = false;
            List<ActivePeerRow> rows = new List<ActivePeerRow>();
            List<PeerInfo> peers = ActivePeerService.TheActivePeerService.GetMostActivePeers(3600);
            // Rows are numbered from 1 in the order the service returns them.
            int num = 1;
            foreach (PeerInfo peer in peers)
            {
                rows.Add(new ActivePeerRow(num++, peer));
            }

            peerView.DataSource = rows;
        }

        internal void ShowPeerProperty()
        {
            ActivePeerRow peer = SelectedPeer;
            if (peer != null)
            {
                using (PeerPropertyForm form = new PeerPropertyForm(peer))
                {
                    form.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Returns the first selected row bound to an ActivePeerRow, or null if none is selected.
        /// </summary>
        internal ActivePeerRow SelectedPeer
        {
            get
            {
                foreach (DataGridViewRow row in peerView.SelectedRows)
                {
                    if (row.DataBoundItem is ActivePeerRow)
                        return row.DataBoundItem as ActivePeerRow;
                }
                return null;
            }
        }

        public void OnActivePeerChanged()
        {
            this.activePeersChanged = true;
        }
    }
}
