/*
 * Defines GetInfo, a plain struct that carries CPU, BIOS, baseboard and MAC identifier strings
 * from SyteriaInvokeHw to a form.
 */
using System.Management;

namespace FenleTia 
{
    public class SyteriaHardwareInfo
    {
        public SyteriaHardwareInfo()
        {

       }

        public struct GetInfo
        {
            public string CpuId;
            public string BiosId;
            public string BaseId;
            public string MacId;
        }
    }
}
