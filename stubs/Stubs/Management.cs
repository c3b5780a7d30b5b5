// Stand-in for WMI (System.Management; see README.md), whose Mono build throws NotImplementedException:
// the members SyteriaInvokeHw and SyteriaGetHardware call. It reads Win32_Processor, Win32_BaseBoard and
// Win32_NetworkAdapterConfiguration from Linux (/proc and /sys); a property Linux does not give is null.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Management
{
    public class ManagementObject
    {
        internal readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public object this[string propertyName]
        {
            // An unknown property name gives null in this stub, whereas System.Management throws
            // ManagementException for a property the class does not have.
            get { object v; return properties.TryGetValue(propertyName, out v) ? v : null; }
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        internal readonly List<ManagementObject> objects = new List<ManagementObject>();

        public int Count { get { return objects.Count; } }

        public IEnumerator GetEnumerator() { return objects.GetEnumerator(); }
    }

    public class ManagementClass
    {
        private readonly string path;

        public ManagementClass(string path) { this.path = path; }

        public ManagementObjectCollection GetInstances()
        {
            ManagementObjectCollection c = new ManagementObjectCollection();
            if (path == "Win32_Processor")
            {
                Dictionary<string, string> cpu = File.ReadAllLines("/proc/cpuinfo").TakeWhile(l => l.Trim() != "")
                    .Where(l => l.Contains(':')).GroupBy(l => l.Split(':')[0].Trim()).ToDictionary(g => g.Key, g => g.First().Split(new[] { ':' }, 2)[1].Trim());
                ManagementObject o = new ManagementObject();
                // x86 names the model and vendor; ARM gives its implementer, part, variant and revision.
                string arm = get(cpu, "CPU part") == null ? null : "ARM implementer " + get(cpu, "CPU implementer") + " part " + get(cpu, "CPU part") + " r" + get(cpu, "CPU variant") + "p" + get(cpu, "CPU revision");
                o.properties["Name"] = get(cpu, "model name") ?? arm;
                o.properties["Manufacturer"] = get(cpu, "vendor_id") ?? get(cpu, "CPU implementer");
                string max = read("/sys/devices/system/cpu/cpu0/cpufreq/cpuinfo_max_freq");
                string mhz = get(cpu, "cpu MHz");
                // Without cpufreq, this stub reports the current "cpu MHz" reading, whereas WMI's
                // MaxClockSpeed is the processor's maximum speed in MHz.
                o.properties["MaxClockSpeed"] = max != null ? (object)(uint)(long.Parse(max) / 1000) : mhz != null ? (object)(uint)double.Parse(mhz, Globalization.CultureInfo.InvariantCulture) : null;
                c.objects.Add(o);
            }
            else if (path == "Win32_BaseBoard")
            {
                ManagementObject o = new ManagementObject();
                o.properties["SerialNumber"] = read("/sys/class/dmi/id/board_serial");
                c.objects.Add(o);
            }
            else if (path == "Win32_NetworkAdapterConfiguration")
            {
                foreach (string dir in Directory.GetDirectories("/sys/class/net").OrderBy(d => d))
                {
                    string mac = read(Path.Combine(dir, "address"));
                    if (Path.GetFileName(dir) == "lo" || mac == null) continue;
                    ManagementObject o = new ManagementObject();
                    o.properties["MACAddress"] = mac.ToUpperInvariant();
                    o.properties["IPEnabled"] = read(Path.Combine(dir, "operstate")) == "up";
                    c.objects.Add(o);
                }
            }
            // Any other class path gives an empty collection here, whereas WMI returns that
            // class's instances, or throws for a class it does not know.
            return c;
        }

        private static string get(Dictionary<string, string> d, string key)
        {
            string v;
            return d.TryGetValue(key, out v) ? v : null;
        }

        private static string read(string file)
        {
            try { return File.ReadAllText(file).Trim(); }
            catch (Exception) { return null; }
        }
    }
}
