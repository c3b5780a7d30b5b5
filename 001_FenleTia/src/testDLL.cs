/*
 * Declares one native function, test, imported from an external library and returning a string.
 */
using System;
using System.Runtime.InteropServices;

namespace FenleTia
{
    public class testDLL
    {
        [DllImport(@"D:\readium-sdk-Release-0.5\readium-sdk-Release-0.5\Platform\Windows\ReadiumSDK\Debug\ePub3.dll")]
        public static extern String test();
    }

   
}
