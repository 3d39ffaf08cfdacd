/*
 * Drives an external Go engine process over GTP through a Pipe. SendCommandFmt gives each outgoing
 * command a new ID, stores it in processingCommands and writes its text plus CRLF to the process.
 * Engine output arrives one character at a time and is buffered until a blank line ends a
 * response. AnalysisResponse then reads the status mark and ID, removes the matching pending
 * command, and ProcessResponse either records engine facts or reports moves and scores to the
 * IGoEngine handler. If the process exits, a new one is started and handshaken and the handler is
 * told; Quit detaches that handler first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalveRo.Core.Board;
using ZalveRo.Engines.IO;
using ZalveRo.Models;

namespace ZalveRo.Engines.GTP
{
    /// <summary>
    /// GTP引擎对包装
    /// </summary>
    internal class GtpProtocol : IDisposable
    {
        private const char CR = '\r';
        private const char LF = '\n';
        private const string CRString = "\r";
        private const string LFString = "\n";
        /// <summary>
        /// A GTP response ends with an empty line, so CRLF and LFCR are both folded to LF before
        /// the buffer is checked for DUALLF.
        /// </summary>
        private const string CRLF = "\r\n";
        private const string LFCR = "\n\r";
        private const string DUALLF = "\n\n";
        /// <summary>
        /// When 200 commands await replies, SendCommandFmt sleeps 100 ms once and then sends
        /// anyway; it does not wait for the queue to drain.
        /// </summary>
        private const int MAX_INPUT_QUEUE = 200;
        private const int INPUT_QUEUE_FULL_SLEEP_MS = 100;

        /// <summary>
        /// Commands sent but not yet answered, keyed by ID; an entry leaves when its reply is
        /// parsed, and Busy is true while any remain.
        /// </summary>
        private System.Collections.Concurrent.ConcurrentDictionary<int, Command> processingCommands = new System.Collections.Concurrent.ConcurrentDictionary<int, Command>();
        /// <summary>
        /// Raw engine output since the last complete response; read and written only under
        /// lock(this).
        /// </summary>
        private System.Text.StringBuilder recvBuffer = new System.Text.StringBuilder();

        /// <summary>
        /// Receives moves, scores and restart errors; the move and score paths check it for null
        /// first.
        /// </summary>
        private IGoEngine engineResultHandler;
        private EngineType engineType;
        private Pipe pipe;
        private string processExePathname;
        private string processArguments;

        /// <summary>
        /// 引擎是否支持ESTIMATE_SCORE指令
        /// </summary>
        private bool supportEstimateScore = false;

        /// <summary>
        /// Last ID handed out; it keeps counting across process restarts, so the first command ever
        /// gets 1 and a reply ID of 0 never matches.
        /// </summary>
        private int commandID;

        internal GtpProtocol(IGoEngine handler, EngineType engineType, string exePathname, string arguments)
        {
            engineResultHandler = handler;
            this.engineType = engineType;
            SupportedCommands = new List<string>();
            processExePathname = exePathname;
            processArguments = arguments;
            // The engine process starts as soon as the object is built.
            EstablishPipe();
        }

        private void EstablishPipe()
        {
            // Commands sent to a previous process will never be answered, so they are dropped
            // before the new process starts.
            processingCommands.Clear();
            pipe = new Pipe(processExePathname, processArguments, null);
            pipe.ConsoleOutput += new PipeOutputEvent(pipe_ConsoleOutput);
            pipe.ProcessExited += new ProcessExitedEvent(pipe_ProcessExited);
            pipe.Start();

            //初始化管线命令集
            SendCommand(GTPCommand.ProtocolVersion);
            // The handshake replies arrive later, so ProtocolVersion, Version, Name and
            // SupportedCommands stay unset until the engine answers.
            SendCommand(GTPCommand.Version);
            SendCommand(GTPCommand.Name);
            SendCommand(GTPCommand.ListCommands);
        }

        private void pipe_ProcessExited(object sender, Exception exception)
        {
            // Errors while disposing the dead pipe are ignored so a new process can still be
            // started.
            try
            {
                pipe.Dispose();
            }
            catch { }
            // A new process is started and handshaken before the handler is told, but it begins
            // with an empty board; nothing in this method replays the game.
            EstablishPipe();
            engineResultHandler.EngineInternalError(this, exception, exception);
        }

        private void pipe_ConsoleOutput(object sender, char output)
        {
            string response = null;
            lock (this)
            {
                recvBuffer.Append(output);
                // Only a CR or LF can end a response, so other characters just accumulate.
                if ((output != CR) && (output != LF)) return;
                response = recvBuffer.ToString();
                // For example, raw "=3 D4\r\n\r\n" becomes "=3 D4\n\n", which ends in DUALLF and
                // is parsed; the unnormalized buffer is kept until then.
                response = response.Replace(CRLF, LFString).Replace(LFCR, LFString);
                if (response.EndsWith(DUALLF))
                {
                    // Parsing runs under the same lock that Think and Score hold while setting
                    // Tag, so a reply cannot be handled before its tag is set.
                    AnalysisResponse(response);
                    recvBuffer.Clear();
                }
            }
        }

        private void AnalysisResponse(string response)
        {
            // Leading whitespace is skipped; text that does not start with '=' or '?' is
            // discarded, and the caller still clears the buffer.
            if (string.IsNullOrWhiteSpace(response)) return;
            response = response.TrimStart();
            bool success;
            switch (response[0])
            {
                case '=':
                    success = true;
                    break;
                case '?':
                    success = false;
                    break;
                default:
                    return;
            }
            //响应编号
            response = response.Substring(1).Trim();
            // Digits right after the mark form the ID: "=12 D4" gives "12 D4", so ID 12 and the
            // remainder " D4", trimmed below to "D4". With no digits the ID is 0, which matches no
            // sent command.
            int commandID = 0;
            int num;
            for (int i = 0; i < response.Length; i++)
            {
                num = response[i] - '0';
                if (num >= 0 && num < 10) commandID = commandID * 10 + num;
                else
                {
                    response = response.Substring(i);
                    break;
                }
            }

            Command cmd;
            // Replies whose ID is not pending, such as ones for commands dropped at a restart, are
            // ignored.
            if (processingCommands.TryRemove(commandID, out cmd))
            {
                cmd.SuccessResponse = success;
                cmd.ResponseText = response.Trim();
                ProcessResponse(cmd);
            }
        }

        private void ProcessResponse(Command cmd)
        {
            switch (cmd.GtpCommand)
            {
                case GTPCommand.ProtocolVersion:
                    if (cmd.SuccessResponse)
                        ProtocolVersion = cmd.GetIntResponse(-1);
                    break;
                case GTPCommand.Name:
                    // Name and Version take the reply text whether or not the engine reported
                    // success.
                    Name = cmd.ResponseText.Trim();
                    break;
                case GTPCommand.Version:
                    Version = cmd.ResponseText.Trim();
                    break;
                case GTPCommand.ListCommands:
                    SupportedCommands.Clear();
                    // The reply lists one command per line; splitting on CR and LF drops empty
                    // lines, and supportEstimateScore is recomputed for Score.
                    SupportedCommands.AddRange(cmd.ResponseText.Split(CRLF.ToCharArray(), StringSplitOptions.RemoveEmptyEntries).ToArray());
                    supportEstimateScore = SupportsCommand(GTPCommand.EstimatedScore);
                    break;
                case GTPCommand.GenerateMove:
                    if (engineResultHandler != null)
                    {
                        // Only the first parsed position is used; if none is parsed, or it equals
                        // the default Position, the handler is not called.
                        Position position = cmd.GetPositionResponse().FirstOrDefault();
                        if (position != default(Position))
                            engineResultHandler.Thinkout(this, cmd.Tag, position);
                    }
                    break;
                case GTPCommand.EstimatedScore:
                    ReportScore(cmd, true);
                    break;
                case GTPCommand.FinalScore:
                    ReportScore(cmd, false);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The sign follows the winner: "B+3.5" becomes 3.5 and "W+7" becomes -7. Digits and dots
        /// are read up to the first other character, so "B+Resign" gives an empty number, is logged
        /// and is not reported. Text without a "b+" or "w+" prefix is reported as 0.
        /// </summary>
        private void ReportScore(Command cmd, bool estimated)
        {
            if (engineResultHandler == null || cmd == null)
                return;
            float score = 0f;
            string text = cmd.ResponseText.Trim().ToLower();
            if (text.StartsWith("b+") || text.StartsWith("w+"))
            {
                string snum = string.Empty;
                for (int i = 2; i < text.Length; i++)
                {
                    if ((text[i] < '0' || text[i] > '9') && text[i] != '.')
                        break;
                    snum += text[i];
                }
                if (!float.TryParse(snum, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out score))
                {
                    ZalveRo.Common.LocalLogger.Log(Common.LogType.Error, "unrecognizable score: " + cmd.ResponseText);
                    return;
                }
                score *= (text[0] == 'b' ? 1f : (-1f));
            }
            engineResultHandler.Score(this, cmd.Tag, score, estimated);
        }


        /// <summary>
        /// 清盘重开
        /// </summary>
        /// <param name="size"></param>
        /// <param name="komi"></param>
        internal void Renew(int size, float komi, List<Position> handicaps = null)
        {
            // The commands go in a fixed order: board size, clear, komi, then all free handicap
            // stones in one set_free_handicap command, their GTP coordinates joined with spaces.
            SendCommand(GTPCommand.BoardSize, size);
            SendCommand(GTPCommand.ClearBoard);
            SendCommand(GTPCommand.Komi, komi);
            if (handicaps != null && handicaps.Count > 0)
            {
                string ss = string.Join(" ", handicaps.Select(h => CoordinationConverter.ToGTPPosition(h)).ToArray());
                SendCommand(GTPCommand.SetFreeHandicap, ss);
            }
        }

        private static string ColorText(bool black)
        {
            return black ? "b" : "w";
        }

        internal void ReplayHistory(List<MPlayNode> playNodes)
        {
            // Each node becomes a play command in list order; replies are not awaited between
            // them.
            foreach (var node in playNodes)
                Play(node.IsBlack, new Position(node.X, node.Y));
        }

        /// <summary>
        /// 落子
        /// </summary>
        /// <param name="black"></param>
        /// <param name="position"></param>
        internal void Play(bool black, Position position)
        {
            // Sends "play" with "b" or "w" and the position in GTP coordinates.
            SendCommand(GTPCommand.Play, ColorText(black), CoordinationConverter.ToGTPPosition(position));
        }

        internal void ShowBoard()
        {
            SendCommand(GTPCommand.ShowBoard);
        }

        /// <summary>
        /// 指定落哪方棋
        /// </summary>
        /// <param name="black"></param>
        internal void Think(bool black, object tag = null)
        {
            // The tag comes back with the move through Thinkout, which lets the caller match a
            // reply to its request.
            // The reply is parsed under this lock, so it waits until the tag is set.
            lock (this)
            {
                var cmd = SendCommand(GTPCommand.GenerateMove, ColorText(black));
                if (cmd != null)
                    cmd.Tag = tag;
            }
        }

        /// <summary>
        /// 估算或算空目数
        /// </summary>
        /// <param name="finalScore"></param>
        /// <param name="tag"></param>
        internal void Score(bool finalScore, object tag = null)
        {
            //引擎不支持estimate_score时改用final_score
            if (!finalScore && !supportEstimateScore)
                finalScore = true;
            // The reply is parsed under this lock, so it waits until the tag is set.
            lock (this)
            {
                // supportEstimateScore stays false until the list_commands reply is parsed, so
                // early estimate requests are sent as final_score.
                var cmd = SendCommand(finalScore ? GTPCommand.FinalScore : GTPCommand.EstimatedScore);
                if (cmd != null)
                    cmd.Tag = tag;
            }
        }

        /// <summary>
        /// 退出
        /// </summary>
        internal void Quit()
        {
            // An exit after quit is the engine's normal end: no new process, no error.
            pipe.ProcessExited -= pipe_ProcessExited;
            // Dispose calls this and then disposes the pipe.
            SendCommand(GTPCommand.Quit);
        }

        private Command SendCommand(GTPCommand cmdType, params object[] arguments)
        {
            // Throws for any GTPCommand that CommandTypeToText has no GTP name for.
            return SendCommandFmt(cmdType, CommandTypeToText(cmdType), arguments);
        }

        internal Command SendCommand(string cmd, params object[] arguments)
        {
            // Custom commands are typed CustomCommand, so ProcessResponse takes no action on their
            // replies; the returned Command gets SuccessResponse and ResponseText once the reply
            // is parsed.
            return SendCommandFmt(GTPCommand.CustomCommand, cmd, arguments);
        }

        private Command SendCommandFmt(GTPCommand cmdType, string cmd, params object[] arguments)
        {
            // A null or blank command returns null and nothing is sent.
            if (cmd == null) return null;
            cmd = cmd.Trim();
            if (string.IsNullOrEmpty(cmd)) return null;

            if (processingCommands.Count >= MAX_INPUT_QUEUE)
                System.Threading.Thread.Sleep(INPUT_QUEUE_FULL_SLEEP_MS);
            string parameters = string.Empty;
            if (arguments != null && arguments.Length > 0)
                parameters = string.Join(" ", arguments.Select(a => Convert.ToString(a, System.Globalization.CultureInfo.InvariantCulture)).ToArray());

            Command command = new Command(System.Threading.Interlocked.Increment(ref commandID), cmdType, cmd, parameters);
            // The command is registered before it is written, so even a very fast reply finds it
            // pending.
            processingCommands.AddOrUpdate(command.CommandID, command, (int k, Command v) => { return command; });
            pipe.Input(string.Format("{0}{1}", command.GetFullText(), CRLF));
            return command;
        }

        internal static string CommandTypeToText(GTPCommand type)
        {
            // Maps each command type to its GTP command name.
            switch (type)
            {
                case GTPCommand.CustomCommand:
                    return "unknow_custom_command";
                case GTPCommand.Name:
                    return "name";
                case GTPCommand.Version:
                    return "version";
                case GTPCommand.ProtocolVersion:
                    return "protocol_version";
                case GTPCommand.KnownCommand:
                    return "knowncommand";
                case GTPCommand.ListCommands:
                    return "list_commands";
                case GTPCommand.Quit:
                    return "quit";
                case GTPCommand.BoardSize:
                    return "boardsize";
                case GTPCommand.ClearBoard:
                    return "clear_board";
                case GTPCommand.Komi:
                    return "komi";
                case GTPCommand.SetFreeHandicap:
                    return "set_free_handicap";
                case GTPCommand.Play:
                    return "play";
                case GTPCommand.GenerateMove:
                    return "genmove";

                case GTPCommand.EstimatedScore:
                    return "estimate_score";

                case GTPCommand.FinalScore:
                    return "final_score";
                case GTPCommand.ShowBoard:
                    return "showboard";
                default:
                    throw new NotImplementedException(type.ToString() + " not defined");
            }
        }

        internal bool SupportsCommand(GTPCommand command)
        {
            return SupportsCommand(CommandTypeToText(command));
        }

        internal bool SupportsCommand(string command)
        {
            // The comparison ignores case by upper-casing both names.
            return SupportedCommands.Any(c => c.ToUpper() == command.ToUpper());
        }

        public void Dispose()
        {
            Quit();
            pipe.Dispose();
        }

        internal int ProtocolVersion
        {
            get;
            private set;
        }

        internal string Name
        {
            get;
            private set;
        }

        internal string Version
        {
            get;
            private set;
        }

        internal List<string> SupportedCommands
        {
            get;
            private set;
        }

        internal bool Busy
        {
            // True while any sent command still waits for its reply.
            get { return processingCommands.Count > 0; }
        }
    }
}
