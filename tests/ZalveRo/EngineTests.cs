using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using ZalveRo.Core;
using ZalveRo.Core.Board;
using ZalveRo.Engines;
using ZalveRo.Models;
using Xunit;

namespace Tests.ZalveRoTests {
    // The engine driver (EngineManager, EngineService, GoEngine, GtpProtocol, Pipe) against Debian's GNU Go,
    // standing where EngineManager looks: Engines/gnugo/gnugo38.exe beside ZalveRo5.exe.
    public class EngineTests {
        static EngineTests() {
            string folder = Path.Combine(Path.GetDirectoryName(typeof(EngineManager).Assembly.Location), "Engines", "gnugo");
            Directory.CreateDirectory(folder);
            Process.Start("ln", "-sf /usr/games/gnugo " + Path.Combine(folder, "gnugo38.exe")).WaitForExit();
        }

        // Receives the engine's answers where the program's players do.
        class ProbePlayer : EnginePlayer {
            internal Position Move;
            internal float? Score;
            internal readonly ManualResetEventSlim Done = new ManualResetEventSlim(), Scored = new ManualResetEventSlim();
            internal TaskType Asked;
            internal ProbePlayer(PointStatus color, long engineID, Playout playout) : base(color, engineID, playout) { }
            internal override void EngineThinkout(EngineTask task, Position position) { Asked = task.TaskType; Move = position; Check(); }
            internal override void EngineScore(EngineTask task, float score, bool isEstimated) {
                Assert.True(isEstimated);
                Score = score; Scored.Set(); Check();
            }
            void Check() { if (Move != null && Score.HasValue) Done.Set(); }
        }

        [Fact]
        public void ManagerListsTheInstalledGnuGoAsDefault() {
            var manager = EngineManager.TheEngineManager;
            var engine = manager.GetEngine();
            Assert.Equal(1110380, engine.EngineID);
            Assert.Equal("gnugo38.exe", Path.GetFileName(engine.EngineFilename));
            Assert.Null(manager.GetEngine(1110360));                 // not installed
            Assert.Same(engine, manager.GetEngineAnyway(1210040));    // Fuego missing: the default
            Assert.Same(engine, manager.GetEngineByType(EngineType.GNUGo));
            Assert.Null(manager.GetEngineByType(EngineType.Fuego));
        }

        // Asked by the player's own PlayRequest, the engine plays its colour on the board the playout gives it
        // and estimates the score, the sign telling the winner.
        [Theory]
        [InlineData(false, 100f, -1)]
        [InlineData(true, -100f, 1)]
        public void EngineAnswersALegalMoveAndASignedScore(bool black, float komi, int sign) {
            var engine = EngineManager.TheEngineManager.GetEngine();
            var game = new MNewGame { BoardSize = 9, Komi = komi, BlackPlayer = PlayerType.NullPlayer, WhitePlayer = PlayerType.NullPlayer };
            var playout = new Playout(game, false);
            var board = new BoardStatus(9);
            // Black has walled in the white stone on E5: the engine must not play on an occupied point or a suicide.
            var moves = new[] { new Stone(PointStatus.Black, 4, 3), new Stone(PointStatus.White, 4, 4), new Stone(PointStatus.Black, 3, 4),
                                new Stone(PointStatus.White, 0, 0), new Stone(PointStatus.Black, 5, 4), new Stone(PointStatus.White, 8, 8) };
            foreach (var s in moves) {
                Assert.True(board.PutStone(s));
                playout.History.Add(s);
            }

            var player = new ProbePlayer(black ? PointStatus.Black : PointStatus.White, engine.EngineID, playout);
            player.PlayRequest();
            Assert.True(player.Done.Wait(TimeSpan.FromSeconds(90)), "no answer from the engine");

            Assert.Equal((black ? TaskType.PlayBlack : TaskType.PlayWhite) | TaskType.EstimateScore, player.Asked);
            var stone = new Stone(player.PlayColor, player.Move.X, player.Move.Y);
            Assert.True(stone.IsOnBoard && stone.X < 9 && stone.Y < 9, stone.ToString());
            Assert.True(board.CanPutStone(stone), stone.ToString());
            Assert.Equal(sign, Math.Sign(player.Score.Value));
            Assert.True(Math.Abs(player.Score.Value) > 50);
        }

        // A player whose engine is not installed gets no answer, and the tasks queued behind it go on at once.
        [Fact]
        public void TasksForAMissingEngineDoNotHoldUpTheQueue() {
            var game = new MNewGame { BoardSize = 9, Komi = 6.5f, BlackPlayer = PlayerType.NullPlayer, WhitePlayer = PlayerType.NullPlayer };
            var playout = new Playout(game, false);
            for (int i = 0; i < 5; i++)
                EngineService.TheEngineService.Solve(TaskType.EstimateScore, new ProbePlayer(PointStatus.White, 1110360, playout));
            var player = new ProbePlayer(PointStatus.White, EngineManager.TheEngineManager.GetEngine().EngineID, playout);
            EngineService.TheEngineService.Solve(TaskType.EstimateScore, player);
            Assert.True(player.Scored.Wait(TimeSpan.FromSeconds(6)), "the queue stalled");
            Assert.Equal(-6.5f, player.Score);
        }

        // Under a culture with a decimal comma the komi still goes out as 6.5 and "W+6.5" still reads as 6.5.
        [Fact]
        public void KomiAndScoreKeepTheirFractionUnderADecimalComma() {
            var culture = CultureInfo.CurrentCulture;
            GoEngine engine;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");   // the engine's threads take it with them
            try { engine = new GoEngine(EngineManager.TheEngineManager.GetEngine()); }
            finally { CultureInfo.CurrentCulture = culture; }
            try {
                var game = new MNewGame { BoardSize = 9, Komi = 6.5f, BlackPlayer = PlayerType.NullPlayer, WhitePlayer = PlayerType.NullPlayer };
                var player = new ProbePlayer(PointStatus.White, 0, new Playout(game, false));
                engine.AddTask(new EngineTask(TaskType.EstimateScore, player));
                Assert.True(player.Scored.Wait(TimeSpan.FromSeconds(60)), "no score from the engine");
                Assert.Equal(-6.5f, player.Score);   // GNU Go on the empty board: W+6.5, the komi
            } finally { engine.Dispose(); }
        }

        // The engine reporting an error before it was given any task is no crash, and it still answers.
        [Fact]
        public void AnEngineErrorBeforeAnyTaskIsNoCrash() {
            var engine = new GoEngine(EngineManager.TheEngineManager.GetEngine());
            try {
                engine.EngineInternalError(null, null, new Exception("engine exited"));
                var game = new MNewGame { BoardSize = 9, Komi = 6.5f, BlackPlayer = PlayerType.NullPlayer, WhitePlayer = PlayerType.NullPlayer };
                var player = new ProbePlayer(PointStatus.White, 0, new Playout(game, false));
                engine.AddTask(new EngineTask(TaskType.EstimateScore, player));
                Assert.True(player.Scored.Wait(TimeSpan.FromSeconds(60)), "no score from the engine");
            } finally { engine.Dispose(); }
        }
    }
}
