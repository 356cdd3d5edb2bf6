/*
 * Exposes a native license check as one static call that takes a neuron ID, program version and
 * key as platform strings and returns the result.
 */
using System.Runtime.InteropServices;

namespace Bravorio.Communication.LonDriverModule
{
	public class LicenseCheckerInterface
	{
		[DllImport("LicenseLibrary.dll", EntryPoint = "CheckLicense")]
		public static extern bool CheckLicense(
			[MarshalAs(UnmanagedType.LPTStr)]string neuronId,
			[MarshalAs(UnmanagedType.LPTStr)]string prgVersion,
			[MarshalAs(UnmanagedType.LPTStr)]string licenseKey);
	}
}
