/*
 * Reads facts about the local Windows machine: whether the user is an administrator, the OS major
 * version, a volume serial number, a MAC address, the processor id and the chassis type. Most
 * values come from WMI queries through System.Management; one MAC variant uses NetworkInterface
 * instead. The methods are static and independent, except that GetCPUId keeps its result in the
 * static cpuInfo field for later calls.
 */
using System;
using System.Management;
using System.Net.NetworkInformation;
using Microsoft.Win32;
using System.Security;
using System.Security.Principal;
using System.Threading;

namespace TORSATRA.Framework
{
    internal class Machine
    {
        public static bool IsUserInAdminGroup() {

            bool fInAdminGroup = false;

            try {
                // Makes Thread.CurrentPrincipal a WindowsPrincipal for this AppDomain so the cast
                // below holds; a SecurityException from these calls makes the method report false.
                AppDomain.CurrentDomain.SetPrincipalPolicy(PrincipalPolicy.WindowsPrincipal);
                WindowsPrincipal principal = (WindowsPrincipal)Thread.CurrentPrincipal;
                WindowsIdentity identity = (WindowsIdentity)principal.Identity;
                fInAdminGroup = principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (SecurityException) {
                fInAdminGroup = false;
            }

            return fInAdminGroup;
        }

        public static bool IsRunningVista() {
            return Environment.OSVersion.Version.Major > 5;
        }
        public static string GetVolumeSerial(string strDriveLetter) {
            String strSerialNumber = string.Empty;
            try {
                // An empty or null letter falls back to drive C; the letter is passed without a
                // colon, e.g. "D" gives the WMI path win32_logicaldisk.deviceid="D:".
                if (strDriveLetter == "" || strDriveLetter == null) { strDriveLetter = "C"; }
                ManagementObject disk = new ManagementObject("win32_logicaldisk.deviceid=\"" + strDriveLetter + ":\"");
                disk.Get();
                strSerialNumber = disk["VolumeSerialNumber"].ToString();
            }
            catch (Exception e) {
                // Any failure, such as a missing drive, is logged and the empty string is
                // returned.
                EventManager.LogException(e);
            }
            return strSerialNumber;
        }

        /// <summary>
        /// Cache for GetCPUId; empty means not yet read.
        /// </summary>
        static string cpuInfo = string.Empty;

        public static string GetMACAddress1(int cardNumber) {
            //Return MAC Address of Network Card

            //IF a computer has multiple network cards,
            //then there can be multiple return values for 
            //this method


            ManagementClass objMC =
              new ManagementClass("Win32_NetworkAdapterConfiguration");
            ManagementObjectCollection objOC = objMC.GetInstances();
            String MACAddress = String.Empty;
            int n = 0;
            foreach (ManagementObject objMO in objOC) {
                // Only IP-enabled adapters are counted, so cardNumber 0 means the first adapter
                // with IP enabled; if none matches, the empty string is returned.
                if ((bool)objMO["IPEnabled"]) {
                    if (n == cardNumber) {
                        MACAddress = objMO["MacAddress"].ToString();
                    }
                    n += 1;
                }
                objMO.Dispose();
            }
            // Colons are stripped here, while GetMACAddress keeps them.
            MACAddress = MACAddress.Replace(":", "");
            return MACAddress;
        }

        public static string GetMACAddress(int cardNumber) {
            int i = 0;
            NetworkInterface[] nic = NetworkInterface.GetAllNetworkInterfaces();
            if (nic != null) {
                foreach (NetworkInterface adapter in nic) {
                    switch (adapter.NetworkInterfaceType) {
                        case NetworkInterfaceType.Ethernet:
                        case NetworkInterfaceType.Ethernet3Megabit:
                        case NetworkInterfaceType.FastEthernetT:
                        case NetworkInterfaceType.FastEthernetFx:
                        case NetworkInterfaceType.GigabitEthernet:
                            // Only the Ethernet types above advance the counter; the
                            // post-increment compares before counting, so cardNumber 0 picks the
                            // first Ethernet adapter.
                            if (i++ == cardNumber) {
                                byte[] bytes = adapter.GetPhysicalAddress().GetAddressBytes();
                                string str = string.Empty;
                                string delimiter = string.Empty;
                                for (int a = 0; a < bytes.Length; a++) {
                                    // Each byte becomes two uppercase hex digits joined by colons,
                                    // e.g. bytes 0x0A, 0x1B give "0A:1B".
                                    str = str + delimiter + bytes[a].ToString("X2");
                                    delimiter = ":";
                                }
                                return str;
                            }
                            break;
                    }
                }
            }
            return String.Empty;
        }

        public static string GetCPUId() {
            if (cpuInfo == string.Empty)// only retrieve it once
            {
                ManagementClass mc = new ManagementClass("Win32_Processor");
                ManagementObjectCollection moc = mc.GetInstances();
                foreach (ManagementObject mo in moc) {
                    // Only the first processor's id is kept; later processors are skipped.
                    if (cpuInfo == string.Empty) {
                        //only get one cpu id
                        cpuInfo = mo.Properties["ProcessorId"].Value.ToString();
                    }
                }
            }
            return cpuInfo;
        }
        public static string GetChassisType() {
            string strChassisType = string.Empty;
            ManagementClass mc = new ManagementClass("Win32_SystemEnclosure");
            ManagementObjectCollection moc = mc.GetInstances();
            foreach (ManagementObject mo in moc) {
                if (strChassisType == string.Empty) {
                    ushort[] chassisTypes = (ushort[])(mo.Properties["ChassisTypes"].Value);
                    // Takes the first chassis type code of the first enclosure and returns it as a
                    // decimal string.
                    strChassisType = chassisTypes[0].ToString();
                }
            }
            return strChassisType;
        }
    }
}
