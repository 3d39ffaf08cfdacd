/*
 * Keeps one Peer for each remote UDP endpoint and routes outgoing messages and incoming chunks to
 * it, keyed by the endpoint's upper-cased text. A peer is created on first contact in either
 * direction, up to 200. Past that limit, sends return -1 and received chunks give null. Check is
 * driven by a running second count: on multiples of 60 it drops peers idle longer than 900
 * seconds, and on multiples of 10 it asks each peer to check its receiving. Lookup, expiry, ID
 * updates and receive checks lock the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace Dalrarel.Tools.MagicUDP {
    class PeerPool : IDisposable {
        IChunkSender chunkSender;
        string localPeerID;
        Dictionary<string, Peer> peers = new Dictionary<string, Peer>();

        internal PeerPool(string localPeerID, IChunkSender sender) {
            this.localPeerID = localPeerID;
            this.chunkSender = sender;
        }

        /// <summary>
        /// Finds or creates the peer under the lock so two threads cannot add the same key. It
        /// gives null only when the endpoint is unknown and 200 peers are already held, so callers
        /// must test for null.
        /// </summary>
        private Peer GetPeer(IPEndPoint point) {
            string s = EndPointToString(point);

            lock (peers) {
                if (peers.ContainsKey(s)) {
                    return peers[s];
                } else if (peers.Count < 200) {
                    Peer p = new Peer(this.localPeerID, point, chunkSender);
                    peers.Add(s, p);
                    return p;
                } else {
                    return null;
                }
            }
        }

        internal int SendMessage(UdpMessage message) {
            Peer p = GetPeer(message.ToPoint);
            if (p != null) {
                return p.SendMessage(message);
            } else {
                return -1;
            }
        }

        internal UdpMessage ProcessReceivedChunk(IPEndPoint fromIP, byte[] chunk, int length) {
            Peer p = GetPeer(fromIP);
            if (p != null) {
                return p.ProcessReceivedChunk(chunk, length);
            } else {
                return null;
            }
        }

        internal void Check(int second) {
            if (second % 60 == 0) {
                lock (peers) {
                    List<Peer> timeoutPeers = new List<Peer>();
                    foreach (Peer p in this.peers.Values) {
                        // Idle time is the millisecond gap divided by 1000 with integer division.
                        // For example, 900999 ms gives 900, which is kept, while 901000 ms gives
                        // 901, which is expired.
                        if (Math.Abs(Environment.TickCount - p.LastActiveTime) / 1000 > 900) {
                            timeoutPeers.Add(p);
                        }
                    }

                    // Removal runs in a second pass because a Dictionary cannot be changed while
                    // its Values are being enumerated.
                    foreach (Peer p in timeoutPeers) {
                        peers.Remove(EndPointToString(p.RemotePoint));
                        p.Dispose();
                    }
                }
            }

            if (second % 10 == 0) {
                lock (peers) {
                    foreach (Peer p in this.peers.Values) {
                        p.CheckReceiving();
                    }
                }
            }
        }

        /// <summary>
        /// Peers added later pick up the stored ID through GetPeer, so only the existing peers need
        /// to be told of the change.
        /// </summary>
        internal void UpdateLocalPeerID(string peerID) {
            if (this.localPeerID != peerID) {
                this.localPeerID = peerID;

                lock (peers) {
                    foreach (Peer p in this.peers.Values) {
                        p.UpdateLocalPeerID(peerID);
                    }
                }
            }
        }

        /// <summary>
        /// Upper-casing makes the key match no matter how the letters in an IPv6 address are cased.
        /// </summary>
        static string EndPointToString(IPEndPoint endPoint) {
            return endPoint.ToString().ToUpper();
        }

        #region IDisposable Members

        public void Dispose() {
            foreach (Peer p in this.peers.Values) {
                p.Dispose();
            }
        }

        #endregion
    }
}
