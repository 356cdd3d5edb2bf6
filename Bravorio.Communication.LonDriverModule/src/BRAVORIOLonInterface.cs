/*
 * Declares static P/Invoke entry points into the native BRAVORIOLonDLL.dll, each using the cdecl
 * calling convention. Buffers cross the boundary only as IntPtr, so callers must allocate
 * unmanaged memory, copy data in or out themselves, and keep that memory alive for the whole call.
 * Every call except INT_GetVersion returns a plain int.
 */
using System;
using System.Runtime.InteropServices;
 
using Bravorio.Communication.Common ;

namespace Bravorio.Communication.LonDriverModule
{
	/// <summary>
	/// BRAVORIOLonInterface implements the Platform Specific LON Inteface<BR>
	/// It impelements the BRAVORIOLonDLL API as defined in BRAVORIOLon.h C header file.<BR>
	/// </summary>
	public class BRAVORIOLonInterface
	{
		/// <summary>
		/// The result is a raw native pointer, not a managed string, so the marshaller neither
		/// converts nor frees it. Reading it as text needs a Marshal call.
		/// </summary>
		[DllImport("BRAVORIOLonDLL.dll",CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr INT_GetVersion();
		
		[DllImport("BRAVORIOLonDLL.dll",CallingConvention = CallingConvention.Cdecl)]
		public static extern int INT_Initialize();
		
		[DllImport("BRAVORIOLonDLL.dll",CallingConvention = CallingConvention.Cdecl)]
		public static extern int INT_GetNumberOfInterfaces();
		
		/// <summary>
		/// The name is written into caller-supplied unmanaged memory. The signature passes no
		/// capacity, so the buffer must already be large enough.
		/// </summary>
		[DllImport("BRAVORIOLonDLL.dll",CallingConvention = CallingConvention.Cdecl)]
		public static extern int INT_GetInterfaceName(Int32 index,IntPtr interfaceName);
	
		[DllImport("BRAVORIOLonDLL.dll",CallingConvention = CallingConvention.Cdecl)]
		public static extern int INT_Open(Int32 index );
		
		[DllImport("BRAVORIOLonDLL.dll",CallingConvention = CallingConvention.Cdecl)]
		public static extern int INT_Close(Int32 interfaceHandle );
		
		
		/// <summary>
		/// Int16 limits the size that one call can describe to 32767 bytes. The same limit applies
		/// to the other read, write and send calls.
		/// </summary>
		[DllImport("BRAVORIOLonDLL.dll",CallingConvention = CallingConvention.Cdecl)]
	    public static extern int INT_ReadNonBlocking(Int32 interfaceHandle,IntPtr pBuffer,Int16 bufferSize);
		
		[DllImport("BRAVORIOLonDLL.dll",CallingConvention = CallingConvention.Cdecl)]
		public static extern int INT_ReadBlocking(Int32 interfaceHandle,IntPtr pBuffer,Int16 bufferSize);
		
		[DllImport("BRAVORIOLonDLL.dll",CallingConvention = CallingConvention.Cdecl)]
		public static extern int INT_Write(Int32 interfaceHandle,IntPtr pBuffer,Int16 length);
	
		[DllImport("BRAVORIOLonDLL.dll",CallingConvention = CallingConvention.Cdecl)]
		public static extern int INT_SendSubnetNode(Int32 interfaceHandle,byte domain,byte sendType,byte subnet,byte node,IntPtr pBuffer,Int16 length);
		
		[DllImport("BRAVORIOLonDLL.dll",CallingConvention = CallingConvention.Cdecl)]
		public static extern int INT_SendBroadcast(Int32 interfaceHandle,byte domain,byte sendType,byte subnet,IntPtr pBuffer,Int16 length);
		
		/// <summary>
		/// The Neuron ID goes by pointer to caller memory, unlike subnet and node, which are passed
		/// as single bytes.
		/// </summary>
		[DllImport("BRAVORIOLonDLL.dll",CallingConvention = CallingConvention.Cdecl)]
		public static extern int INT_SendNeuronID(Int32 interfaceHandle,byte domain,byte sendType,IntPtr neuronID,IntPtr pBuffer,Int16 length);
		
		[DllImport("BRAVORIOLonDLL.dll",CallingConvention = CallingConvention.Cdecl)]
		public static extern int INT_SendLocalRequest(Int32 interfaceHandle,IntPtr pBuffer,Int16 length);
		
	}
}
