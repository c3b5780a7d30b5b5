using System.Management;
namespace FenleTia
{
    /// <summary>
    /// The results go into static fields, so all instances share whatever the last GetHw call read.
    /// </summary>
    class SyteriaGetHardware
    {
        public static string CpuNo;
        public static string MbNo;
        public static string MacNo;

        public SyteriaGetHardware()
        {
        }

        /// <summary>
        /// Each call runs several WMI queries, and the fields stay null until the first call.
        /// </summary>
        public void GetHw()
        {
            CpuNo = CpuId();
            MbNo = BaseId();
            MacNo = MacId();
        }

        /// <summary>
        /// Return a hardware info using class, propiety
        /// </summary>
        private static string Identifier(string wmiClass, string wmiProperty)
        {
            string result = "";
            var mc = new ManagementClass(wmiClass);
            ManagementObjectCollection moc = mc.GetInstances();
            foreach (ManagementObject mo in moc)
            {
                if (result == "")
                {
                    try
                    {
                        result = mo[wmiProperty].ToString();
                        break;
                    }
                    catch
                    {
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// An instance counts only when wmiMustBeTrue reads "True". If that property is null, the
        /// exception leaves the method, because that check is outside the try.
        /// </summary>
        private static string Identifier(string wmiClass, string wmiProperty,
            string wmiMustBeTrue)
        {
            string result = "";
            var mc = new ManagementClass(wmiClass);
            ManagementObjectCollection moc = mc.GetInstances();
            foreach (ManagementObject mo in moc)
            {
                if (mo[wmiMustBeTrue].ToString() == "True")
                {
                    //Only get the first one
                    if (result == "")
                    {
                        try
                        {
                            result = mo[wmiProperty].ToString();
                            break;
                        }
                        catch
                        {
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Get CPU Info
        /// </summary>
        /// <returns></returns>
        private static string CpuId()
        {
            //Uses first CPU identifier available in order of preference
            //Don't get all identifiers, as it is very time consuming
            string retVal = Identifier("Win32_Processor", "UniqueId");

            // The clock speed is added only on the Name or Manufacturer fallback, e.g. Name "X"
            // with MaxClockSpeed "3600" gives "X3600".
            if (retVal == "") //If no UniqueID, use ProcessorID
            {
                retVal = Identifier("Win32_Processor", "ProcessorId");
                if (retVal == "") //If no ProcessorId, use Name
                {
                    retVal = Identifier("Win32_Processor", "Name");
                    if (retVal == "") //If no Name, use Manufacturer
                    {
                        retVal = Identifier("Win32_Processor", "Manufacturer");
                    }
                    //Add clock speed for extra security
                    retVal += Identifier("Win32_Processor", "MaxClockSpeed");
                }
            }
            return retVal;
        }

        private static string BaseId()
        {
            return Identifier("Win32_BaseBoard", "SerialNumber");
        }

        /// <summary>
        /// MAC address of the first IP-enabled network adapter
        /// </summary>
        /// <returns></returns>
        private static string MacId()
        {
            return Identifier("Win32_NetworkAdapterConfiguration", "MACAddress", "IPEnabled");
        }
    }
}
