/*
 * Declares the runtime-callable wrappers for a COM camera-tracking library, so .NET code can
 * create its COM classes and call them through dual (vtable plus IDispatch) interfaces. Every
 * member is an extern stub whose call the runtime forwards to the COM object. Frames come out of
 * the camera class through GetFrame or GetFrameById. They then go into DrawFrame, GetFrameImage,
 * the vector class's Update and the AVI class's AddFrame, and are read as enumerable objects.
 * Camera and collection events reach .NET handlers through COM connection points named by
 * ComSourceInterfaces.
 */
using OptiTrack;
using System;
using System.Collections.Generic;

namespace OptiTrack
{
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

/// <summary>
/// Dual interface whose getters return object marshalled as VARIANT, so each value arrives boxed
/// with whatever variant type the COM side chose and callers must convert it, not cast it to a
/// fixed type.
/// </summary>
[Guid("9124C9A9-9296-4E89-973D-4F3C502E36CA")]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
[ComImport()]
public interface INPVector2
{
	[DispId(1)]
	object Yaw{[return: MarshalAs(UnmanagedType.Struct)] [DispId(1)]
		get;}
	[DispId(2)]
	object Pitch{[return: MarshalAs(UnmanagedType.Struct)] [DispId(2)]
		get;}
	[DispId(3)]
	object Roll{[return: MarshalAs(UnmanagedType.Struct)] [DispId(3)]
		get;}
	[DispId(4)]
	object X{[return: MarshalAs(UnmanagedType.Struct)] [DispId(4)]
		get;}
	[DispId(5)]
	object Y{[return: MarshalAs(UnmanagedType.Struct)] [DispId(5)]
		get;}
	[DispId(6)]
	object Z{[return: MarshalAs(UnmanagedType.Struct)] [DispId(6)]
		get;}
	/// <summary>
	/// The getter and setter share DispId 10, so a late-bound IDispatch caller sees a single
	/// read-write property. The same holds for the three settable properties below.
	/// </summary>
	[DispId(10)]
	object dist01{[return: MarshalAs(UnmanagedType.Struct)] [DispId(10)]
		get;[DispId(10)] set;}
	[DispId(11)]
	object dist02{[return: MarshalAs(UnmanagedType.Struct)] [DispId(11)]
		get;[DispId(11)] set;}
	[DispId(12)]
	object dist12{[return: MarshalAs(UnmanagedType.Struct)] [DispId(12)]
		get;[DispId(12)] set;}
	[DispId(13)]
	object distol{[return: MarshalAs(UnmanagedType.Struct)] [DispId(13)]
		get;[DispId(13)] set;}
	[DispId(14)]
	object Tracking{[return: MarshalAs(UnmanagedType.Struct)] [DispId(14)]
		get;}
	/// <summary>
	/// The camera and the frame are passed as COM interface pointers. The vector state is updated
	/// from that pair, not from a copied pixel buffer.
	/// </summary>
	[DispId(50)]
	void Update([MarshalAs(UnmanagedType.Interface), In]  NPCamera pCamera, [MarshalAs(UnmanagedType.Interface), In]  NPCameraFrame pFrame);
	[DispId(51)]
	void Reset();
	/// <summary>
	/// The point comes back as an interface pointer and is not copied into a .NET value.
	/// </summary>
	[return: MarshalAs(UnmanagedType.Interface)]
	[DispId(52)]
	NPPoint GetPoint([In]  int nPoint);
}

/// <summary>
/// Reuses DispIds 50 to 52 from INPVector2, so late-bound calls by those ids reach the same three
/// operations. The position and distance properties are absent here.
/// </summary>
[Guid("9124C9AA-9296-4E89-973D-4F3C502E36CA")]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
[ComImport()]
public interface INPVector3
{
	[DispId(50)]
	void Update([MarshalAs(UnmanagedType.Interface), In]  NPCamera pCamera, [MarshalAs(UnmanagedType.Interface), In]  NPCameraFrame pFrame);
	[DispId(51)]
	void Reset();
	[return: MarshalAs(UnmanagedType.Interface)]
	[DispId(52)]
	NPPoint GetPoint([In]  int nPoint);
}

/// <summary>
/// Creatable COM class. Its ComSourceInterfaces string is a null-separated list ending in a double
/// null, naming the outgoing interface whose events are exposed below.
/// </summary>
[Guid("77686C4C-8402-42CE-ADF2-913B53E0A25B")]
[ComSourceInterfaces("OptiTrack._INPCameraEvents\0\0")]
[ComImport()]
[ClassInterface(ClassInterfaceType.None)]
[TypeLibType(TypeLibTypeFlags.FCanCreate)]
public class NPCameraClass : INPCamera, NPCamera, _INPCameraEvents_Event
{
	/// <summary>
	/// InternalCall with no body means the runtime routes each call to the wrapped COM object's
	/// interface method. A COM error HRESULT surfaces as a .NET exception.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(50)]
	public virtual extern void Start();
	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(51)]
	public virtual extern void Stop();
	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(52)]
	public virtual extern void Open();
	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(53)]
	public virtual extern void Close();
	/// <summary>
	/// In a COM interop signature a bool defaults to VARIANT_BOOL marshalling, not a 4-byte BOOL.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(54)]
	public virtual extern void SetLED([In]  int lLED, [In]  bool fOn);
	[MethodImpl(MethodImplOptions.InternalCall)]
	[return: MarshalAs(UnmanagedType.Interface)]
	[DispId(55)]
	public virtual extern NPCameraFrame GetFrame([In]  int lTimeout);
	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(56)]
	public virtual extern void DrawFrame([MarshalAs(UnmanagedType.Interface), In]  NPCameraFrame pFrame, [In]  int hwnd);
	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(57)]
	public virtual extern void ResetTrackedObject();
	/// <summary>
	/// Options are addressed by integer id and their values travel as VARIANT. SetOption below
	/// takes the same id and a boxed value.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)]
	[return: MarshalAs(UnmanagedType.Struct)]
	[DispId(58)]
	public virtual extern object GetOption([In]  int lOption);
	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(59)]
	public virtual extern void SetOption([In]  int lOption, [MarshalAs(UnmanagedType.Struct), In]  object Val);
	[MethodImpl(MethodImplOptions.InternalCall)]
	[return: MarshalAs(UnmanagedType.Interface)]
	[DispId(60)]
	public virtual extern NPCameraFrame GetFrameById([In]  int Id);
	/// <summary>
	/// Buffer is passed by ref as a single byte, so the native side receives the address of that
	/// byte and writes the image from there. Callers pass the first element of an array sized for
	/// the width, height, span and bit depth they request.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(61)]
	public virtual extern void GetFrameImage([MarshalAs(UnmanagedType.Interface), In]  NPCameraFrame pFrame, [In]  int PixelWidth, [In]  int PixelHeight, [In]  int ByteSpan, [In]  int BitsPerPixel, [In]  ref byte Buffer);
	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(62)]
	public virtual extern void SetVideo([In]  bool fOn);
	/// <summary>
	/// Adding a handler to these extern events subscribes to the COM connection point. Removing the
	/// last handler unsubscribes.
	/// </summary>
	public virtual extern event _INPCameraEvents_FrameAvailableEventHandler FrameAvailable;
	public virtual extern event _INPCameraEvents_SwitchChangeEventHandler SwitchChange;
	public virtual extern event _INPCameraEvents_FrameAvailableIdCameraEventHandler FrameAvailableIdCamera;
}

