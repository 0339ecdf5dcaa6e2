/*
 * Listens for gateway OSC messages and keeps a collection of live touch points keyed by ID. Point
 * messages add a point, or replace the stored point when the incoming timestamp is newer. Alive
 * messages list the IDs that still exist. Stored points missing from that list are removed, and
 * AliveMessageReceived is raised. In Subscribe mode, Start sends a subscribe request to the
 * transmitter's subscription port, each incoming heartbeat is answered with a heartbeat, and Stop
 * sends an unsubscribe. Malformed messages are dropped without error.
 */
using System;
using System.Collections.Generic;
using Bespoke.Common.Osc;
using System.Net;
using Bespoke.Common.Net;

namespace Bespoke.MultiTouch.Framework.Gateway.Osc
{
    public class Receiver
    {
        public delegate void AliveMessageReceivedHandler(object sender, EventArgs e);

        /// <summary>
        /// Raised after each valid alive message, once pruning is done and the lock is released.
        /// </summary>
        public event AliveMessageReceivedHandler AliveMessageReceived;

        private IPEndPoint mLocalEndPoint;
        private IPEndPoint mSubscriptionEndPoint;
        private OscServer mOscServer;
        private OscMessage mHeartbeatMessage;
        private int mPort;
        private TransmissionType mTransmissionType;
        
        /// <summary>
        /// Rebuilt from each alive message. It is used only inside the message handler.
        /// </summary>
        private List<Guid> mActivePointUIDs;
        private FtirPointCollection mCurrentFtirPoints;

        public FtirPointCollection CurrentFtirPoints
        {
            get
            {
                lock (this)
                {
                    // A copy taken under the lock, so callers can enumerate it while the server
                    // thread changes the live collection.
                    return new FtirPointCollection(mCurrentFtirPoints);
                }
            }
        }

        public int Port { get { return mPort; } }

        public TransmissionType TransmissionType { get { return mTransmissionType; } }

        /// <summary>
        /// Defaults to loopback, the default transmission port and Local mode.
        /// </summary>
        public Receiver()
            : this(IPAddress.Loopback, Transmitter.DefaultTransmissionPort, TransmissionType.Local)
        {
        }

        public Receiver(int port)
            : this(IPAddress.Loopback, port, TransmissionType.Local)
        {
        }

        /// <summary>
        /// Passing a transmitter address without a mode selects Subscribe mode.
        /// </summary>
        public Receiver(IPAddress transmitterAddress)
            : this(transmitterAddress, Transmitter.DefaultTransmissionPort, TransmissionType.Subscribe)
        {
        }

        public Receiver(IPAddress transmitterAddress, int port)
            : this(transmitterAddress, port, TransmissionType.Subscribe)
        {
        }

        public Receiver(IPAddress transmitterAddress, int port, TransmissionType transmissionType)
        {
            // Source endpoint for subscribe, unsubscribe and heartbeat messages: loopback at the
            // default subscription port, whatever port is passed in.
            mLocalEndPoint = new IPEndPoint(IPAddress.Loopback, Transmitter.DefaultSubscriptionPort);
            mPort = port;
            mTransmissionType = transmissionType;

            mCurrentFtirPoints = new FtirPointCollection();
            mActivePointUIDs = new List<Guid>();

            switch (mTransmissionType)
            {
                case TransmissionType.Subscribe:

                    mSubscriptionEndPoint = new IPEndPoint(transmitterAddress, Transmitter.DefaultSubscriptionPort);
                    // Built once and reused for every heartbeat reply.
                    mHeartbeatMessage = new OscMessage(mLocalEndPoint, Transmitter.HeartbeatMethod);

                    mOscServer = new OscServer(transmitterAddress, mPort, null, mTransmissionType);
                    // Heartbeats are registered only in Subscribe mode, because only subscribers
                    // are pinged.
                    mOscServer.RegisterMethod(Transmitter.HeartbeatMethod);
                    break;

                case TransmissionType.Multicast:

                    // In Multicast mode the server is created on loopback, and the transmitter
                    // address goes in the third argument instead of the first.
                    mOscServer = new OscServer(IPAddress.Loopback, mPort, transmitterAddress, mTransmissionType);
                    break;
                case TransmissionType.Broadcast:
                case TransmissionType.LocalBroadcast:
                case TransmissionType.Both:
                case TransmissionType.Local:

                    mOscServer = new OscServer(transmitterAddress, mPort, null, mTransmissionType);
                    break;
            }

            // Point and alive messages are registered in every mode.
            mOscServer.RegisterMethod(Transmitter.PointMethod);
            mOscServer.RegisterMethod(Transmitter.AliveMethod);
            mOscServer.MessageReceived += new OscMessageReceivedHandler(mOscServer_MessageReceived);
        }

        public void Start()
        {
            // The server is started before the subscribe request goes out, so packets sent in
            // reply have a listener.
            mOscServer.Start();

            if (mTransmissionType == TransmissionType.Subscribe)
            {
                OscMessage subscribe = new OscMessage(mLocalEndPoint, Transmitter.SubscribeMethod);
                subscribe.Send(mSubscriptionEndPoint);
            }
        }

