/*
 * An OSC 1.0 message: an address, a type tag string and the arguments. The argument types are
 * int32 (i), int64 (h), float32 (f), string (s) and blob (b).
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace Bespoke.Common.Osc
{
    /// <summary>
    /// An OSC message.
    /// </summary>
    public class OscMessage : OscPacket
    {
        #region Properties

        /// <summary>
        /// Gets the address of the message, for example "/gateway/point".
        /// </summary>
        public string Address
        {
            get { return mAddress; }
        }

        /// <summary>
        /// Gets a copy of the arguments in order: int, long, float, string or byte[] values.
        /// </summary>
        public object[] Data
        {
            get { return mData.ToArray(); }
        }

        /// <summary>
        /// Gets false: a message is not a bundle.
        /// </summary>
        public override bool IsBundle
        {
            get { return false; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a message with no arguments.
        /// </summary>
        /// <param name="sourceEndPoint">The end point the message comes from.</param>
        /// <param name="address">The address of the message; it starts with '/'.</param>
        public OscMessage(IPEndPoint sourceEndPoint, string address)
            : base(sourceEndPoint)
        {
            Assert.ParamIsNotNull("address", address);
            Assert.IsTrue("address", address.StartsWith("/"));

            mAddress = address;
            mData = new List<object>();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Appends an argument.
        /// </summary>
        /// <param name="value">An int, long, float, string or byte[] value.</param>
        /// <returns>The index of the argument.</returns>
        /// <exception cref="ArgumentException">The value is of another type.</exception>
        public int Append(object value)
        {
            Assert.ParamIsNotNull("value", value);
            TypeTag(value);

            mData.Add(value);

            return mData.Count - 1;
        }

        /// <summary>
        /// Gets the message in its OSC 1.0 binary form.
        /// </summary>
        public override byte[] ToByteArray()
        {
            List<byte> output = new List<byte>();
            WriteString(output, mAddress);

            string typeTags = ",";
            foreach (object value in mData)
            {
                typeTags += TypeTag(value);
            }
            WriteString(output, typeTags);

            foreach (object value in mData)
            {
                switch (TypeTag(value))
                {
                    case 'i':
                        WriteInt32(output, (int)value);
                        break;
                    case 'h':
                        WriteInt64(output, (long)value);
                        break;
                    case 'f':
                        WriteInt32(output, BitConverter.ToInt32(BitConverter.GetBytes((float)value), 0));
                        break;
                    case 's':
                        WriteString(output, (string)value);
                        break;
                    case 'b':
                        byte[] blob = (byte[])value;
                        WriteInt32(output, blob.Length);
                        output.AddRange(blob);
                        Pad(output);
                        break;
                }
            }

            return output.ToArray();
        }

        #endregion

        #region Encoding

        /// <summary>
        /// Reads a message from part of a byte array.
        /// </summary>
        internal static new OscMessage FromByteArray(IPEndPoint sourceEndPoint, byte[] data, int start, int count)
        {
            int end = start + count;
            int position = start;

            string address = ReadString(data, ref position, end);
            if (!address.StartsWith("/"))
            {
                throw new FormatException("An OSC address starts with '/'.");
            }

            OscMessage message = new OscMessage(sourceEndPoint, address);

            // A message from an OSC implementation older than 1.0 may end after its address.
            if (position == end)
            {
                return message;
            }

            string typeTags = ReadString(data, ref position, end);
            if (!typeTags.StartsWith(","))
            {
                throw new FormatException("An OSC type tag string starts with ','.");
            }

            for (int index = 1; index < typeTags.Length; index++)
            {
                switch (typeTags[index])
                {
                    case 'i':
                        message.mData.Add(ReadInt32(data, ref position, end));
                        break;
                    case 'h':
                        message.mData.Add(ReadInt64(data, ref position, end));
                        break;
                    case 'f':
                        message.mData.Add(BitConverter.ToSingle(BitConverter.GetBytes(ReadInt32(data, ref position, end)), 0));
                        break;
                    case 's':
                        message.mData.Add(ReadString(data, ref position, end));
                        break;
                    case 'b':
                        int length = ReadInt32(data, ref position, end);
                        CheckAvailable(position, length, end);
                        byte[] blob = new byte[length];
                        Array.Copy(data, position, blob, 0, length);
                        message.mData.Add(blob);
                        position = Align(position + length);
                        break;
                    default:
                        throw new FormatException("Unknown OSC type tag '" + typeTags[index] + "'.");
                }
            }

            return message;
        }

        /// <summary>
        /// Gets the type tag of a value.
        /// </summary>
        /// <exception cref="ArgumentException">The value is of a type OSC messages do not carry.</exception>
        private static char TypeTag(object value)
        {
            if (value is int)
            {
                return 'i';
            }
            else if (value is long)
            {
                return 'h';
            }
            else if (value is float)
            {
                return 'f';
            }
            else if (value is string)
            {
                return 's';
            }
            else if (value is byte[])
            {
                return 'b';
            }
            else
            {
                throw new ArgumentException("Unsupported OSC argument type: " + value.GetType().FullName, "value");
            }
        }

        #endregion

        private string mAddress;
        private List<object> mData;
    }
}