/// <summary>
/// DefaultMember Item gives indexer-style access in languages that honour default members. The
/// IEnumerable implementation makes foreach work over the COM collection.
/// </summary>
[DefaultMember("Item")]
[Guid("1CA83C6F-70A6-40EB-836F-D9EEC0BD168F")]
[ComSourceInterfaces("OptiTrack._INPCameraCollectionEvents\0\0")]
[ClassInterface(ClassInterfaceType.None)]
[ComImport()]
[TypeLibType(TypeLibTypeFlags.FCanCreate)]
public class NPCameraCollectionClass : INPCameraCollection, NPCameraCollection, _INPCameraCollectionEvents_Event, IEnumerable
{
	/// <summary>
	/// DispId -4 is the standard new-enumerator id. The custom marshaller wraps the returned
	/// IEnumVARIANT as a .NET IEnumerator, so each element arrives as an object.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)]
	[TypeLibFunc(TypeLibFuncFlags.FRestricted)]
	[DispId(-4)]
	[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	public virtual extern IEnumerator GetEnumerator();
	/// <summary>
	/// DispId 0 marks Item as the default value member for late-bound callers.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)]
	[return: MarshalAs(UnmanagedType.Interface)]
	[DispId(0)]
	public virtual extern NPCamera Item([In]  int a_vlIndex);
	/// <summary>
	/// Enum and Synchronize take no arguments and return nothing. Any outcome is visible only
	/// through the collection's contents or its events.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(10)]
	public virtual extern void Enum();
	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(11)]
	public virtual extern void Synchronize();
	public virtual extern event _INPCameraCollectionEvents_DeviceRemovalEventHandler DeviceRemoval;
	public virtual extern event _INPCameraCollectionEvents_DeviceArrivalEventHandler DeviceArrival;
	public virtual extern event _INPCameraCollectionEvents_FrameAvailableIdEventHandler FrameAvailableId;
}

