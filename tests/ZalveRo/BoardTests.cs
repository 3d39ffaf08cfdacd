/*
 * Each case builds its own objects, mostly a 9-line BoardStatus from the Board helper, so no state
 * is shared between cases. The helper asserts that every setup stone is accepted, so a broken
 * setup fails at once instead of skewing later checks. Positions are (x, y) with x as the column,
 * as the GTP conversions show.
 */
using System;
using System.Linq;
using fastJSON;
using ZalveRo.Core;
using ZalveRo.Core.Board;
using ZalveRo.Engines.GTP;
using ZalveRo.Models;
using Xunit;

namespace Tests.ZalveRoTests {
    // Board rules, handicap placement, coordinate conversion, GTP reply parsing and the play history;
    // and the JSON reindenting.
    public class BoardTests {
        /// <summary>
        /// B and W build black and white stones at (x, y); (-1,-1) gives a pass and (-2,-2) a
        /// resign, as later cases use.
        /// </summary>
        static Stone B(int x, int y) { return new Stone(PointStatus.Black, x, y); }
        static Stone W(int x, int y) { return new Stone(PointStatus.White, x, y); }

        static BoardStatus Board(params Stone[] stones) {
            var board = new BoardStatus(9);
            // The stone's text is the assertion message, naming the setup stone that was refused.
            foreach (var s in stones) Assert.True(board.PutStone(s), s.ToString());
            return board;
        }

        [Fact]
        public void CaptureRemovesTheGroupWithoutLiberties() {
            // The two white corner stones have one liberty left at (0,2); black playing there
            // takes both.
            var board = Board(W(0, 0), W(0, 1), B(1, 0), B(1, 1));
            Assert.True(board.PutStone(B(0, 2)));
            Assert.Equal(PointStatus.Empty, board.GetStatus(0, 0));
            Assert.Equal(PointStatus.Empty, board.GetStatus(0, 1));
            Assert.Equal(2, board.LastCapturedStones.Count);
        }

        [Fact]
        public void SuicideIsRefusedButACapturingMoveIsNot() {
            var board = Board(B(1, 0), B(0, 1));
            // White at (0,0) would have no liberties and captures nothing, so it is refused and
            // the point stays empty.
            Assert.False(board.PutStone(W(0, 0)));
            Assert.Equal(PointStatus.Empty, board.GetStatus(0, 0));
            // Black may fill its own eye while the group keeps liberties; white may not play into it.
            var eye = Board(B(1, 0), B(0, 1), B(1, 1));
            Assert.False(eye.CanPutStone(W(0, 0)));
            Assert.True(eye.CanPutStone(B(0, 0)));
        }

        [Fact]
        public void KoRetakeIsRefusedOnlyAtOnce() {
            // Black (1,0),(0,1),(1,2) and white (2,0),(3,1),(2,2) make a ko on (1,1) and (2,1).
            var board = Board(B(1, 0), B(0, 1), B(1, 2), W(2, 0), W(3, 1), W(2, 2), W(1, 1));
            // The black stone on (2,1) has no liberty of its own and survives only through the
            // capture, which is what makes the retake a ko.
            Assert.True(board.PutStone(B(2, 1)));              // black takes the white stone on (1, 1)
            Assert.Equal(PointStatus.Empty, board.GetStatus(1, 1));
            Assert.False(board.CanPutStone(W(1, 1)));          // immediate retake: ko
            // One move each elsewhere lifts the ban, which applies only to the move right after
            // the capture.
            Assert.True(board.PutStone(W(6, 6)));              // a ko threat elsewhere
            Assert.True(board.PutStone(B(7, 7)));
            Assert.True(board.PutStone(W(1, 1)));              // now the retake is legal
            Assert.Equal(PointStatus.Empty, board.GetStatus(2, 1));
        }

        [Fact]
        public void PassAndResignLeaveTheBoardAsItWas() {
            var board = Board(B(4, 4));
            var pass = W(-1, -1);
            var resign = B(-2, -2);
            Assert.True(pass.IsPass && !pass.IsOnBoard && resign.IsResign);
            Assert.True(board.PutStone(pass));
            Assert.Same(pass, board.LastStone);
            Assert.True(board.PutStone(resign));
            Assert.Equal(PointStatus.Black, board.GetStatus(4, 4));
            // Counts non-empty points over all 81 pairs with i = x*9 + y, showing that neither
            // pass nor resign placed a stone.
            Assert.Equal(1, Enumerable.Range(0, 81).Count(i => board.GetStatus(i / 9, i % 9) != PointStatus.Empty));
        }

