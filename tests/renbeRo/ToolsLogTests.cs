/*
 * Checks that the log entry written when the active-peer service drops an idle peer reaches
 * RenbeRoLog.Fetch exactly once, with its module and type, and that the queue is empty afterwards.
 */
using System.Collections.Generic;
using Dalrarel.renbeRo.Core;
using Dalrarel.renbeRo.Core.ActivePeers;
using Dalrarel.renbeRo.Tools;
using Xunit;

namespace Tests.renbeRo
{
    [Collection("renbeRoConfig")]
    public class ToolsLogTests
    {
        [Fact]
        public void WhatTheProgramLogsIsWhatTheLogTabFetches()
        {
            using (ActivePeerService service = Processors.PeerService())
            {
                MSwap swap = PeersHelper.CreateSwapMessage();
                swap.PeerID = "LOGGED";
                swap.Connection = new FakeConnection("10.77.0.1", 6200);
                // The swap message registers peer LOGGED as active through the fake connection.
                Processors.Process(service, swap);
                PeerInfo peer = Assert.Single(service.GetMostActivePeers(60), p => p.PeerID == "LOGGED");
                // 1801 seconds past its last activity makes CleanOldPeers remove the peer, which
                // writes the entry checked below.
                service.CleanOldPeers(peer.ActiveTime + 1801);
            }

            // MainForm.ShowLogs takes entries with Fetch until it returns null.
            List<LogEntity> fetched = new List<LogEntity>();
            for (LogEntity log = RenbeRoLog.Fetch(); log != null; log = RenbeRoLog.Fetch())
                fetched.Add(log);
            // Exactly one fetched entry has this text, so the removal is logged once.
            LogEntity removed = Assert.Single(fetched, l => l.Text == "删除不活动的用户LOGGED");
            Assert.Equal(new object[] { Module.ActivePeer, LogType.Hint }, new object[] { removed.Module, removed.Type });
            // A fetched entry is gone, so one more Fetch returns null.
            Assert.Null(RenbeRoLog.Fetch());
        }
    }
}
