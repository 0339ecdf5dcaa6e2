/*
 * Exposes the camera system's COM interfaces to .NET and turns its outgoing COM events into calls
 * on .NET delegates. Each event provider wraps a connection point container. The first handler
 * added looks up one connection point, and every added handler gets its own sink helper, which is
 * advised on that point and keeps the cookie it was given. When the native side fires an event,
 * the connection point calls the sink, and the sink forwards the call to its one stored delegate.
 * Removing a handler unadvises the matching sink, and removing the last one releases the
 * connection point so that the next add looks it up again.
 */
namespace OptiTrack
{
    using System;
    using System.Collections;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Threading;

    /// <summary>
    /// ClassInterface None means COM callers see only the event interface this sink implements,
    /// with no generated class interface beside it.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden), ClassInterface(ClassInterfaceType.None)]
    public sealed class _INPCameraEvents_SinkHelper : _INPCameraEvents
    {
        /// <summary>
        /// One sink serves one subscription. The provider fills exactly one of the three delegate
        /// fields, so the other callbacks on this sink find null and do nothing.
        /// </summary>
        public _INPCameraEvents_FrameAvailableEventHandler m_FrameAvailableDelegate;
        public _INPCameraEvents_FrameAvailableIdCameraEventHandler m_FrameAvailableIdCameraDelegate;
        /// <summary>
        /// Cookie returned by Advise when this sink was connected. The provider hands it back to
        /// Unadvise when the handler is removed, so it must stay unchanged while the sink is in the
        /// provider's list.
        /// </summary>
        public int m_dwCookie;
        public _INPCameraEvents_SwitchChangeEventHandler m_SwitchChangeDelegate;

        /// <summary>
        /// Internal, so only the providers in this assembly create sinks. All fields start empty
        /// until the provider fills them after Advise succeeds.
        /// </summary>
        internal _INPCameraEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_FrameAvailableDelegate = null;
            this.m_SwitchChangeDelegate = null;
            this.m_FrameAvailableIdCameraDelegate = null;
        }

        /// <summary>
        /// Called by the connection point for every advised sink. The null check is needed because
        /// sinks created for the other two events leave this field empty.
        /// </summary>
        public void FrameAvailable(NPCamera pCamera)
        {
            if (this.m_FrameAvailableDelegate != null)
            {
                this.m_FrameAvailableDelegate(pCamera);
            }
        }

        /// <summary>
        /// The three arguments are forwarded unchanged and in the same order.
        /// </summary>
        public void FrameAvailableIdCamera(NPCamera pCamera, int Group, int Id)
        {
            if (this.m_FrameAvailableIdCameraDelegate != null)
            {
                this.m_FrameAvailableIdCameraDelegate(pCamera, Group, Id);
            }
        }

