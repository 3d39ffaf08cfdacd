using Dalrarel.renbeRo.Core.Messages;

namespace Dalrarel.renbeRo.Core.UserAgent
{
    class Agent : MessageProcessor
    {
        internal Agent(RenbeRoGate xg) : base(xg, Channel.UserAgent)
        {
        }

        protected override void ProcessMessage(Message message)
        {
        }
    }
}
