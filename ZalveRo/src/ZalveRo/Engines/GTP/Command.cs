using System;
using System.Collections.Generic;
using ZalveRo.Core.Board;

namespace ZalveRo.Engines.GTP
{
    /// <summary>
    /// One GTP request with its numeric ID, the engine's reply and a caller tag.
    /// </summary>
    class Command
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Command"/> class.
        /// </summary>
        /// <param name="cmdID">The command header.</param>
        /// <param name="txt">The TXT.</param>
        /// <param name="args">The arguments.</param>
        internal Command(int cmdID, string txt, string args)
            : this(cmdID, GTPCommand.CustomCommand, txt, args)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Command"/> class.
        /// </summary>
        /// <param name="cmdID">Command ID.</param>
        /// <param name="gtpCmd">The GTP command.</param>
        /// <param name="txt">The TXT.</param>
        /// <param name="args">The arguments.</param>
        internal Command(int cmdID, GTPCommand gtpCmd, string txt, string args)
        {
            this.GtpCommand = gtpCmd;
            this.CommandID = cmdID;
            this.Text = txt;
            this.Arguments = args;

            // Creation time in milliseconds, taken from Environment.TickCount and read by
            // TickSinceCreate.
            this.CreateTick = Environment.TickCount;
        }

        internal string GetFullText()
        {
            // ID 5, text "genmove" and arguments "black" give "5 genmove black". Empty arguments
            // leave a trailing space.
            return string.Format("{0} {1} {2}", CommandID, Text, Arguments);
        }

        internal int GetIntResponse(int defaultVal = -1)
        {
            int result;
            // A reply that is not a whole number yields defaultVal, which is -1 unless given.
            if (int.TryParse(ResponseText.Trim(), out result))
            {
                return result;
            }

            return defaultVal;
        }

        internal List<Position> GetPositionResponse()
        {
            var result = new List<Position>();
            // The reply is split on any whitespace, and tokens that are not coordinates are
            // skipped. Pass and resign come back as (-1, -1) and (-2, -2).
            var coords = ResponseText.Split("\n\r \t".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            foreach (var c in coords)
            {
                var p = CoordinationConverter.ToPosition(c.Trim());
                if (p != null)
                {
                    result.Add(p);
                }
            }
            return result;
        }

        /// <summary>
        /// Gets the GTP command.
        /// </summary>
        internal GTPCommand GtpCommand { get; private set; }

        /// <summary>
        /// Gets the command identifier.
        /// </summary>
        internal int CommandID { get; private set; }

        /// <summary>
        /// Gets the text.
        /// </summary>
        internal string Text { get; private set; }

        /// <summary>
        /// Gets the arguments.
        /// </summary>
        internal string Arguments { get; private set; }

        internal bool SuccessResponse { get; set; }

        internal string ResponseText { get; set; }

        internal int CreateTick { get; private set; }
        internal int TickSinceCreate { get { return Math.Abs(Environment.TickCount - this.CreateTick); } }

        internal object Tag { get; set; }
    }
}
