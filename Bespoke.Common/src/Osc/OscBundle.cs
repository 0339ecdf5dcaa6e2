/*
 * An OSC 1.0 bundle: "#bundle", a time tag and the contained messages and bundles, each preceded
 * by its size. Bundles made here carry the time tag "immediately"; received time tags are read
 * over, and the contents are handled on arrival.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace Bespoke.Common.Osc
{
    /// <summary>
    /// An OSC bundle.
    /// </summary>
    public class OscBundle : OscPacket
    {
        /// <summary>
        /// The first element of every bundle.
        /// </summary>
        public const string BundlePrefix = "#bundle";

        /// <summary>
        /// The time tag meaning "immediately".
        /// </summary>
        public const long ImmediateTimeTag = 1;

        #region Properties

        /// <summary>
        /// Gets a copy of the contained messages and bundles in order.
        /// </summary>
        public OscPacket[] Packets
        {
            get { return mPackets.ToArray(); }
        }

        /// <summary>
        /// Gets true: this is a bundle.
        /// </summary>
        public override bool IsBundle
        {
            get { return true; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates an empty bundle.
        /// </summary>
        /// <param name="sourceEndPoint">The end point the bundle comes from.</param>
        public OscBundle(IPEndPoint sourceEndPoint)
            : base(sourceEndPoint)
        {
            mPackets = new List<OscPacket>();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Appends a message or a bundle.
        /// </summary>
        /// <param name="packet">The message or bundle to append.</param>
        /// <returns>The index of the packet in the bundle.</returns>
        public int Append(OscPacket packet)
        {
            Assert.ParamIsNotNull("packet", packet);

            mPackets.Add(packet);

            return mPackets.Count - 1;
        }

        /// <summary>
        /// Gets the bundle in its OSC 1.0 binary form.
        /// </summary>
        public override byte[] ToByteArray()
        {
            List<byte> output = new List<byte>();
            WriteString(output, BundlePrefix);
            WriteInt64(output, ImmediateTimeTag);

            foreach (OscPacket packet in mPackets)
            {
                byte[] element = packet.ToByteArray();
                WriteInt32(output, element.Length);
                output.AddRange(element);
            }

            return output.ToArray();
        }

        #endregion

        #region Encoding

        /// <summary>
        /// Reads a bundle from part of a byte array.
        /// </summary>
        internal static new OscBundle FromByteArray(IPEndPoint sourceEndPoint, byte[] data, int start, int count)
        {
            int end = start + count;
            int position = start;

            if (ReadString(data, ref position, end) != BundlePrefix)
            {
                throw new FormatException("An OSC bundle starts with \"#bundle\".");
            }

            ReadInt64(data, ref position, end);

            OscBundle bundle = new OscBundle(sourceEndPoint);
            while (position < end)
            {
                int size = ReadInt32(data, ref position, end);
                CheckAvailable(position, size, end);
                bundle.mPackets.Add(OscPacket.FromByteArray(sourceEndPoint, data, position, size));
                position += size;
            }

            return bundle;
        }

        #endregion

        private List<OscPacket> mPackets;
    }
}
