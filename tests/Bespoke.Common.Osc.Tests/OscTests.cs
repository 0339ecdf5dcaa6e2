/*
 * Checks OSC 1.0 binary encoding byte by byte and decoding back. It also checks that malformed
 * packets and unsupported argument types are refused, and that a server delivers bundled messages
 * received over loopback UDP. The encoding tests compare ToByteArray output with hand-built arrays
 * and parse them again with OscPacket.FromByteArray. The server test registers two addresses and
 * sends a junk datagram and then a bundle. It polls for the expected events before stopping the
 * server.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Bespoke.Common.Net;
using Bespoke.Common.Osc;
using Xunit;

namespace OscTests
{
    public class EncodingTests
    {
        private static readonly IPEndPoint Source = new IPEndPoint(IPAddress.Loopback, 1);

        [Fact]
        public void MessageOfEachArgumentTypeIsBigEndianPaddedOsc10AndReadsBack()
        {
            OscMessage message = new OscMessage(Source, "/ab");
            message.Append(-2);
            message.Append(0x0102030405060708L);
            message.Append(1.5f);
            message.Append("hello");
            message.Append(new byte[] { 9, 8, 7 });

            // "/ab" plus one null fills 4 bytes, and ",ihfsb" plus two nulls fills 8. Then come -2
            // as big-endian two's complement, the 8-byte long, 1.5f as IEEE 0x3FC00000, "hello"
            // padded to 8, and the blob's int32 length 3 followed by its bytes padded to 4.
            byte[] expected =
            {
                (byte)'/', (byte)'a', (byte)'b', 0,
                (byte)',', (byte)'i', (byte)'h', (byte)'f', (byte)'s', (byte)'b', 0, 0,
                0xFF, 0xFF, 0xFF, 0xFE,
                1, 2, 3, 4, 5, 6, 7, 8,
                0x3F, 0xC0, 0, 0,
                (byte)'h', (byte)'e', (byte)'l', (byte)'l', (byte)'o', 0, 0, 0,
                0, 0, 0, 3, 9, 8, 7, 0
            };
            Assert.Equal(expected, message.ToByteArray());

            OscMessage read = (OscMessage)OscPacket.FromByteArray(Source, expected);
            Assert.Equal("/ab", read.Address);
            Assert.Equal(new object[] { -2, 0x0102030405060708L, 1.5f, "hello", new byte[] { 9, 8, 7 } }, read.Data);
        }

        [Fact]
        public void BundleHasPrefixImmediateTimeTagAndSizedElementsAndReadsBackInOrder()
        {
            OscBundle inner = new OscBundle(Source);
            inner.Append(new OscMessage(Source, "/b"));
            OscBundle bundle = new OscBundle(Source);
            bundle.Append(new OscMessage(Source, "/a"));
            bundle.Append(inner);

            byte[] data = bundle.ToByteArray();
            // "#bundle" with its null, an 8-byte time tag of 1 (the OSC "immediately" value), then
            // the first element's int32 size, 8.
            byte[] start = { (byte)'#', (byte)'b', (byte)'u', (byte)'n', (byte)'d', (byte)'l', (byte)'e', 0, 0, 0, 0, 0, 0, 0, 0, 1, 0, 0, 0, 8 };
            Assert.Equal(start, new List<byte>(data).GetRange(0, start.Length));
            // 20 for the header and first size, 8 for "/a" with an empty type tag, 4 for the inner
            // bundle's size, 16 for its header, 4 for its message size, and 8 for "/b", giving 60.
            Assert.Equal(20 + 8 + 4 + 16 + 4 + 8, data.Length);

            OscBundle read = (OscBundle)OscPacket.FromByteArray(Source, data);
            Assert.Equal("/a", ((OscMessage)read.Packets[0]).Address);
            Assert.Equal("/b", ((OscMessage)((OscBundle)read.Packets[1]).Packets[0]).Address);
        }

        /// <summary>
        /// The cases are an address not padded to 4, an address with no terminator, an address
        /// without a leading '/', an unsupported 'd' tag, an int tag with no data, and a bundle
        /// whose element size runs past the end.
        /// </summary>
        [Theory]
        [InlineData(new byte[] { (byte)'/', (byte)'a', 0 })]
        [InlineData(new byte[] { (byte)'/', (byte)'a', (byte)'b', (byte)'c' })]
        [InlineData(new byte[] { (byte)'a', 0, 0, 0 })]
        [InlineData(new byte[] { (byte)'/', 0, 0, 0, (byte)',', (byte)'d', 0, 0, 0, 0, 0, 0 })]
        [InlineData(new byte[] { (byte)'/', 0, 0, 0, (byte)',', (byte)'i', 0, 0 })]
        [InlineData(new byte[] { (byte)'#', (byte)'b', (byte)'u', (byte)'n', (byte)'d', (byte)'l', (byte)'e', 0, 0, 0, 0, 0, 0, 0, 0, 1, 0, 0, 0, 8 })]
        public void MalformedPacketIsRefused(byte[] data)
        {
            Assert.Throws<FormatException>(() => OscPacket.FromByteArray(Source, data));
        }

        [Fact]
        public void UnsupportedArgumentTypeIsRefused()
        {
            // A double has no encoding among the supported argument types, so Append throws.
            Assert.Throws<ArgumentException>(() => new OscMessage(Source, "/a").Append(1.5));
        }
    }

    public class ServerTests
    {
        [Fact]
        public void BundleRaisesOneEventPerRegisteredMessageInOrderWithRealSender()
        {
            // Fixed loopback ports: 15111 for the server and 15112 for the sending client.
            OscServer server = new OscServer(IPAddress.Loopback, 15111, null, TransmissionType.Local);
            server.RegisterMethod("/a");
            server.RegisterMethod("/b");
            List<OscMessage> received = new List<OscMessage>();
            // The handler may run off the test thread, so the list is locked when it is added to.
            server.MessageReceived += delegate(object sender, OscMessageReceivedEventArgs e) { lock (received) { received.Add(e.Message); } };
            server.Start();
            try
            {
                // The endpoints given here are not what receivers see: the assertion expects the
                // UDP sender's address instead.
                OscBundle bundle = new OscBundle(new IPEndPoint(IPAddress.Loopback, 1));
                bundle.Append(new OscMessage(null, "/b"));
                bundle.Append(new OscMessage(null, "/unregistered"));
                bundle.Append(new OscMessage(null, "/a"));
                using (UdpClient client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 15112)))
                {
                    // A 3-byte junk datagram is sent first. The server has to get past it and
                    // still handle the bundle.
                    client.Send(new byte[] { 1, 2, 3 }, 3, new IPEndPoint(IPAddress.Loopback, 15111));
                    byte[] data = bundle.ToByteArray();
                    client.Send(data, data.Length, new IPEndPoint(IPAddress.Loopback, 15111));
                }

                // Waits at most 50 × 20 ms = 1 s for both events.
                for (int wait = 0; wait < 50 && received.Count < 2; wait++)
                {
                    Thread.Sleep(20);
                }
            }
            finally
            {
                server.Stop();
            }

            // The unregistered address raises no event, and the remaining events keep their order
            // within the bundle.
            Assert.Equal(new[] { "/b", "/a" }, received.ConvertAll(message => message.Address));
            Assert.Equal(new IPEndPoint(IPAddress.Loopback, 15112), received[0].SourceEndPoint);
        }
    }
}