/// <summary>
/// Implements four interfaces on one COM object. The public Update, Reset and GetPoint serve the
/// interfaces mapped by name. The INPVector2 and INPVector members are explicit, so Yaw, X,
/// Tracking and the others are reachable only after casting to one of those interfaces.
/// </summary>
[Guid("FE7D5FB0-0560-49ED-BF49-CE9996C62A6B")]
[ClassInterface(ClassInterfaceType.None)]
[TypeLibType(TypeLibTypeFlags.FCanCreate)]
[ComImport()]
public class NPVectorClass : INPVector3, NPVector, INPVector2, INPVector
{
	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(50)]
	public virtual extern void Update([MarshalAs(UnmanagedType.Interface), In]  NPCamera pCamera, [MarshalAs(UnmanagedType.Interface), In]  NPCameraFrame pFrame);
	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(51)]
	public virtual extern void Reset();
	[MethodImpl(MethodImplOptions.InternalCall)]
	[return: MarshalAs(UnmanagedType.Interface)]
	[DispId(52)]
	public virtual extern NPPoint GetPoint([In]  int nPoint);

	/// <summary>
	/// Explicit implementation: a reference of the class type does not expose this property, only a
	/// reference typed as INPVector2.
	/// </summary>
	extern object INPVector2.Yaw{[MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)]
		get;}
	extern object INPVector2.Pitch{[MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)]
		get;}
	extern object INPVector2.Roll{[MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)]
		get;}
	extern object INPVector2.X{[MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)]
		get;}
	extern object INPVector2.Y{[MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)]
		get;}
	extern object INPVector2.Z{[MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)]
		get;}
	/// <summary>
	/// Settable through INPVector2 only. The value is marshalled in as a VARIANT.
	/// </summary>
	extern object INPVector2.dist01{[MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)]
		get;[MethodImpl(MethodImplOptions.InternalCall)] [param: In, MarshalAs(UnmanagedType.Struct)] set;}
	extern object INPVector2.dist02{[MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)]
		get;[MethodImpl(MethodImplOptions.InternalCall)] [param: In, MarshalAs(UnmanagedType.Struct)] set;}
	extern object INPVector2.dist12{[MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)]
		get;[MethodImpl(MethodImplOptions.InternalCall)] [param: In, MarshalAs(UnmanagedType.Struct)] set;}
	extern object INPVector2.distol{[MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)]
		get;[MethodImpl(MethodImplOptions.InternalCall)] [param: In, MarshalAs(UnmanagedType.Struct)] set;}
	extern object INPVector2.Tracking{[MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)]
		get;}
	[MethodImpl(MethodImplOptions.InternalCall)]
	extern void INPVector2.Update([MarshalAs(UnmanagedType.Interface), In]  NPCamera pCamera, [MarshalAs(UnmanagedType.Interface), In]  NPCameraFrame pFrame);
	[MethodImpl(MethodImplOptions.InternalCall)]
	extern void INPVector2.Reset();
	[MethodImpl(MethodImplOptions.InternalCall)]
	[return: MarshalAs(UnmanagedType.Interface)]
	extern NPPoint INPVector2.GetPoint([In]  int nPoint);

	/// <summary>
	/// INPVector offers the six orientation and position getters plus Update and Reset, but no
	/// distance properties, Tracking or GetPoint.
	/// </summary>
	extern object INPVector.Yaw{[MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)]
		get;}
	extern object INPVector.Pitch{[MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)]
		get;}
	extern object INPVector.Roll{[MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)]
		get;}
	extern object INPVector.X{[MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)]
		get;}
	extern object INPVector.Y{[MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)]
		get;}
	extern object INPVector.Z{[MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)]
		get;}
	[MethodImpl(MethodImplOptions.InternalCall)]
	extern void INPVector.Update([MarshalAs(UnmanagedType.Interface), In]  NPCamera pCamera, [MarshalAs(UnmanagedType.Interface), In]  NPCameraFrame pFrame);
	[MethodImpl(MethodImplOptions.InternalCall)]
	extern void INPVector.Reset();
}
/// <summary>
/// Creatable COM class whose Update takes two VARIANT arguments. Reset takes none.
/// </summary>
[Guid("B4CA710D-9B17-42C3-846B-FC16876B6D5E")]
[ClassInterface(ClassInterfaceType.None)]
[TypeLibType(TypeLibTypeFlags.FCanCreate)]
[ComImport()]
public class NPSmoothingClass : INPSmoothing, NPSmoothing
{
	/// <summary>
	/// Both values are boxed as VARIANT, so any numeric type can be passed and conversion happens
	/// on the COM side.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(50)]
	public virtual extern void Update([MarshalAs(UnmanagedType.Struct), In]  object ValX, [MarshalAs(UnmanagedType.Struct)]  object ValY);
	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(51)]
	public virtual extern void Reset();
}