        public void Stop()
        {
            // The unsubscribe is sent while the server is still running, and the server is stopped
            // afterwards.
            if (mTransmissionType == TransmissionType.Subscribe)
            {
                OscMessage unsubscribe = new OscMessage(mLocalEndPoint, Transmitter.UnsubscribeMethod);
                unsubscribe.Send(mSubscriptionEndPoint);
            }

            mOscServer.Stop();
        }

        void mOscServer_MessageReceived(object sender, OscMessageReceivedEventArgs e)
        {
            OscMessage message = e.Message;

            switch (message.Address)
            {
                case Transmitter.PointMethod:
                    // Point messages that fail validation are ignored, so the casts in
                    // FtirPointFromOscMessage cannot throw here.
                    if (!IsPointMessage(message))
                    {
                        break;
                    }

                    FtirPoint receivedFtirPoint = Transmitter.FtirPointFromOscMessage(message);
                    lock (this)
                    {
                        // The indexer looks up by point ID, and the code relies on it returning
                        // null when the ID is absent.
                        FtirPoint currentFtirPoint = mCurrentFtirPoints[receivedFtirPoint.ID];

                        if (currentFtirPoint == null)
                        {
                            // This is a new point
                            mCurrentFtirPoints.Add(receivedFtirPoint);
                        }
                        else
                        {
                            // replace with the newer point
                            if (currentFtirPoint.TimeStamp < receivedFtirPoint.TimeStamp)
                            {
                                // An equal or older timestamp leaves the stored point in place, so
                                // reordered packets cannot roll a point back.
                                mCurrentFtirPoints.Remove(currentFtirPoint);
                                mCurrentFtirPoints.Add(receivedFtirPoint);
                            }
                        }
                    }
                    break;
                case Transmitter.AliveMethod:

                    // An invalid alive message is ignored completely: no pruning is done and no
                    // event is raised.
                    if (!IsAliveMessage(message))
                    {
                        break;
                    }
                    
                    // Build out the active points uid collection
                    mActivePointUIDs.Clear();

                    // Each entry was already checked by IsAliveMessage, so the cast and the Guid
                    // parse cannot fail here.
                    for (int index = 0; index < message.Data.Length; index++)
                    {
                        string sUid = (string)message.Data[index];
                        Guid uid = new Guid(sUid);
                        mActivePointUIDs.Add(uid);
                    }

                    lock (this)
                    {
                        // The loop runs over an array snapshot, so removing items does not disturb
                        // enumeration. For example, if A, B and C are stored and the alive message
                        // lists A and C, B is removed. An empty alive message removes every point.
                        FtirPoint[] currentFtirPoints = mCurrentFtirPoints.ToArray();

                        foreach (FtirPoint ftirPoint in currentFtirPoints)
                        {
                            if (!mActivePointUIDs.Contains(ftirPoint.ID))
                            {
                                mCurrentFtirPoints.Remove(ftirPoint);
                            }
                        }
                    }

                    OnAliveMessageReceived();
                    break;
                case Transmitter.HeartbeatMethod:

                    // Heartbeats are answered only in Subscribe mode, which keeps the
                    // transmitter's entry for this receiver alive.
                    if (mTransmissionType == TransmissionType.Subscribe)
                    {
                        mHeartbeatMessage.Send(mSubscriptionEndPoint);
                    }
                    break;
            }
        }

        /// <summary>
        /// Checks the layout written by Transmitter.FtirPointToOscMessage: a GUID string, four ints
        /// for the rectangle, a long binary timestamp, three floats for speed and direction, and
        /// long duration ticks. Arguments after the tenth are allowed.
        /// </summary>
        private static bool IsPointMessage(OscMessage message)
        {
            if (message.Data == null || message.Data.Length < 10)
            {
                return false;
            }

            Guid uid;
            if (!TryParseGuid(message.Data[0], out uid))
            {
                return false;
            }

            if (!(message.Data[1] is int && message.Data[2] is int && message.Data[3] is int && message.Data[4] is int
                && message.Data[5] is long && message.Data[6] is float && message.Data[7] is float
                && message.Data[8] is float && message.Data[9] is long))
            {
                return false;
            }

            try
            {
                // FromBinary throws ArgumentException when the encoded ticks are out of range, so
                // such messages are rejected.
                DateTime.FromBinary((long)message.Data[5]);
            }
            catch (ArgumentException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// An alive message with no arguments passes, since that is how the transmitter reports
        /// that no points are active. Any argument that is not a GUID string fails the whole
        /// message.
        /// </summary>
        private static bool IsAliveMessage(OscMessage message)
        {
            if (message.Data == null)
            {
                return false;
            }

            Guid uid;
            for (int index = 0; index < message.Data.Length; index++)
            {
                if (!TryParseGuid(message.Data[index], out uid))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns false, with uid set to Guid.Empty, when the value is not a string or cannot be
        /// parsed as a GUID.
        /// </summary>
        private static bool TryParseGuid(object value, out Guid uid)
        {
            uid = Guid.Empty;
            string sUid = value as string;
            if (sUid == null)
            {
                return false;
            }

            try
            {
                uid = new Guid(sUid);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (OverflowException)
            {
                return false;
            }
        }

        private void OnAliveMessageReceived()
        {
            // The null check covers the case where nothing is subscribed to the event.
            if (AliveMessageReceived != null)
            {
                AliveMessageReceived(this, EventArgs.Empty);
            }
        }
    }
}
