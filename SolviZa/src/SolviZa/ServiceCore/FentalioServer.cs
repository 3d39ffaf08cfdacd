/*
 * Holds two settable flags; disposing it only raises Terminate and releases nothing else.
 */
namespace SolviZa.ServiceCore
{
    using System;

    internal class FentalioServer : IDisposable
    {
        public bool Running { get; set; }

        public bool Terminate { get; set; }

        public void Dispose()
        {
            Terminate = true;
        }
    }
}
