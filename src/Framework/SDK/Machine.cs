/*
 * Collects machine and user facts from Windows: whether the current user is in the built-in
 * Administrators role, whether the OS major version is above 5, a logical volume's serial number,
 * MAC addresses, the first processor's id and the first chassis type. The disk,
 * adapter-configuration, processor and enclosure lookups go through WMI, and the second MAC lookup
 * goes through System.Net.NetworkInformation. The methods are independent and can be called in any
 * order. The only shared state is the static CPU id cache filled by GetCPUId. GetVolumeSerial and
 * GetCPUId log failures through EventManager and return an empty string, while GetMACAddress1 and
 * GetChassisType let exceptions reach the caller.
 */
using System;
using System.Management;
using System.Net.NetworkInformation;
using System.Security.Principal;

namespace TORSATRA.Framework.SDK
{
	/// <summary>
	/// Get various machine data to uniquely identify the machine
	/// </summary>
	internal class Machine
	{
		#region Class Members

		/// <summary>
		/// Cache for GetCPUId, shared by every caller in the process. It stays empty until a
		/// processor id is read, so a failed or empty read is retried on the next call.
		/// </summary>
		static private string cpuInfo = string.Empty;

		#endregion

        #region Internal Methods

        /// <summary>
        /// Gets a value indicating whether the current Windows user is in Administrator group.
        /// </summary>
        internal static bool IsUserInAdminGroup()
        {
            bool isInAdminGroup = false;

            try
            {
                // Sets the principal policy so that Thread.CurrentPrincipal yields a
                // WindowsPrincipal for the current Windows account, which the cast on the next
                // line needs.
                AppDomain.CurrentDomain.SetPrincipalPolicy(PrincipalPolicy.WindowsPrincipal);
                WindowsPrincipal windowsPrincipal = (WindowsPrincipal)System.Threading.Thread.CurrentPrincipal;
                WindowsIdentity windowsIdentity = (WindowsIdentity)windowsPrincipal.Identity;
                isInAdminGroup = windowsPrincipal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (System.Security.SecurityException e)
            {
                // A SecurityException while reading the principal counts as not being an
                // administrator rather than reaching the caller.
                isInAdminGroup = false;
            }

            return (isInAdminGroup);
        }

        /// <summary>
        /// Returns TRUE if the OS is Vista
        /// </summary>
        /// <returns></returns>
        internal static bool IsRunningVista()
        {
            // True for any major version of 6 or higher, so later releases also return true:
            // version 5.1 gives false, 6.0 and 6.1 give true.
            return ( Environment.OSVersion.Version.Major > 5 );
        }

		
        /// <summary>
		/// Get the physical harddisk serial number
        /// </summary>
        internal static string GetVolumeSerial(string strDriveLetter)
        {
            String diskSerial = String.Empty;
            try
			{
				// A null or empty letter falls back to drive C.
				if ((strDriveLetter == "") || (strDriveLetter == null))
					strDriveLetter = "C";
				// The letter is given without a colon and the colon is appended here, so "D"
				// becomes the WMI path win32_logicaldisk.deviceid="D:".
				ManagementObject disk = new
					ManagementObject("win32_logicaldisk.deviceid=\"" + strDriveLetter + ":\"");
				disk.Get();
				diskSerial = disk["VolumeSerialNumber"].ToString();
			}
			catch ( Exception e)
			{
				// Any failure, including a missing serial property, is logged and the method
				// returns the empty string it started with.
				EventManager.LogException(e);
			}
            return (diskSerial);
        }


        // cardNumber works like an array index starting from 0
        internal static string GetMACAddress1(int cardNumber)
        {
            // Counts only adapter configurations whose IPEnabled is true and returns the MAC of
            // the one at position cardNumber among them. Colons are stripped, so
            // "00:1A:2B:3C:4D:5E" becomes "001A2B3C4D5E". An index past the last enabled adapter
            // gives an empty string.
            ManagementClass mc =
                new ManagementClass("Win32_NetworkAdapterConfiguration");
            ManagementObjectCollection moc = mc.GetInstances();
            string MACAddress = string.Empty;
            int n = 0;
            foreach (ManagementObject mo in moc)
            {
                if ((bool)mo["IPEnabled"] == true)
                {
                    if (n == cardNumber)
                    {
                        MACAddress = mo["MacAddress"].ToString();
                    }
                    n++;
                }
                // Every enumerated object is disposed, and the loop keeps going after a match, so
                // all instances are released.
                mo.Dispose();
            }

            // remove ':' characters
            MACAddress = MACAddress.Replace(":", "");
            return (MACAddress);
        }

        // cardNumber works like an array index starting from 0
        internal static string GetMACAddress(int cardNumber)
		{
			// Counts only interfaces of the five Ethernet types listed below, so other interface
			// types never match. It returns the MAC of the Ethernet card at position cardNumber,
			// or an empty string if there is none.
			int ethernetCardNumber = 0;
			byte[] byteMACAddress;
			string macAddress = string.Empty;
			NetworkInterface[] nic = NetworkInterface.GetAllNetworkInterfaces();
			if ( nic != null ){
				foreach (NetworkInterface card in nic){
					switch ( card.NetworkInterfaceType )
					{
						case NetworkInterfaceType.Ethernet:
						case NetworkInterfaceType.Ethernet3Megabit:
						case NetworkInterfaceType.FastEthernetT:
						case NetworkInterfaceType.FastEthernetFx:
						case NetworkInterfaceType.GigabitEthernet:
							// The post-increment compares before counting, so the first Ethernet
							// card matches cardNumber 0 and the second matches 1.
							if (ethernetCardNumber++ == cardNumber){
								byteMACAddress = card.GetPhysicalAddress().GetAddressBytes();
								macAddress = string.Empty;
								String separator =string.Empty;
								for (int i = 0; i < byteMACAddress.Length; i++){
									// Each byte becomes two uppercase hex digits joined by colons:
									// bytes 0x00, 0x1A give "00:1A". GetMACAddress1 returns the
									// same address with no colons.
									macAddress += separator + byteMACAddress[i].ToString("X2");
									separator = ":";
								}
								
								return(macAddress);
							}
							break;
						default:
							break;
					}
				}
			}
            return (string.Empty);
        }

        internal static string GetCPUId()
        {
            string sCpuInfo = string.Empty;
            try
            {
                // WMI is queried only while the cache is empty, so later calls return the stored
                // id without a query.
                if ( cpuInfo == String.Empty ){
                    ManagementClass mc = new ManagementClass("Win32_Processor");
                    ManagementObjectCollection moc = mc.GetInstances();
                    foreach (ManagementObject mo in moc)
                    {
                        // Only the first processor's id is kept. The loop still enumerates the
                        // rest but ignores them.
                        if (cpuInfo == String.Empty)
                        {
                            //Get only the first CPU's ID
                            cpuInfo = mo.Properties["ProcessorId"].Value.ToString();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // On failure the cache may still be empty, and the empty string is returned.
                EventManager.LogException(e);
            }
            return (cpuInfo);
        }


        internal static string GetChassisType()
        {
            string chassisType = string.Empty;
            ManagementClass mc = new ManagementClass("Win32_SystemEnclosure");
            ManagementObjectCollection moc = mc.GetInstances();
            foreach ( ManagementObject mo in moc)
            {
                // Takes the first element of the first enclosure's ChassisTypes array and returns
                // it as its decimal number in text. Later enclosures are skipped, and there is no
                // catch here.
                if ( chassisType == String.Empty)
                {
                    // Get the first value from the list of chassis types
                    ushort[] types = (ushort[])mo.Properties["ChassisTypes"].Value;
                    chassisType = types[0].ToString();
                }
            }
            return (chassisType);
        }
		#endregion
    }
}