/// <summary>
/// Creatable COM class with Start, Stop and AddFrame. AddFrame receives the same camera-and-frame
/// pair that the vector Update takes.
/// </summary>
[Guid("FE7D5FB3-0560-49ED-BF49-CE9996C62A6B")]
[ClassInterface(ClassInterfaceType.None)]
[TypeLibType(TypeLibTypeFlags.FCanCreate)]
[ComImport()]
public class NPAviClass : INPAvi, NPAvi
{
	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(50)]
	public virtual extern void Start();
	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(51)]
	public virtual extern void Stop();
	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(52)]
	public virtual extern void AddFrame([MarshalAs(UnmanagedType.Interface), In]  NPCamera pCamera, [MarshalAs(UnmanagedType.Interface), In]  NPCameraFrame pFrame);
}
/// <summary>
/// A frame is itself a COM collection. Enumeration and the Item default member yield NPObject
/// entries, using the same DispId -4 and DispId 0 scheme as the camera collection.
/// </summary>
[Guid("4656500B-863B-48F6-8725-AB029769EA89")]
[DefaultMember("Item")]
[ClassInterface(ClassInterfaceType.None)]
[ComImport()]
[TypeLibType(TypeLibTypeFlags.FCanCreate)]
public class NPCameraFrameClass : INPCameraFrame, NPCameraFrame, IEnumerable
{
	[MethodImpl(MethodImplOptions.InternalCall)]
	[TypeLibFunc(TypeLibFuncFlags.FRestricted)]
	[DispId(-4)]
	[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	public virtual extern IEnumerator GetEnumerator();
	[MethodImpl(MethodImplOptions.InternalCall)]
	[return: MarshalAs(UnmanagedType.Interface)]
	[DispId(0)]
	public virtual extern NPObject Item([In]  int a_vlIndex);
	/// <summary>
	/// Free is an explicit call on the frame object, separate from the .NET wrapper's release of
	/// its COM reference.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(50)]
	public virtual extern void Free();
}

/// <summary>
/// Creatable COM class with a single operation.
/// </summary>
[Guid("B696B174-5B53-4DDD-B78B-CA75C072C85A")]
[ClassInterface(ClassInterfaceType.None)]
[TypeLibType(TypeLibTypeFlags.FCanCreate)]
[ComImport()]
public class NPObjectClass : INPObject, NPObject
{
	/// <summary>
	/// Transform takes the camera as an interface pointer and returns nothing, so any result stays
	/// in the object's own state.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)]
	[DispId(50)]
	public virtual extern void Transform([MarshalAs(UnmanagedType.Interface), In]  NPCamera pCamera);
}
}