        public void SwitchChange(NPCamera pCamera, int lNewSwitchState)
        {
            if (this.m_SwitchChangeDelegate != null)
            {
                this.m_SwitchChangeDelegate(pCamera, lNewSwitchState);
            }
        }
    }

    /// <summary>
    /// Subscribes camera event handlers to the native object through COM connection points.
    /// m_ConnectionPoint and m_aEventSinkHelpers are set together by the first add and cleared
    /// together by the last remove.
    /// </summary>
    internal sealed class _INPCameraEvents_EventProvider : _INPCameraEvents_Event, IDisposable
    {
        /// <summary>
        /// Every sink currently advised, so that a remove can find the sink carrying a given
        /// delegate. It is null whenever m_ConnectionPoint is null.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        private IConnectionPoint m_ConnectionPoint;
        private IConnectionPointContainer m_ConnectionPointContainer;

        /// <summary>
        /// The cast throws InvalidCastException if the object does not implement
        /// IConnectionPointContainer, so a wrong object fails here and not on the first add.
        /// </summary>
        public _INPCameraEvents_EventProvider(object container)
        {
            this.m_ConnectionPointContainer = (IConnectionPointContainer) container;
        }

        /// <summary>
        /// The events of _INPCameraEvents_Event, added and removed through the add_ and remove_
        /// methods below.
        /// </summary>
        event _INPCameraEvents_FrameAvailableEventHandler _INPCameraEvents_Event.FrameAvailable { add { this.add_FrameAvailable(value); } remove { this.remove_FrameAvailable(value); } }
        event _INPCameraEvents_SwitchChangeEventHandler _INPCameraEvents_Event.SwitchChange { add { this.add_SwitchChange(value); } remove { this.remove_SwitchChange(value); } }
        event _INPCameraEvents_FrameAvailableIdCameraEventHandler _INPCameraEvents_Event.FrameAvailableIdCamera { add { this.add_FrameAvailableIdCamera(value); } remove { this.remove_FrameAvailableIdCamera(value); } }

        public void add_FrameAvailable(_INPCameraEvents_FrameAvailableEventHandler handler)
        {
            // Locks on the provider itself, so concurrent adds and removes cannot both see a null
            // connection point or change the sink list at the same time. The finally block
            // releases the lock even when a COM call throws.
            Monitor.Enter(this);
            try
            {
                IConnectionPoint point = null;
                // The lookup happens only when no sink is advised, that is on the first add or
                // after the last remove released the point.
                if (this.m_ConnectionPoint == null)
                {
                    Guid guid;
                    // These 16 bytes form the id of the outgoing interface. They must stay
                    // identical in every add method and in Init, because whichever add runs first
                    // picks the connection point that all three events share.
                    byte[] buffer = new byte[] { 0xc5, 0x57, 11, 0xa5, 0x72, 0x74, 0x16, 0x4f, 0xbc, 20, 0x23, 0x45, 0xb8, 210, 0x4b, 0xfd };
                    guid = new Guid(buffer);
                    this.m_ConnectionPointContainer.FindConnectionPoint(ref guid, out point);
                    this.m_ConnectionPoint = point;
                    this.m_aEventSinkHelpers = new ArrayList();
                }
                _INPCameraEvents_SinkHelper sink = new _INPCameraEvents_SinkHelper();
                int pdwCookie = 0;
                // Each add advises a new sink, even for a delegate that was added before. Adding
                // the same handler twice therefore gives two sinks, and the handler is called
                // twice per event.
                this.m_ConnectionPoint.Advise(sink, out pdwCookie);
                // Cookie and delegate are stored only after Advise returns. If Advise throws, the
                // sink is never added to the list.
                sink.m_dwCookie = pdwCookie;
                sink.m_FrameAvailableDelegate = handler;
                this.m_aEventSinkHelpers.Add(sink);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Same steps as add_FrameAvailable, except that the sink's FrameAvailableIdCamera delegate
        /// is the field that gets filled.
        /// </summary>
        public void add_FrameAvailableIdCamera(_INPCameraEvents_FrameAvailableIdCameraEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                IConnectionPoint point = null;
                if (this.m_ConnectionPoint == null)
                {
                    Guid guid;
                    byte[] buffer = new byte[] { 0xc5, 0x57, 11, 0xa5, 0x72, 0x74, 0x16, 0x4f, 0xbc, 20, 0x23, 0x45, 0xb8, 210, 0x4b, 0xfd };
                    guid = new Guid(buffer);
                    this.m_ConnectionPointContainer.FindConnectionPoint(ref guid, out point);
                    this.m_ConnectionPoint = point;
                    this.m_aEventSinkHelpers = new ArrayList();
                }
                _INPCameraEvents_SinkHelper sink = new _INPCameraEvents_SinkHelper();
                int pdwCookie = 0;
                this.m_ConnectionPoint.Advise(sink, out pdwCookie);
                sink.m_dwCookie = pdwCookie;
                sink.m_FrameAvailableIdCameraDelegate = handler;
                this.m_aEventSinkHelpers.Add(sink);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Same steps as add_FrameAvailable, except that the sink's SwitchChange delegate is the
        /// field that gets filled.
        /// </summary>
        public void add_SwitchChange(_INPCameraEvents_SwitchChangeEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                IConnectionPoint point = null;
                if (this.m_ConnectionPoint == null)
                {
                    Guid guid;
                    byte[] buffer = new byte[] { 0xc5, 0x57, 11, 0xa5, 0x72, 0x74, 0x16, 0x4f, 0xbc, 20, 0x23, 0x45, 0xb8, 210, 0x4b, 0xfd };
                    guid = new Guid(buffer);
                    this.m_ConnectionPointContainer.FindConnectionPoint(ref guid, out point);
                    this.m_ConnectionPoint = point;
                    this.m_aEventSinkHelpers = new ArrayList();
                }
                _INPCameraEvents_SinkHelper sink = new _INPCameraEvents_SinkHelper();
                int pdwCookie = 0;
                this.m_ConnectionPoint.Advise(sink, out pdwCookie);
                sink.m_dwCookie = pdwCookie;
                sink.m_SwitchChangeDelegate = handler;
                this.m_aEventSinkHelpers.Add(sink);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        private void Init()
        {
            IConnectionPoint point = null;
            Guid guid;
            byte[] buffer = new byte[] { 0xc5, 0x57, 11, 0xa5, 0x72, 0x74, 0x16, 0x4f, 0xbc, 20, 0x23, 0x45, 0xb8, 210, 0x4b, 0xfd };
            guid = new Guid(buffer);
            this.m_ConnectionPointContainer.FindConnectionPoint(ref guid, out point);
            this.m_ConnectionPoint = point;
            this.m_aEventSinkHelpers = new ArrayList();
        }

        public void remove_FrameAvailable(_INPCameraEvents_FrameAvailableEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                // A null list means no handler was ever added or all have been removed. The call
                // then returns without touching COM.
                if (this.m_aEventSinkHelpers != null)
                {
                    // count is read before RemoveAt, so the test count <= 1 below is true exactly
                    // when the sink being removed is the last one. For example, with one sink
                    // count is 1: after removal the list is empty and the connection point is
                    // released.
                    int count = this.m_aEventSinkHelpers.Count;
                    if (0 < count)
                    {
                        int index = 0;
                        while (true)
                        {
                            _INPCameraEvents_SinkHelper helper = (_INPCameraEvents_SinkHelper) this.m_aEventSinkHelpers[index];
                            // Delegate equality compares target object and method, so a new
                            // delegate built from the same method and instance still finds the
                            // sink. Only the first match is removed, so a handler added twice
                            // needs two removes.
                            if ((helper.m_FrameAvailableDelegate != null) && helper.m_FrameAvailableDelegate.Equals(handler))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                // Unadvise takes the cookie recorded by the add that created this
                                // sink. This ends callbacks to just this subscription.
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                if (count <= 1)
                                {
                                    // Releases the runtime wrapper's reference to the connection
                                    // point and clears both fields together. The next add then
                                    // searches the container again.
                                    Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                            // Stops after the last index. A handler that was never added leaves
                            // the list and the connection untouched.
                            if (++index >= count)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Same search and release rules as remove_FrameAvailable, matching on the
        /// FrameAvailableIdCamera delegate field.
        /// </summary>
        public void remove_FrameAvailableIdCamera(_INPCameraEvents_FrameAvailableIdCameraEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    if (0 < count)
                    {
                        int index = 0;
                        while (true)
                        {
                            _INPCameraEvents_SinkHelper helper = (_INPCameraEvents_SinkHelper) this.m_aEventSinkHelpers[index];
                            if ((helper.m_FrameAvailableIdCameraDelegate != null) && helper.m_FrameAvailableIdCameraDelegate.Equals(handler))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                if (count <= 1)
                                {
                                    Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                            if (++index >= count)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Same search and release rules as remove_FrameAvailable, matching on the SwitchChange
        /// delegate field.
        /// </summary>
        public void remove_SwitchChange(_INPCameraEvents_SwitchChangeEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    if (0 < count)
                    {
                        int index = 0;
                        while (true)
                        {
                            _INPCameraEvents_SinkHelper helper = (_INPCameraEvents_SinkHelper) this.m_aEventSinkHelpers[index];
                            if ((helper.m_SwitchChangeDelegate != null) && helper.m_SwitchChangeDelegate.Equals(handler))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                if (count <= 1)
                                {
                                    Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                            if (++index >= count)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
    }

    /// <summary>
    /// Sink for the collection's events, built on the same one-subscription-per-sink pattern as the
    /// camera sink. ClassInterface None means COM callers see only the event interface.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden), ClassInterface(ClassInterfaceType.None)]
    public sealed class _INPCameraCollectionEvents_SinkHelper : _INPCameraCollectionEvents
    {
        /// <summary>
        /// The provider fills exactly one of these three delegates per sink. The callbacks below
        /// check for null because the other two stay empty.
        /// </summary>
        public _INPCameraCollectionEvents_DeviceArrivalEventHandler m_DeviceArrivalDelegate;
        public _INPCameraCollectionEvents_DeviceRemovalEventHandler m_DeviceRemovalDelegate;
        public _INPCameraCollectionEvents_FrameAvailableIdEventHandler m_FrameAvailableIdDelegate;
        /// <summary>
        /// Cookie from Advise, passed back to Unadvise when the matching handler is removed.
        /// </summary>
        public int m_dwCookie;

        internal _INPCameraCollectionEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_DeviceRemovalDelegate = null;
            this.m_DeviceArrivalDelegate = null;
            this.m_FrameAvailableIdDelegate = null;
        }

        public void DeviceArrival(NPCamera pCamera)
        {
            if (this.m_DeviceArrivalDelegate != null)
            {
                this.m_DeviceArrivalDelegate(pCamera);
            }
        }

        public void DeviceRemoval(NPCamera pCamera)
        {
            if (this.m_DeviceRemovalDelegate != null)
            {
                this.m_DeviceRemovalDelegate(pCamera);
            }
        }

        /// <summary>
        /// The two integers are passed on unchanged and in order.
        /// </summary>
        public void FrameAvailableId(int Group, int Id)
        {
            if (this.m_FrameAvailableIdDelegate != null)
            {
                this.m_FrameAvailableIdDelegate(Group, Id);
            }
        }
    }

    /// <summary>
    /// Has the same lifecycle as the camera event provider, but its own connection point id and
    /// sink type. Arrival, removal and frame-id handlers share one connection point and one sink
    /// list.
    /// </summary>
    internal sealed class _INPCameraCollectionEvents_EventProvider : _INPCameraCollectionEvents_Event, IDisposable
    {
        private ArrayList m_aEventSinkHelpers;
        private IConnectionPoint m_ConnectionPoint;
        private IConnectionPointContainer m_ConnectionPointContainer;

        public _INPCameraCollectionEvents_EventProvider(object container)
        {
            this.m_ConnectionPointContainer = (IConnectionPointContainer) container;
        }

        /// <summary>
        /// The events of _INPCameraCollectionEvents_Event, added and removed through the add_ and remove_
        /// methods below.
        /// </summary>
        event _INPCameraCollectionEvents_DeviceRemovalEventHandler _INPCameraCollectionEvents_Event.DeviceRemoval { add { this.add_DeviceRemoval(value); } remove { this.remove_DeviceRemoval(value); } }
        event _INPCameraCollectionEvents_DeviceArrivalEventHandler _INPCameraCollectionEvents_Event.DeviceArrival { add { this.add_DeviceArrival(value); } remove { this.remove_DeviceArrival(value); } }
        event _INPCameraCollectionEvents_FrameAvailableIdEventHandler _INPCameraCollectionEvents_Event.FrameAvailableId { add { this.add_FrameAvailableId(value); } remove { this.remove_FrameAvailableId(value); } }

        public void add_DeviceArrival(_INPCameraCollectionEvents_DeviceArrivalEventHandler handler)
        {
            // Locks on the provider so the lazy lookup and list changes cannot interleave with
            // other adds and removes. The finally block always releases the lock.
            Monitor.Enter(this);
            try
            {
                IConnectionPoint point = null;
                if (this.m_ConnectionPoint == null)
                {
                    Guid guid;
                    // These 16 bytes must match across all add methods and Init of this provider,
                    // since the first add decides the shared connection point. They differ from
                    // the camera provider's bytes because this is a different event interface.
                    byte[] buffer = new byte[] { 0xda, 0x9d, 0x6f, 7, 0x22, 20, 0x4d, 0x4b, 0x92, 0x6a, 150, 0x1d, 0xf5, 0x72, 0x5b, 90 };
                    guid = new Guid(buffer);
                    this.m_ConnectionPointContainer.FindConnectionPoint(ref guid, out point);
                    this.m_ConnectionPoint = point;
                    this.m_aEventSinkHelpers = new ArrayList();
                }
                _INPCameraCollectionEvents_SinkHelper sink = new _INPCameraCollectionEvents_SinkHelper();
                int pdwCookie = 0;
                // A fresh sink is advised on every add, so duplicate handlers receive duplicate
                // calls.
                this.m_ConnectionPoint.Advise(sink, out pdwCookie);
                sink.m_dwCookie = pdwCookie;
                sink.m_DeviceArrivalDelegate = handler;
                this.m_aEventSinkHelpers.Add(sink);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Same as add_DeviceArrival, filling only the sink's DeviceRemoval delegate.
        /// </summary>
        public void add_DeviceRemoval(_INPCameraCollectionEvents_DeviceRemovalEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                IConnectionPoint point = null;
                if (this.m_ConnectionPoint == null)
                {
                    Guid guid;
                    byte[] buffer = new byte[] { 0xda, 0x9d, 0x6f, 7, 0x22, 20, 0x4d, 0x4b, 0x92, 0x6a, 150, 0x1d, 0xf5, 0x72, 0x5b, 90 };
                    guid = new Guid(buffer);
                    this.m_ConnectionPointContainer.FindConnectionPoint(ref guid, out point);
                    this.m_ConnectionPoint = point;
                    this.m_aEventSinkHelpers = new ArrayList();
                }
                _INPCameraCollectionEvents_SinkHelper sink = new _INPCameraCollectionEvents_SinkHelper();
                int pdwCookie = 0;
                this.m_ConnectionPoint.Advise(sink, out pdwCookie);
                sink.m_dwCookie = pdwCookie;
                sink.m_DeviceRemovalDelegate = handler;
                this.m_aEventSinkHelpers.Add(sink);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Same as add_DeviceArrival, filling only the sink's FrameAvailableId delegate.
        /// </summary>
        public void add_FrameAvailableId(_INPCameraCollectionEvents_FrameAvailableIdEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                IConnectionPoint point = null;
                if (this.m_ConnectionPoint == null)
                {
                    Guid guid;
                    byte[] buffer = new byte[] { 0xda, 0x9d, 0x6f, 7, 0x22, 20, 0x4d, 0x4b, 0x92, 0x6a, 150, 0x1d, 0xf5, 0x72, 0x5b, 90 };
                    guid = new Guid(buffer);
                    this.m_ConnectionPointContainer.FindConnectionPoint(ref guid, out point);
                    this.m_ConnectionPoint = point;
                    this.m_aEventSinkHelpers = new ArrayList();
                }
                _INPCameraCollectionEvents_SinkHelper sink = new _INPCameraCollectionEvents_SinkHelper();
                int pdwCookie = 0;
                this.m_ConnectionPoint.Advise(sink, out pdwCookie);
                sink.m_dwCookie = pdwCookie;
                sink.m_FrameAvailableIdDelegate = handler;
                this.m_aEventSinkHelpers.Add(sink);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        private void Init()
        {
            IConnectionPoint point = null;
            Guid guid;
            byte[] buffer = new byte[] { 0xda, 0x9d, 0x6f, 7, 0x22, 20, 0x4d, 0x4b, 0x92, 0x6a, 150, 0x1d, 0xf5, 0x72, 0x5b, 90 };
            guid = new Guid(buffer);
            this.m_ConnectionPointContainer.FindConnectionPoint(ref guid, out point);
            this.m_ConnectionPoint = point;
            this.m_aEventSinkHelpers = new ArrayList();
        }

        public void remove_DeviceArrival(_INPCameraCollectionEvents_DeviceArrivalEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    // Read before removal, so count <= 1 marks the last sink. After it goes, the
                    // connection point is released and both fields become null.
                    int count = this.m_aEventSinkHelpers.Count;
                    if (0 < count)
                    {
                        int index = 0;
                        while (true)
                        {
                            _INPCameraCollectionEvents_SinkHelper helper = (_INPCameraCollectionEvents_SinkHelper) this.m_aEventSinkHelpers[index];
                            // Matches by delegate equality and removes only the first matching
                            // sink, then stops searching.
                            if ((helper.m_DeviceArrivalDelegate != null) && helper.m_DeviceArrivalDelegate.Equals(handler))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                if (count <= 1)
                                {
                                    // Dropping the point and the list together keeps the rule that
                                    // both are null or both are set.
                                    Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                            if (++index >= count)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Same search and release rules as remove_DeviceArrival, matching on the DeviceRemoval
        /// delegate.
        /// </summary>
        public void remove_DeviceRemoval(_INPCameraCollectionEvents_DeviceRemovalEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    if (0 < count)
                    {
                        int index = 0;
                        while (true)
                        {
                            _INPCameraCollectionEvents_SinkHelper helper = (_INPCameraCollectionEvents_SinkHelper) this.m_aEventSinkHelpers[index];
                            if ((helper.m_DeviceRemovalDelegate != null) && helper.m_DeviceRemovalDelegate.Equals(handler))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                if (count <= 1)
                                {
                                    Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                            if (++index >= count)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Same search and release rules as remove_DeviceArrival, matching on the FrameAvailableId
        /// delegate.
        /// </summary>
        public void remove_FrameAvailableId(_INPCameraCollectionEvents_FrameAvailableIdEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    if (0 < count)
                    {
                        int index = 0;
                        while (true)
                        {
                            _INPCameraCollectionEvents_SinkHelper helper = (_INPCameraCollectionEvents_SinkHelper) this.m_aEventSinkHelpers[index];
                            if ((helper.m_FrameAvailableIdDelegate != null) && helper.m_FrameAvailableIdDelegate.Equals(handler))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                if (count <= 1)
                                {
                                    Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                            if (++index >= count)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
    }

    /// <summary>
    /// Calls on this ComImport interface go through the runtime's COM interop by vtable slot, in
    /// declaration order. Members must therefore stay in exactly this order, and the DispIds must
    /// match those of the native interface.
    /// </summary>
    [ComImport, Guid("9124CA00-9296-4E89-973D-4F3C502E36CA"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface INPAvi
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(50)]
        void Start();
        [DispId(0x33), MethodImpl(MethodImplOptions.InternalCall)]
        void Stop();
        /// <summary>
        /// The camera and frame are passed to native code as COM interface pointers.
        /// </summary>
        [DispId(0x34), MethodImpl(MethodImplOptions.InternalCall)]
        void AddFrame([In, MarshalAs(UnmanagedType.Interface)] NPCamera pCamera, [In, MarshalAs(UnmanagedType.Interface)] NPCameraFrame pFrame);
    }

    [ComImport, Guid("ADE1E272-C86A-460D-B7B9-3051F310E4D0"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface INPCamera
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(50)]
        void Start();
        [DispId(0x33), MethodImpl(MethodImplOptions.InternalCall)]
        void Stop();
        [DispId(0x34), MethodImpl(MethodImplOptions.InternalCall)]
        void Open();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x35)]
        void Close();
        [DispId(0x36), MethodImpl(MethodImplOptions.InternalCall)]
        void SetLED([In] int lLED, [In] bool fOn);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x37)]
        [return: MarshalAs(UnmanagedType.Interface)]
        NPCameraFrame GetFrame([In] int lTimeout);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x38)]
        void DrawFrame([In, MarshalAs(UnmanagedType.Interface)] NPCameraFrame pFrame, [In] int hwnd);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x39)]
        void ResetTrackedObject();
        /// <summary>
        /// The option value comes back as a VARIANT boxed into object. The caller must cast or
        /// convert it, and the lOption codes come from the native side.
        /// </summary>
        [DispId(0x3a), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetOption([In] int lOption);
        /// <summary>
        /// Val is marshaled as a VARIANT, so the boxed .NET type picks the VARIANT type sent. For
        /// example, a boxed int is sent as a 4-byte integer and a boxed bool as a VARIANT boolean.
        /// </summary>
        [DispId(0x3b), MethodImpl(MethodImplOptions.InternalCall)]
        void SetOption([In] int lOption, [In, MarshalAs(UnmanagedType.Struct)] object Val);
        [DispId(0x3c), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        NPCameraFrame GetFrameById([In] int Id);
        /// <summary>
        /// Buffer is passed by reference, so callers pass the first element of a byte array and
        /// native code receives a pointer into that array. The array must be large enough for the
        /// image that the width, height, span and bit-depth arguments describe.
        /// </summary>
        [DispId(0x3d), MethodImpl(MethodImplOptions.InternalCall)]
        void GetFrameImage([In, MarshalAs(UnmanagedType.Interface)] NPCameraFrame pFrame, [In] int PixelWidth, [In] int PixelHeight, [In] int ByteSpan, [In] int BitsPerPixel, [In] ref byte Buffer);
        [DispId(0x3e), MethodImpl(MethodImplOptions.InternalCall)]
        void SetVideo([In] bool fOn);
    }

    [ComImport, TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), DefaultMember("Item"), Guid("28E501BB-FDD9-46CF-A112-741587110F0E")]
    public interface INPCameraCollection : IEnumerable
    {
        /// <summary>
        /// DispId -4 is the standard COM enumeration id. The custom marshaler wraps the returned
        /// COM enumerator as an IEnumerator so that foreach works, and new hides the inherited
        /// IEnumerable.GetEnumerator with this imported one.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(-4), TypeLibFunc(TypeLibFuncFlags.FRestricted)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
        /// <summary>
        /// DispId 0 together with DefaultMember("Item") makes Item the default member. Languages
        /// that honor default members can then index the collection directly.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0)]
        [return: MarshalAs(UnmanagedType.Interface)]
        NPCamera Item([In] int a_vlIndex);
        [DispId(10), MethodImpl(MethodImplOptions.InternalCall)]
        void Enum();
        [DispId(11), MethodImpl(MethodImplOptions.InternalCall)]
        void Synchronize();
    }

    [ComImport, TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), Guid("73CF9A64-837A-4F05-9BF6-8A253CE16E46"), DefaultMember("Item")]
    public interface INPCameraFrame : IEnumerable
    {
        /// <summary>
        /// Enumerates the frame's contents through the same enumeration id and custom marshaler as
        /// the camera collection.
        /// </summary>
        [DispId(-4), TypeLibFunc(TypeLibFuncFlags.FRestricted), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
        /// <summary>
        /// Default member of the frame, returning the NPObject at the given index.
        /// </summary>
        [DispId(0), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        NPObject Item([In] int a_vlIndex);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(50)]
        void Free();
    }

    [ComImport, TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), Guid("6E439CE4-AB0D-44B8-BF1E-644C5CC489DC")]
    public interface INPObject
    {
        [DispId(50), MethodImpl(MethodImplOptions.InternalCall)]
        void Transform([In, MarshalAs(UnmanagedType.Interface)] NPCamera pCamera);
    }

    [ComImport, Guid("0EDD3505-855C-4D91-A9C1-DCBEC1B816FA"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface INPSmoothing
    {
        /// <summary>
        /// Both values are marshaled as VARIANTs, so the boxed type of each argument decides what
        /// the native side receives.
        /// </summary>
        [DispId(50), MethodImpl(MethodImplOptions.InternalCall)]
        void Update([In, MarshalAs(UnmanagedType.Struct)] object ValX, [MarshalAs(UnmanagedType.Struct)] object ValY);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x33)]
        void Reset();
    }

    [ComImport, Guid("9124C9A8-9296-4E89-973D-4F3C502E36CA"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface INPVector
    {
        [DispId(1)]
        object Yaw { [DispId(1), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)] get; }
        [DispId(2)]
        object Pitch { [DispId(2), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)] get; }
        [DispId(3)]
        object Roll { [DispId(3), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)] get; }
        [DispId(4)]
        object X { [DispId(4), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)] get; }
        [DispId(5)]
        object Y { [DispId(5), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)] get; }
        [DispId(6)]
        object Z { [DispId(6), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)] get; }
        /// <summary>
        /// Takes a camera and one of its frames as COM interface pointers. Read the pose properties
        /// above after this call returns.
        /// </summary>
        [DispId(50), MethodImpl(MethodImplOptions.InternalCall)]
        void Update([In, MarshalAs(UnmanagedType.Interface)] NPCamera pCamera, [In, MarshalAs(UnmanagedType.Interface)] NPCameraFrame pFrame);
        [DispId(0x33), MethodImpl(MethodImplOptions.InternalCall)]
        void Reset();
    }
}
