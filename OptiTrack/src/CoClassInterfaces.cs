/*
 * The coclass interfaces and event interfaces of NaturalPoint's camera library, in the form the
 * type-library importer gives them: each coclass interface carries the IID of its class's default
 * interface and names the class that creates it, so `new NPCamera()` makes an NPCameraClass.
 */
namespace OptiTrack
{
    using System.Runtime.InteropServices;

    [ComImport, Guid("ADE1E272-C86A-460D-B7B9-3051F310E4D0"), CoClass(typeof(NPCameraClass))]
    public interface NPCamera : INPCamera, _INPCameraEvents_Event
    {
    }

    [ComImport, Guid("28E501BB-FDD9-46CF-A112-741587110F0E"), CoClass(typeof(NPCameraCollectionClass))]
    public interface NPCameraCollection : INPCameraCollection, _INPCameraCollectionEvents_Event
    {
    }

    [ComImport, Guid("73CF9A64-837A-4F05-9BF6-8A253CE16E46"), CoClass(typeof(NPCameraFrameClass))]
    public interface NPCameraFrame : INPCameraFrame
    {
    }

    [ComImport, Guid("6E439CE4-AB0D-44B8-BF1E-644C5CC489DC"), CoClass(typeof(NPObjectClass))]
    public interface NPObject : INPObject
    {
    }

    [ComImport, Guid("0EDD3505-855C-4D91-A9C1-DCBEC1B816FA"), CoClass(typeof(NPSmoothingClass))]
    public interface NPSmoothing : INPSmoothing
    {
    }

    [ComImport, Guid("9124CA00-9296-4E89-973D-4F3C502E36CA"), CoClass(typeof(NPAviClass))]
    public interface NPAvi : INPAvi
    {
    }

    /// <summary>
    /// INPVector3 is the default interface of NPVectorClass; the pose properties are reached
    /// through INPVector2 or INPVector.
    /// </summary>
    [ComImport, Guid("9124C9AA-9296-4E89-973D-4F3C502E36CA"), CoClass(typeof(NPVectorClass))]
    public interface NPVector : INPVector3
    {
    }

    /// <summary>
    /// The interop holds neither INPPoint nor its class, so the point is known only by the IID of
    /// INPPoint (from NaturalPoint's optitrack.h) and has no members here.
    /// </summary>
    [ComImport, Guid("9124C9F0-9296-4E89-973D-4F3C502E36CA")]
    public interface NPPoint
    {
    }

    [ComEventInterface(typeof(_INPCameraEvents), typeof(_INPCameraEvents_EventProvider)), TypeLibType(TypeLibTypeFlags.FHidden), ComVisible(false)]
    public interface _INPCameraEvents_Event
    {
        event _INPCameraEvents_FrameAvailableEventHandler FrameAvailable;
        event _INPCameraEvents_SwitchChangeEventHandler SwitchChange;
        event _INPCameraEvents_FrameAvailableIdCameraEventHandler FrameAvailableIdCamera;
    }

    [ComEventInterface(typeof(_INPCameraCollectionEvents), typeof(_INPCameraCollectionEvents_EventProvider)), TypeLibType(TypeLibTypeFlags.FHidden), ComVisible(false)]
    public interface _INPCameraCollectionEvents_Event
    {
        event _INPCameraCollectionEvents_DeviceRemovalEventHandler DeviceRemoval;
        event _INPCameraCollectionEvents_DeviceArrivalEventHandler DeviceArrival;
        event _INPCameraCollectionEvents_FrameAvailableIdEventHandler FrameAvailableId;
    }
}