        // The points are GNU Go's fixed_handicap answers.
        [Theory]
        [InlineData(19, 2, "Q16 D4")]
        [InlineData(19, 3, "D16 Q16 D4")]
        [InlineData(19, 4, "D16 Q16 D4 Q4")]
        [InlineData(19, 5, "D16 Q16 K10 D4 Q4")]
        [InlineData(19, 6, "D16 Q16 D10 Q10 D4 Q4")]
        [InlineData(19, 7, "D16 Q16 D10 K10 Q10 D4 Q4")]
        [InlineData(19, 8, "D16 K16 Q16 D10 Q10 D4 K4 Q4")]
        [InlineData(19, 9, "D16 K16 Q16 D10 K10 Q10 D4 K4 Q4")]
        [InlineData(9, 5, "C7 G7 E5 C3 G3")]
        [InlineData(11, 6, "C9 J9 C6 J6 C3 J3")]
        [InlineData(13, 8, "D10 G10 K10 D7 K7 D4 G4 K4")]
        [InlineData(15, 7, "D12 M12 D8 H8 M8 D4 M4")]
        [InlineData(17, 3, "D14 O14 D4")]
        public void HandicapStonesStandOnTheStarPoints(int size, int count, string expected) {
            // Both lists are sorted before comparing, so only the set of star points is checked,
            // not their order.
            var points = new HandicapMaker(size, count).GetHandicaps().Select(p => CoordinationConverter.ToGTPPosition(p));
            Assert.Equal(expected.Split(' ').OrderBy(s => s), points.OrderBy(s => s));
        }

        [Theory]
        [InlineData(19, 1)]
        [InlineData(19, 10)]
        [InlineData(8, 2)]
        [InlineData(27, 2)]
        public void HandicapOutOfRangeThrows(int size, int count) {
            // Counts below 2 or above 9, and board sizes 8 and 27, are rejected in the
            // constructor.
            Assert.Throws<ArgumentOutOfRangeException>(() => new HandicapMaker(size, count));
        }

        [Theory]
        [InlineData(0, 0, "A1")]
        [InlineData(8, 0, "J1")]
        [InlineData(3, 15, "D16")]
        [InlineData(24, 24, "Z25")]
        [InlineData(-1, -1, "pass")]
        public void CoordinatesConvertBothWays(int x, int y, string text) {
            Assert.Equal(text, CoordinationConverter.ToGTPPosition(x, y));
            // The round trip parses lower case, so letter case is ignored; column letters skip I,
            // so x=8 gives J.
            Assert.Equal(new Position(x, y), CoordinationConverter.ToPosition(text.ToLower()));
        }

        [Fact]
        public void ResignAndOffBoardTexts() {
            Assert.Equal(new Position(-2, -2), CoordinationConverter.ToPosition(" Resign "));
            foreach (var off in new[] { "I5", "A0", "A26", "?", "", null })
                Assert.Null(CoordinationConverter.ToPosition(off));
            // Column 25 has no letter because Z already stands for 24, so the conversion yields
            // "?".
            Assert.Equal("?", CoordinationConverter.ToGTPPosition(25, 0));
        }

        [Fact]
        public void CommandParsesPositionsAndNumbers() {
            var cmd = new Command(7, GTPCommand.GenerateMove, "genmove", "b") { ResponseText = "D4 pass\r\nresign junk" };
            Assert.Equal("7 genmove b", cmd.GetFullText());
            // Tokens split on spaces and line breaks: D4 becomes (3,3), pass (-1,-1), resign
            // (-2,-2), and the trailing junk is dropped.
            Assert.Equal(new[] { new Position(3, 3), new Position(-1, -1), new Position(-2, -2) }, cmd.GetPositionResponse());
            cmd.ResponseText = " 2 ";
            Assert.Equal(2, cmd.GetIntResponse());
            cmd.ResponseText = "W+7.5";
            // Text that is not an integer yields -1 rather than throwing.
            Assert.Equal(-1, cmd.GetIntResponse());
        }

        [Fact]
        public void TrunkFollowsTheLatestVariation() {
            var history = new PlayHistory(null);
            history.Add(PointStatus.Black, new Position(2, 2));
            history.Add(PointStatus.White, new Position(3, 3));
            history.Add(PointStatus.Black, new Position(4, 4));
            var root = history.GetTrunkPlays()[0];
            Assert.Equal(new[] { 1, 2, 3 }, history.GetTrunkPlays().Select(n => n.PlayOrder));

            // A node added under the root becomes the latest variation, so the trunk follows it
            // and ends after two plays.
            root.AddSubsequent(new MPlayNode(0, false, 5, 5));   // a variation at move 2
            var trunk = history.GetTrunkPlays();
            Assert.Equal(new[] { "2,2,1", "5,5,2" }, trunk.Select(n => n.X + "," + n.Y + "," + n.PlayOrder));

            // Adding (3,3) again creates no third branch: the root keeps two subsequents and the
            // trunk returns to the three-move line.
            root.AddSubsequent(new MPlayNode(0, false, 3, 3));   // the first line again, with its continuation
            Assert.Equal(3, history.GetTrunkPlays().Count);
            Assert.Equal(2, root.Subsequents.Count);

            history.Add(PointStatus.White, new Position(-2, -2));  // a resign is left out of the trunk
            Assert.Equal(3, history.GetTrunkPlays().Count);
        }

        // Whitespace dropped before a closing quote, an escaped quote, and an apostrophe inside a double-quoted string.
        [Fact]
        public void PrettyPrintKeepsQuotedTextWhole() {
            string nl = Environment.NewLine;
            // Expected output indents four spaces per level and uses Environment.NewLine, so the
            // test holds on any platform.
            Assert.Equal("[" + nl + "    \"a\"," + nl + "    \"b\\\"c\"" + nl + "]", Formatter.PrettyPrint("[          \"a\",   \"b\\\"c\" ]"));
            Assert.Equal("{" + nl + "    \"t\" : \"it's [1, 2]\"" + nl + "}", Formatter.PrettyPrint("{\"t\":\"it's [1, 2]\"}"));
        }
    }
}
