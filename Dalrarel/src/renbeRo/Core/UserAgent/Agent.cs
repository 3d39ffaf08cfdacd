/*
 * Registers a processor on the UserAgent channel that receives messages and ignores every one.
 */
using Dalrarel.renbeRo.Core.Messages;

namespace Dalrarel.renbeRo.Core.UserAgent
{
    class Agent : MessageProcessor
    {
        internal Agent(RenbeRoGate gate) : base(gate, Channel.UserAgent)
        {
        }

        protected override void ProcessMessage(Message message)
        {
        }
    }
}
