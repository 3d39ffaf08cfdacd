/*
 * Checks that UpnpNAT maps both its UDP and its TCP port for the local address and removes both
 * mappings on dispose. It reads the lines the router library writes to standard error, so
 * Console.Error is swapped for a StringWriter and put back in the finally block.
 */
using System;
using System.IO;
using System.Reflection;
using Dalrarel.renbeRo.Core;
using Xunit;

namespace Tests.renbeRo
{
    public class CoreUpnpTests
    {
        [Fact]
        public void BothPortsAreMappedOnTheRouterAndRemovedOnDispose()
        {
            TextWriter oldError = Console.Error;
            StringWriter router = new StringWriter();   // the NATUPNPLib stand-in logs each change here
            Console.SetError(router);
            try
            {
                using (UpnpNAT nat = new UpnpNAT(6300, 6301))
                {
                    // This machine's name resolves to no LAN address; renbeRo maps for the one it found.
                    typeof(UpnpNAT).GetField("myLocalIP", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(nat, "10.77.0.9");
                    // Maps both ports given to the constructor, each to the same port on the
                    // address set above.
                    nat.MappingAll();
                    Assert.Contains("mapped UDP 10.77.0.9:6300 -> 10.77.0.9:6300 (renbeRo-UDP)", router.ToString());
                    Assert.Contains("mapped TCP 10.77.0.9:6301 -> 10.77.0.9:6301 (renbeRo-TCP)", router.ToString());
                    // Nothing may be removed while the instance is still alive.
                    Assert.DoesNotContain("unmapped", router.ToString());
                }
                // Leaving the using block disposed the instance, which removed both mappings.
                Assert.Contains("unmapped UDP 6300", router.ToString());
                Assert.Contains("unmapped TCP 6301", router.ToString());
            }
            finally
            {
                Console.SetError(oldError);
            }
        }
    }
}
