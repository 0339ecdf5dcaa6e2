/*
 * Declares the IDispatch interface through which a single COM camera reports a new frame, a switch
 * state change, and a frame tagged with a group and id. Each call passes the camera itself. The
 * matching delegates below let managed handlers take the same arguments.
 */
#pragma warning disable 1591

namespace OptiTrack
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [Guid("A50B57C5-7472-4F16-BC14-2345B8D24BFD")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComImport]
    public interface _INPCameraEvents
    {
        /// <summary>
        /// Members are reached by DispId values 1 to 3 rather than by vtable slot, so renumbering
        /// them changes which handler receives each call.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(1)]
        void FrameAvailable([MarshalAs(UnmanagedType.Interface)] NPCamera pCamera);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(2)]
        void SwitchChange([MarshalAs(UnmanagedType.Interface)] NPCamera pCamera, int lNewSwitchState);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(3)]
        void FrameAvailableIdCamera([MarshalAs(UnmanagedType.Interface)] NPCamera pCamera, int Group, int Id);
    }
    
    /// <summary>
    /// ComVisible(false) keeps these delegates out of what COM sees, so only managed subscribers
    /// use them.
    /// </summary>
    [ComVisible(false)]
    public delegate void _INPCameraEvents_FrameAvailableEventHandler([MarshalAs(UnmanagedType.Interface)] NPCamera pCamera);
    
    [ComVisible(false)]
    public delegate void _INPCameraEvents_SwitchChangeEventHandler([MarshalAs(UnmanagedType.Interface)] NPCamera pCamera, int lNewSwitchState);
    
    [ComVisible(false)]
    public delegate void _INPCameraEvents_FrameAvailableIdCameraEventHandler([MarshalAs(UnmanagedType.Interface)] NPCamera pCamera, int Group, int Id);
}
