/*
 * Receives OSC packets over UDP on a background thread and raises an event for each message whose
 * address was registered. A bundle raises one event per contained message, in order. How the
 * socket listens depends on the transmission type: Local listens on the given address only;
 * Subscribe listens on every interface; Broadcast, LocalBroadcast and Both listen on every
 * interface and share the port with other listeners on this machine; Multicast does the same and
 * joins the group.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Bespoke.Common.Net;

namespace Bespoke.Common.Osc
{
    /// <summary>
    /// Receives OSC messages on a UDP port.
    /// </summary>
    public class OscServer
    {
        /// <summary>
        /// Raised on the server's thread for each received message whose address is registered.
        /// </summary>
        public event OscMessageReceivedHandler MessageReceived;

        #region Constructors

        /// <summary>
        /// Creates a server listening for messages sent to the port on any interface of this machine.
        /// </summary>
        /// <param name="port">The port to listen on.</param>
        public OscServer(int port)
            : this(IPAddress.Any, port, null, TransmissionType.Local)
        {
        }

        /// <summary>
        /// Creates a server.
        /// </summary>
        /// <param name="ipAddress">The address listened on in Local mode. In the other modes the server
        /// listens on every interface and this is the address of the sender.</param>
        /// <param name="port">The port to listen on.</param>
        /// <param name="multicastAddress">The group joined in Multicast mode; otherwise unused.</param>
        /// <param name="transmissionType">How the packets are sent to this server.</param>
        public OscServer(IPAddress ipAddress, int port, IPAddress multicastAddress, TransmissionType transmissionType)
        {
            Assert.ParamIsNotNull("ipAddress", ipAddress);
            Assert.IsTrue("port", port >= IPEndPoint.MinPort && port <= IPEndPoint.MaxPort);
            if (transmissionType == TransmissionType.Multicast)
            {
                Assert.ParamIsNotNull("multicastAddress", multicastAddress);
            }

            mIPAddress = ipAddress;
            mPort = port;
            mMulticastAddress = multicastAddress;
            mTransmissionType = transmissionType;
            mMethods = new List<string>();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Registers an address: messages to it raise <see cref="MessageReceived"/>; others are ignored.
        /// </summary>
        /// <param name="address">The message address, for example "/gateway/point".</param>
        public void RegisterMethod(string address)
        {
            Assert.ParamIsNotNull("address", address);

            lock (mMethods)
            {
                if (!mMethods.Contains(address))
                {
                    mMethods.Add(address);
                }
            }
        }

        /// <summary>
        /// Opens the port and starts receiving.
        /// </summary>
        public void Start()
        {
            if (mIsRunning)
            {
                return;
            }

            mSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            try
            {
                switch (mTransmissionType)
                {
                    case TransmissionType.Local:
                        mSocket.Bind(new IPEndPoint(mIPAddress, mPort));
                        break;

                    case TransmissionType.Subscribe:
                        mSocket.Bind(new IPEndPoint(IPAddress.Any, mPort));
                        break;

                    case TransmissionType.Multicast:
                        mSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                        mSocket.Bind(new IPEndPoint(IPAddress.Any, mPort));
                        mSocket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(mMulticastAddress));
                        break;

                    default:
                        mSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                        mSocket.Bind(new IPEndPoint(IPAddress.Any, mPort));
                        break;
                }
            }
            catch
            {
                mSocket.Close();
                mSocket = null;
                throw;
            }

            mIsRunning = true;
            mReceiveThread = new Thread(new ThreadStart(ReceiveLoop));
            mReceiveThread.IsBackground = true;
            mReceiveThread.Name = "OscServer:" + mPort;
            mReceiveThread.Start();
        }

        /// <summary>
        /// Stops receiving and closes the port.
        /// </summary>
        public void Stop()
        {
            if (!mIsRunning)
            {
                return;
            }

            mIsRunning = false;
            if (Thread.CurrentThread != mReceiveThread)
            {
                mReceiveThread.Join();
            }

            mSocket.Close();
            mSocket = null;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Receives datagrams until stopped. A datagram that is not a well-formed OSC packet is dropped.
        /// </summary>
        private void ReceiveLoop()
        {
            Socket socket = mSocket;
            byte[] buffer = new byte[MaxDatagramSize];

            while (mIsRunning)
            {
                int count;
                EndPoint remoteEndPoint = new IPEndPoint(IPAddress.Any, 0);
                try
                {
                    if (!socket.Poll(PollMicroseconds, SelectMode.SelectRead))
                    {
                        continue;
                    }

                    count = socket.ReceiveFrom(buffer, ref remoteEndPoint);
                }
                catch (SocketException)
                {
                    continue;
                }

                OscPacket packet;
                try
                {
                    packet = OscPacket.FromByteArray((IPEndPoint)remoteEndPoint, buffer, 0, count);
                }
                catch (FormatException)
                {
                    continue;
                }

                Dispatch(packet);
            }
        }

        /// <summary>
        /// Raises the event for a message, or for each message of a bundle in order.
        /// </summary>
        private void Dispatch(OscPacket packet)
        {
            if (packet.IsBundle)
            {
                foreach (OscPacket containedPacket in ((OscBundle)packet).Packets)
                {
                    Dispatch(containedPacket);
                }
            }
            else
            {
                OscMessage message = (OscMessage)packet;
                bool registered;
                lock (mMethods)
                {
                    registered = mMethods.Contains(message.Address);
                }

                if (registered && MessageReceived != null)
                {
                    MessageReceived(this, new OscMessageReceivedEventArgs(message));
                }
            }
        }

        #endregion

        private const int MaxDatagramSize = 65536;
        private const int PollMicroseconds = 100000;

        private IPAddress mIPAddress;
        private int mPort;
        private IPAddress mMulticastAddress;
        private TransmissionType mTransmissionType;
        private List<string> mMethods;
        private Socket mSocket;
        private Thread mReceiveThread;
        private volatile bool mIsRunning;
    }
}
