/*
 * Collects machine identifiers through WMI and hands them to a form. GetHardWareSignature reads
 * the CPU, baseboard and MAC identifiers and packs them into SyteriaHardwareInfo.GetInfo. It then
 * passes them to the FrmUserAuth's HardwareNotifier through Control.Invoke, which runs on that
 * form's UI thread. The static getters return each identifier directly, and every value comes from
 * Identifier, which takes the first usable WMI instance value.
 */
using System.Management;

namespace FenleTia
{
    class SyteriaInvokeHw
    {
        /// <summary>
        /// _caller is set only by the FrmUserAuth constructor and _caller2 only by the FrmMain one,
        /// so each instance holds just one of them.
        /// </summary>
        private readonly FrmUserAuth _caller;
        private readonly FrmMain _caller2;
         public SyteriaInvokeHw(FrmUserAuth caller)
        {
            _caller = caller;
        }

         public SyteriaInvokeHw(FrmMain caller)
         {
             _caller2 = caller;
         }

        /// <summary>
        /// Uses _caller, so it needs an instance built with the FrmUserAuth constructor. BiosId is
        /// left null. Control.Invoke blocks until the form's delegate has finished.
        /// </summary>
        public void GetHardWareSignature()
        {
            
            var getInfo = new SyteriaHardwareInfo.GetInfo
                              {
                                  CpuId = CpuId(),
                                  BaseId = BaseId(),
                                  MacId = MacId()
                              };
          
            _caller.Invoke(_caller.HardwareNotifier, getInfo );
          
            
        }
        public static string getCpuID()
        {
            string getcpuid = CpuId();
            return getcpuid;
        }

        public static string getMainBoardID()
        {
            string getbaseid = BaseId();
            return getbaseid;
        }

        public static string getMacID()
        {
            string getmacid = MacId();
            return getmacid;
        }

        /// <summary>
        /// Return a hardware info using class, propiety
        /// </summary>
        private static string Identifier(string wmiClass, string wmiProperty, 
            string wmiMustBeTrue)
        {
            // Only instances whose wmiMustBeTrue property reads "True" are considered. The first
            // of those whose wmiProperty converts to text wins; a null value throws inside the try
            // and that instance is skipped. No match gives an empty string.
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
        /// Return a hardware info using class, propiety
        /// </summary>
        private static string Identifier(string wmiClass, string wmiProperty)
        {
            // Works like the filtered overload without the filter: the first instance with a
            // non-null wmiProperty decides the result, and no such instance gives an empty string.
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
        /// Get CPU Info
        /// </summary>
        /// <returns></returns>
        private static string CpuId()
        {
            //Uses first CPU identifier available in order of preference
            //Don't get all identifiers, as it is very time consuming
            string retVal = Identifier("Win32_Processor", "UniqueId");

            // The fallback chain is UniqueId, then ProcessorId, then Name or Manufacturer. Only
            // the Name/Manufacturer path has MaxClockSpeed appended; for example, Name "X" and
            // speed "2400" give "X2400".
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

        //Motherboard ID
        private static string BaseId()
        {
            return Identifier("Win32_BaseBoard", "SerialNumber");
        }

        //MAC address of the first IP-enabled network adapter
        private static string MacId()
        {
            return Identifier("Win32_NetworkAdapterConfiguration", "MACAddress", "IPEnabled");
        }



        /// <summary>
        /// Weights each character code by its 1-based position, sums the products, pads the sum
        /// with zeros and keeps the first eight characters. For example, "AB" gives 65*1 + 66*2 =
        /// 197, and "19700000000" is cut to "19700000".
        /// </summary>
        private string Pack(string text)
        {
            int mySum = 0;
            int counter = 0;

            foreach (char items in text)
            {
                char word = items;
                counter++;
                mySum += word * counter;
            }

            string xvalue = mySum + "00000000";
            return xvalue.Substring(0, 8);

        }
    }
}
