/*
 * The common part of OSC 1.0 messages and bundles: the sender's end point, sending as one UDP
 * datagram, and reading a received datagram back into a message or bundle. Every number goes on
 * the wire big-endian and every part is padded to a multiple of four bytes.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Bespoke.Common.Osc
{
    /// <summary>
    /// An OSC packet: a message or a bundle.
    /// </summary>
    public abstract class OscPacket
    {
        #region Properties

        /// <summary>
        /// Gets the end point the packet comes from. For a received packet this is the sender of the datagram.
        /// </summary>
        public IPEndPoint SourceEndPoint
        {
            get { return mSourceEndPoint; }
        }

        /// <summary>
        /// Gets whether the packet is a bundle.
        /// </summary>
        public abstract bool IsBundle { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a packet from the given end point.
        /// </summary>
        /// <param name="sourceEndPoint">The end point the packet comes from.</param>
        protected OscPacket(IPEndPoint sourceEndPoint)
        {
            mSourceEndPoint = sourceEndPoint;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Sends the packet as one UDP datagram. Broadcast and multicast destinations are allowed.
        /// </summary>
        /// <param name="destination">The end point to send to.</param>
        public void Send(IPEndPoint destination)
        {
            Assert.ParamIsNotNull("destination", destination);

            byte[] data = ToByteArray();
            using (UdpClient udpClient = new UdpClient(destination.AddressFamily))
            {
                udpClient.EnableBroadcast = true;
                udpClient.Send(data, data.Length, destination);
            }
        }

        /// <summary>
        /// Gets the packet in its OSC 1.0 binary form.
        /// </summary>
        /// <returns>The bytes of the packet; the length is a multiple of four.</returns>
        public abstract byte[] ToByteArray();

        /// <summary>
        /// Reads a packet from its OSC 1.0 binary form.
        /// </summary>
        /// <param name="sourceEndPoint">The end point the data came from.</param>
        /// <param name="data">The bytes of the packet.</param>
        /// <returns>An <see cref="OscBundle"/> when the data starts with "#bundle", otherwise an <see cref="OscMessage"/>.</returns>
        /// <exception cref="FormatException">The data is not a well-formed OSC packet.</exception>
        public static OscPacket FromByteArray(IPEndPoint sourceEndPoint, byte[] data)
        {
            Assert.ParamIsNotNull("data", data);

            return FromByteArray(sourceEndPoint, data, 0, data.Length);
        }

        #endregion

        #region Encoding

        /// <summary>
        /// Reads a packet from part of a byte array.
        /// </summary>
        internal static OscPacket FromByteArray(IPEndPoint sourceEndPoint, byte[] data, int start, int count)
        {
            if (count <= 0 || count % 4 != 0)
            {
                throw new FormatException("An OSC packet is a non-empty multiple of four bytes long.");
            }

            if (data[start] == (byte)'#')
            {
                return OscBundle.FromByteArray(sourceEndPoint, data, start, count);
            }
            else
            {
                return OscMessage.FromByteArray(sourceEndPoint, data, start, count);
            }
        }

        /// <summary>
        /// Writes a string: its bytes, a terminating zero and zeros up to a multiple of four.
        /// </summary>
        protected static void WriteString(List<byte> output, string value)
        {
            output.AddRange(Encoding.UTF8.GetBytes(value));
            output.Add(0);
            Pad(output);
        }

        /// <summary>
        /// Writes a 32-bit integer, big-endian.
        /// </summary>
        protected static void WriteInt32(List<byte> output, int value)
        {
            output.Add((byte)(value >> 24));
            output.Add((byte)(value >> 16));
            output.Add((byte)(value >> 8));
            output.Add((byte)value);
        }

        /// <summary>
        /// Writes a 64-bit integer, big-endian.
        /// </summary>
        protected static void WriteInt64(List<byte> output, long value)
        {
            WriteInt32(output, (int)(value >> 32));
            WriteInt32(output, (int)value);
        }

        /// <summary>
        /// Writes zeros up to the next multiple of four bytes.
        /// </summary>
        protected static void Pad(List<byte> output)
        {
            while (output.Count % 4 != 0)
            {
                output.Add(0);
            }
        }

        /// <summary>
        /// Reads a zero-terminated, padded string and moves the position past its padding.
        /// </summary>
        protected static string ReadString(byte[] data, ref int position, int end)
        {
            int terminator = Array.IndexOf<byte>(data, 0, position, end - position);
            if (terminator < 0)
            {
                throw new FormatException("An OSC string has no terminating zero.");
            }

            string value = Encoding.UTF8.GetString(data, position, terminator - position);
            position = Align(terminator + 1);

            return value;
        }

        /// <summary>
        /// Reads a big-endian 32-bit integer and moves the position past it.
        /// </summary>
        protected static int ReadInt32(byte[] data, ref int position, int end)
        {
            CheckAvailable(position, 4, end);
            int value = (data[position] << 24) | (data[position + 1] << 16) | (data[position + 2] << 8) | data[position + 3];
            position += 4;

            return value;
        }

        /// <summary>
        /// Reads a big-endian 64-bit integer and moves the position past it.
        /// </summary>
        protected static long ReadInt64(byte[] data, ref int position, int end)
        {
            long high = ReadInt32(data, ref position, end);
            long low = (uint)ReadInt32(data, ref position, end);

            return (high << 32) | low;
        }

        /// <summary>
        /// Throws unless count bytes remain from the position.
        /// </summary>
        protected static void CheckAvailable(int position, int count, int end)
        {
            if (count < 0 || position + count > end)
            {
                throw new FormatException("The OSC packet ends too early.");
            }
        }

        /// <summary>
        /// Rounds a position up to the next multiple of four.
        /// </summary>
        protected static int Align(int position)
        {
            return (position + 3) & ~3;
        }

        #endregion

        private IPEndPoint mSourceEndPoint;
    }
}
