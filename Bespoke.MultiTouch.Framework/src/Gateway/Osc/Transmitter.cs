/*
 * Publishes touch points from an FtirSurface over OSC. On each surface frame, it sends an alive
 * message with every active point ID, bundled with point messages for points that are new or whose
 * rectangle changed. When the surface first empties, it sends one alive message with no arguments.
 * A 250 ms timer expires subscribers whose time to live has run out. The same timer sends
 * heartbeats every 10 s in Subscribe mode and resends alive every 5 s. SendToAll chooses
 * destinations by transmission mode. The static encode and decode helpers fix the wire format that
 * Receiver parses.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Bespoke.Common.Osc;
using System.Drawing;
using System.Timers;
using Bespoke.Common.Net;

namespace Bespoke.MultiTouch.Framework.Gateway.Osc
{
    public class Transmitter
    {
        /// <summary>
        /// These addresses are shared with Receiver, and both sides must use the same strings.
        /// </summary>
        public const string RootContainer = "/gateway";
        public const string PointMethod = "/gateway/point";
        public const string AliveMethod = "/gateway/alive";
        public const string SubscribeMethod = "/gateway/subscribe";
        public const string UnsubscribeMethod = "/gateway/unsubscribe";
        public const string HeartbeatMethod = "/gateway/heartbeat";

        /// <summary>
        /// Point data goes to the transmission port, and subscribe, unsubscribe and heartbeat
        /// traffic uses the subscription port.
        /// </summary>
        public static readonly int DefaultTransmissionPort = 5101;
        public static readonly int DefaultSubscriptionPort = 5102;

        /// <summary>
        /// Intervals are checked only on timer ticks, so a send happens at the first tick past the
        /// interval. For example, an alive resend happens about 5.25 s after the last one.
        /// </summary>
        private static readonly TimeSpan AliveResendTimeSpan = TimeSpan.FromSeconds(5);
        private static readonly TimeSpan HeartbeatTimeSpan = TimeSpan.FromSeconds(10);
        private static readonly double TimerInterval = 250;

        private FtirSurface mFtirSurface;
        private OscServer mSubscriptionServer;
        /// <summary>
        /// Keyed by IP address only, so a repeated subscribe from the same address keeps one entry.
        /// The dictionary also serves as the lock for subscriber access.
        /// </summary>
        private Dictionary<IPAddress, RemoteEndPoint> mRemoteEndPoints;
        private IPEndPoint mLocalEndPoint;
        private int mPort;
        /// <summary>
        /// The previous frame's points, used to detect which points are new or have moved.
        /// </summary>
        private FtirPointCollection mLastFtirPoints;
        private DateTime mLastAliveSend;
        private DateTime mLastHeartbeatSend;
        private DateTime mLastUpdateTime;
        private TimeSpan mTimeElapsedSinceLastUpdate;
        private System.Timers.Timer mTimer;
        /// <summary>
        /// Set when a frame has points and cleared once an empty alive has been sent, so each
        /// change from some points to none sends exactly one empty alive.
        /// </summary>
        private bool mSendZeroPointsDetected;
        private IPEndPoint mMulticastAddress;
        private IPEndPoint mBroadcastAddress;
        private TransmissionType mTransmissionType;

        public FtirSurface FtirSurface { get { return mFtirSurface; } }

        public int Port { get { return mPort; } }

        /// <summary>
        /// mMulticastAddress is assigned only in Multicast mode. In any other mode it is null, and
        /// reading this property throws NullReferenceException.
        /// </summary>
        public IPAddress MulticastAddress { get { return mMulticastAddress.Address; } }

        public TransmissionType TransmissionType { get { return mTransmissionType; } }

        /// <summary>
        /// Defaults to Local mode on the default transmission port with no multicast address.
        /// </summary>
        public Transmitter() 
            : this(DefaultTransmissionPort, null, TransmissionType.Local)
        {
        }

        public Transmitter(IPAddress multicastAddress)
            : this(DefaultTransmissionPort, multicastAddress, TransmissionType.Multicast)
        {
        }

        public Transmitter(int port, IPAddress multicastAddress, TransmissionType transmissionType)
        {
            mPort = port;
            mTransmissionType = transmissionType;

            switch (mTransmissionType)
            {
                case TransmissionType.Subscribe:
                    // The subscription server always listens on the default subscription port,
                    // whatever the data port is.
                    mSubscriptionServer = new OscServer(DefaultSubscriptionPort);
                    mSubscriptionServer.RegisterMethod(SubscribeMethod);
                    mSubscriptionServer.RegisterMethod(UnsubscribeMethod);
                    mSubscriptionServer.RegisterMethod(HeartbeatMethod);
                    mSubscriptionServer.MessageReceived += new OscMessageReceivedHandler(mSubscriptionServer_MessageReceived);
                    break;
                case TransmissionType.Multicast:
                    // Multicast mode needs a group address, and Trace.Assert reports its absence.
                    System.Diagnostics.Trace.Assert(multicastAddress != null);
                    mMulticastAddress = new IPEndPoint(multicastAddress, mPort);
                    break;
                case TransmissionType.Broadcast:
                case TransmissionType.LocalBroadcast:
                case TransmissionType.Both:
                    // Both broadcast modes and Both send to the limited broadcast address on the
                    // data port.
                    mBroadcastAddress = new IPEndPoint(IPAddress.Broadcast, mPort);
                    break;
            }

            mRemoteEndPoints = new Dictionary<IPAddress, RemoteEndPoint>();
            mLastFtirPoints = new FtirPointCollection();

            // Every outgoing packet uses this loopback endpoint as its source. In Local mode it is
            // also the destination, as in LocalBroadcast and Both modes.
            mLocalEndPoint = new IPEndPoint(IPAddress.Loopback, mPort);

            // The surface event is hooked here, but frames and timer ticks begin only after Start.
            mFtirSurface = new FtirSurface();
            mFtirSurface.FtirFrameReceived += new FtirSurface.FtirFrameReceivedHandler(mFtirSurface_FtirFrameReceived);

            mTimer = new System.Timers.Timer(TimerInterval);
            mTimer.Elapsed += new ElapsedEventHandler(mTimer_Elapsed);
        }

        public void Start()
        {
            // Resetting the send times delays the first timed alive by 5 s and the first heartbeat
            // by 10 s after Start.
            mLastAliveSend = DateTime.Now;
            mLastHeartbeatSend = DateTime.Now;
            mLastUpdateTime = DateTime.Now;
            mTimeElapsedSinceLastUpdate = TimeSpan.Zero;

            // Clearing the baseline makes every point on the first frame count as updated.
            mLastFtirPoints.Clear();

            if (mTransmissionType == TransmissionType.Subscribe)
            {
                mSubscriptionServer.Start();
            }

            mFtirSurface.Start();
            mTimer.Start();
        }

        public void Stop()
        {
            mLastFtirPoints.Clear();

            // Subscribers are dropped on Stop, so each receiver must subscribe again after a
            // restart.
            ClearRemoteEndPoints();
            mTimer.Stop();

            if (mTransmissionType == TransmissionType.Subscribe)
            {
                mSubscriptionServer.Stop();
            }

            mFtirSurface.Stop();
        }

        /// <summary>
        /// Argument order and types must match FtirPointFromOscMessage and Receiver.IsPointMessage.
        /// ToBinary keeps the DateTime kind along with the ticks.
        /// </summary>
        public static OscMessage FtirPointToOscMessage(FtirPoint ftirPoint, IPEndPoint sourceEndPoint)
        {
            OscMessage message = new OscMessage(sourceEndPoint, PointMethod);

            message.Append(ftirPoint.ID.ToString());
            message.Append(ftirPoint.Rectangle.Location.X);
            message.Append(ftirPoint.Rectangle.Location.Y);
            message.Append(ftirPoint.Rectangle.Width);
            message.Append(ftirPoint.Rectangle.Height);
            message.Append(ftirPoint.TimeStamp.ToBinary());
            message.Append(ftirPoint.Speed);
            message.Append(ftirPoint.Direction.X);
            message.Append(ftirPoint.Direction.Y);
            message.Append(ftirPoint.Duration.Ticks);

            return message;
        }

        /// <summary>
        /// No validation is done here, and a wrong argument type throws InvalidCastException.
        /// Receiver validates messages before calling this.
        /// </summary>
        public static FtirPoint FtirPointFromOscMessage(OscMessage message)
        {
            Guid id = new Guid((string)message.Data[0]);
            int x = (int)message.Data[1];
            int y = (int)message.Data[2];
            int width = (int)message.Data[3];
            int height = (int)message.Data[4];
            Rectangle rectangle = new Rectangle(x, y, width, height);
            DateTime timeStamp = DateTime.FromBinary((long)message.Data[5]);
            float speed = (float)message.Data[6];
            Bespoke.Common.LinearAlgebra.Vector2 direction = new Bespoke.Common.LinearAlgebra.Vector2((float)message.Data[7], (float)message.Data[8]);
            TimeSpan duration = new TimeSpan((long)message.Data[9]);

            return new FtirPoint(id, rectangle, timeStamp, speed, direction, duration);
        }

        private void mSubscriptionServer_MessageReceived(object sender, OscMessageReceivedEventArgs e)
        {
            OscMessage message = e.Message;

            switch (message.Address)
            {
                case SubscribeMethod:
                    // The subscriber is stored by source address only, and data is later sent to
                    // that address on this transmitter's data port, not to the source port.
                    AddRemoteEndPoint(message.SourceEndPoint.Address);
                    break;
                case UnsubscribeMethod:
                    RemoveRemoteEndPoint(message.SourceEndPoint.Address);
                    break;
                case HeartbeatMethod:

                    lock (mRemoteEndPoints)
                    {
                        // A heartbeat from an address that has not subscribed is ignored. A known
                        // subscriber's time to live is reset to the full 25 s.
                        if (mRemoteEndPoints.ContainsKey(message.SourceEndPoint.Address))
                        {
                            RemoteEndPoint remote = mRemoteEndPoints[message.SourceEndPoint.Address];
                            remote.TimeToLive = RemoteEndPoint.DefaultTimeToLive;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// This is our watchdog mechanism to determine remote endpoint client subscribers
        /// that expire.
        /// </summary>
        void mTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The real time between ticks is measured, so late ticks still age subscribers
            // correctly.
            mTimeElapsedSinceLastUpdate = DateTime.Now - mLastUpdateTime;
            mLastUpdateTime = DateTime.Now;

            lock (mRemoteEndPoints)
            {
                if (mRemoteEndPoints.Count > 0)
                {
                    RemoteEndPoint[] remotes = new RemoteEndPoint[mRemoteEndPoints.Count];
                    mRemoteEndPoints.Values.CopyTo(remotes, 0);

                    foreach (RemoteEndPoint remote in remotes)
                    {
                        // For example, a subscriber whose heartbeats stop expires after about 25
                        // s, roughly 100 ticks at 250 ms.
                        remote.TimeToLive = remote.TimeToLive - mTimeElapsedSinceLastUpdate;
                        if (remote.TimeToLive <= TimeSpan.Zero)
                        {
                            // Removal is safe because the loop runs over the copied array, not the
                            // dictionary.
                            mRemoteEndPoints.Remove(remote.IPEndPoint.Address);
                        }
                    }
                }
            }

            // In Subscribe mode nothing is sent while there are no subscribers. Other modes always
            // send.
            if (mRemoteEndPoints.Count > 0 || mTransmissionType != TransmissionType.Subscribe)
            {
                // Ping the subscribers (and network targets) to let them know we are still alive
                if (mTransmissionType == TransmissionType.Subscribe)
                {
                    if (DateTime.Now - mLastHeartbeatSend > HeartbeatTimeSpan)
                    {
                        OscMessage heartbeat = new OscMessage(mLocalEndPoint, HeartbeatMethod);
                        SendToAll(heartbeat);
                        mLastHeartbeatSend = DateTime.Now;
                    }
                }

                if (DateTime.Now - mLastAliveSend > AliveResendTimeSpan)
                {
                    // The resend uses the surface's current points. If there are none, the alive
                    // message has no arguments, which tells receivers to clear.
                    FtirPointCollection currentFtirPoints = mFtirSurface.CurrentFtirPoints;
                    OscMessage alive = new OscMessage(mLocalEndPoint, AliveMethod);

                    foreach (FtirPoint ftirPoint in currentFtirPoints)
                    {
                        alive.Append(ftirPoint.ID.ToString());
                    }

                    SendToAll(alive);

                    mLastAliveSend = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// A point is returned when its ID was missing from the last frame or its rectangle
        /// differs. Points that disappeared are not returned, because the alive message reports
        /// removals. For example, if A is unchanged, B has moved and C is new, the result is B and
        /// C.
        /// </summary>
        public FtirPointCollection GetUpdatedFtirPoints(FtirPointCollection currentFtirPoints)
        {
            FtirPointCollection updatedFtirPoints = new FtirPointCollection();

            foreach (FtirPoint ftirPoint in currentFtirPoints)
            {
                FtirPoint lastFtirPoint = mLastFtirPoints[ftirPoint.ID];

                if (lastFtirPoint == null || lastFtirPoint.Rectangle != ftirPoint.Rectangle)
                {
                    updatedFtirPoints.Add(ftirPoint);
                }
            }

            return updatedFtirPoints;
        }

        void mFtirSurface_FtirFrameReceived(object sender, FtirFrameReceivedEventArgs e)
        {
            if (mRemoteEndPoints.Count > 0 || mTransmissionType != TransmissionType.Subscribe)
            {
                // We send out an alive message that lists all of the active point UID's
                FtirPointCollection currentFtirPoints = mFtirSurface.CurrentFtirPoints;

                if (currentFtirPoints.Count > 0)
                {
                    OscMessage alive = new OscMessage(mLocalEndPoint, AliveMethod);

                    foreach (FtirPoint ftirPoint in currentFtirPoints)
                    {
                        alive.Append(ftirPoint.ID.ToString());
                    }

                    // Determine points that have changed rectangles
                    FtirPointCollection updatedFtirPoints = GetUpdatedFtirPoints(currentFtirPoints);

                    // When no point changed, nothing is sent for this frame, not even the alive
                    // message. The timer's 5 s alive resend covers that gap.
                    if (updatedFtirPoints.Count > 0)
                    {
                        OscBundle bundle = new OscBundle(mLocalEndPoint);
                        // The alive message goes first in the bundle, followed by one point
                        // message per changed point.
                        bundle.Append(alive);

                        foreach (FtirPoint updatedFtirPoint in updatedFtirPoints)
                        {
                            bundle.Append(Transmitter.FtirPointToOscMessage(updatedFtirPoint, mLocalEndPoint));
                        }

                        SendToAll(bundle);
                    }

                    mSendZeroPointsDetected = true;
                    // The baseline is replaced only on frames that have points. On an empty frame
                    // it keeps its last contents.
                    currentFtirPoints.Clone(ref mLastFtirPoints);
                }
                else
                {
                    // Special case for when no points are detected (encompasses the case when a remote
                    // client connects when nothing is on the surface)
                    if (mSendZeroPointsDetected)
                    {
                        // There are no active points, broadcast a alive message with no data
                        // this is the special case for informing listener programs that there are no active points
                        OscMessage alive = new OscMessage(mLocalEndPoint, AliveMethod);
                        SendToAll(alive);

                        mSendZeroPointsDetected = false;
                    }
                }
            }
        }

        /// <summary>
        /// In Subscribe mode, the loop over subscribers holds the dictionary lock. LocalBroadcast
        /// and Both send each packet twice: to loopback and to the broadcast address.
        /// </summary>
        private void SendToAll(OscPacket oscPacket)
        {
            switch (mTransmissionType)
            {
                case TransmissionType.Subscribe:
                    lock (mRemoteEndPoints)
                    {
                        foreach (RemoteEndPoint remote in mRemoteEndPoints.Values)
                        {
                            oscPacket.Send(remote.IPEndPoint);
                        }
                    }
                    break;
                case TransmissionType.Multicast:
                    oscPacket.Send(mMulticastAddress);
                    break;
                case TransmissionType.Broadcast:
                    oscPacket.Send(mBroadcastAddress);
                    break;
                case TransmissionType.LocalBroadcast:
                case TransmissionType.Both:
                    oscPacket.Send(mLocalEndPoint);
                    oscPacket.Send(mBroadcastAddress);
                    break;
                case TransmissionType.Local:
                    oscPacket.Send(mLocalEndPoint);
                    break;
            }
        }

        private void AddRemoteEndPoint(IPAddress ipAddress)
        {
            lock (mRemoteEndPoints)
            {
                if (!mRemoteEndPoints.ContainsKey(ipAddress))
                {
                    // The stored endpoint uses this transmitter's data port with the subscriber's
                    // address.
                    mRemoteEndPoints.Add(ipAddress, new RemoteEndPoint(new IPEndPoint(ipAddress, mPort), RemoteEndPoint.DefaultTimeToLive));
                }
            }
        }

        private void RemoveRemoteEndPoint(IPAddress ipAddress)
        {
            lock (mRemoteEndPoints)
            {
                mRemoteEndPoints.Remove(ipAddress);
            }
        }

        private void ClearRemoteEndPoints()
        {
            lock (mRemoteEndPoints)
            {
                mRemoteEndPoints.Clear();
            }
        }

        /// <summary>
        /// A subscriber entry whose time to live the timer counts down and a heartbeat resets.
        /// </summary>
        private class RemoteEndPoint
        {
            /// <summary>
            /// 25 s is two and a half heartbeat intervals, so one lost heartbeat reply does not
            /// drop a subscriber.
            /// </summary>
            public static readonly TimeSpan DefaultTimeToLive = TimeSpan.FromSeconds(25);

            private IPEndPoint mIPEndPoint;
            private TimeSpan mTimeToLive;

            public IPEndPoint IPEndPoint { get { return mIPEndPoint; } }

            public TimeSpan TimeToLive { get { return mTimeToLive; } set { mTimeToLive = value; } }

            public RemoteEndPoint(IPEndPoint ipEndPoint, TimeSpan timeToLive)
            {
                mIPEndPoint = ipEndPoint;
                mTimeToLive = timeToLive;
            }
        }
    }
}
