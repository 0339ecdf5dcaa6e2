using System.Net;
using Bespoke.Common.Net;
using Bespoke.MultiTouch.Framework.Gateway.Osc;
using Xunit;

namespace GatewayTests
{
    /// <summary>
    /// One run each for the programs' defaults, Multicast and Subscribe: the receiver's points
    /// follow the camera frames (two blobs, three, none). The tests share the camera setting and ports, so they run one after another.
    /// </summary>
    public class TransmissionTests
    {
        private const int Port = 15101;

        private static void Run(string name, Transmitter transmitter, Receiver receiver)
        {
            GatewayFrames frames = new GatewayFrames(name);
            GatewayFrames.StartAndWaitForSurface(transmitter);
            receiver.Start();
            try
            {
                frames.ShowAndExpect(receiver, GatewayFrames.Two);
                frames.ShowAndExpect(receiver, GatewayFrames.Three);
                frames.ShowAndExpect(receiver, GatewayFrames.None);
            }
            finally
            {
                receiver.Stop();
                transmitter.Stop();
            }
        }

        [Fact]
        public void DefaultsOfServerAndClientFindEachOther()
        {
            // the server's default LocalBroadcast and the client's default Both with no address.
            Run("defaults", new Transmitter(Port, null, TransmissionType.LocalBroadcast), new Receiver(IPAddress.Loopback, Port, TransmissionType.Both));
        }

        [Fact]
        public void Multicast()
        {
            IPAddress group = IPAddress.Parse("239.255.51.1");
            Run("multicast", new Transmitter(Port, group, TransmissionType.Multicast), new Receiver(group, Port, TransmissionType.Multicast));
        }

        [Fact]
        public void SubscriberGetsPointsUntilItUnsubscribes()
        {
            GatewayFrames frames = new GatewayFrames("subscribe");
            Transmitter transmitter = new Transmitter(Port, null, TransmissionType.Subscribe);
            Receiver receiver = new Receiver(IPAddress.Loopback, Port);
            GatewayFrames.StartAndWaitForSurface(transmitter);
            try
            {
                receiver.Start();
                frames.ShowAndExpect(receiver, GatewayFrames.Two);
                receiver.Stop();
                frames.ShowAndExpectSilence(Port, GatewayFrames.Three);
            }
            finally
            {
                transmitter.Stop();
            }
        }
    }
}
