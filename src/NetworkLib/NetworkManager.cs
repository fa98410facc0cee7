/*
 * Keeps the network-library subclass of DataElementManager behind a license check: the static
 * constructor validates once, before first use, and a refused license fails type initialization.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using SmartCore;

namespace NetworkLib
{
	[LicenseProvider(typeof(LicenseTypes.CodecLicenseProvider))]
	public class NetworkManager : DataElementManager
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		static NetworkManager()
		{
			LicenseManager.Validate(typeof(NetworkManager));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public NetworkManager()
		{
		}
	}
}
