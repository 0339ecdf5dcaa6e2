/*
 * Declares the IDispatch interface through which a COM camera collection reports a camera being
 * removed, a camera arriving, and a frame becoming available under a group and id. One delegate
 * per member, with the same parameters, lets managed handlers take those same arguments.
 */
#pragma warning disable 1591

namespace OptiTrack
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [Guid("076F9DDA-1422-4B4D-926A-961DF5725B5A")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComImport]
    public interface _INPCameraCollectionEvents
    {
        /// <summary>
        /// Calls through IDispatch are matched by DispId. Keep these numbers, not the method names
        /// or their order, exactly as they are.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(1)]
        void DeviceRemoval([MarshalAs(UnmanagedType.Interface)] NPCamera pCamera);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(2)]
        void DeviceArrival([MarshalAs(UnmanagedType.Interface)] NPCamera pCamera);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(3)]
        void FrameAvailableId(int Group, int Id);
    }

    [ComVisible(false)]
    public delegate void _INPCameraCollectionEvents_DeviceRemovalEventHandler([MarshalAs(UnmanagedType.Interface)] NPCamera pCamera);
    
    [ComVisible(false)]
    public delegate void _INPCameraCollectionEvents_DeviceArrivalEventHandler([MarshalAs(UnmanagedType.Interface)] NPCamera pCamera);
    
    [ComVisible(false)]
    public delegate void _INPCameraCollectionEvents_FrameAvailableIdEventHandler(int Group, int Id);
}
