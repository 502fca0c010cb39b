// WMI stand-in (System.Management), not the real library: Mono leaves System.Management unimplemented.
// It answers the WMI queries that JalveBex makes (Win32_BaseBoard, Win32_DiskDrive, Win32_Processor,
// Win32_ComputerSystemProduct, Win32_NetworkAdapterConfiguration) from what the Linux kernel tells of
// this machine (/sys/class/dmi/id, /proc/cpuinfo, /sys/block, /sys/class/net), with empty values where it has none.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Management
{
    public class ManagementScope
    {
        /// <summary>
        /// The path is ignored in this stub, whereas the real scope names the WMI namespace to
        /// connect to.
        /// </summary>
        public ManagementScope(string path) { }
    }

    public class SelectQuery
    {
        public SelectQuery(string queryString) { QueryString = queryString; }
        public string QueryString { get; }
    }

    public class PropertyData
    {
        internal PropertyData(string name, object value) { Name = name; Value = value; }
        public string Name { get; }
        public object Value { get; }
    }

    public class PropertyDataCollection : IEnumerable
    {
        private readonly List<PropertyData> properties = new List<PropertyData>();
        internal void Add(string name, object value) => properties.Add(new PropertyData(name, value));
        public IEnumerator GetEnumerator() => properties.GetEnumerator();
    }

    public class ManagementBaseObject
    {
        public PropertyDataCollection Properties { get; } = new PropertyDataCollection();
    }

    public class ManagementObject : ManagementBaseObject { }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementBaseObject> objects;
        internal ManagementObjectCollection(List<ManagementBaseObject> objects) { this.objects = objects; }
        public IEnumerator GetEnumerator() => objects.GetEnumerator();
        public void Dispose() { }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string query;
        public ManagementObjectSearcher(ManagementScope scope, SelectQuery query) { this.query = query.QueryString; }

        public ManagementObjectCollection Get()
        {
            var result = new List<ManagementBaseObject>();
            // Only the class name is looked for in the query, by substring, so WHERE clauses and
            // selected property lists are ignored, unlike real WQL.
            string q = query.ToLowerInvariant();
            if (q.Contains("win32_baseboard"))
            {
                result.Add(Make(("Manufacturer", Dmi("board_vendor")), ("Product", Dmi("board_name")), ("Version", Dmi("board_version")), ("SerialNumber", Dmi("board_serial"))));
            }
            else if (q.Contains("win32_computersystemproduct"))
            {
                result.Add(Make(("UUID", Dmi("product_uuid"))));
            }
            else if (q.Contains("win32_processor"))
            {
                var cpu = CpuInfo();
                string Get(string key) => cpu.TryGetValue(key, out var v) ? v : "";
                // Every value is a string here, whereas WMI types NumberOfCores and the cache
                // sizes as unsigned integers.
                result.Add(Make(("Name", Get("model name")), ("NumberOfCores", Get("cpu cores")), ("L2CacheSize", ""), ("L3CacheSize", Get("cache size")),
                    ("ProcessorId", Get("vendor_id") + Get("cpu family") + Get("model") + Get("stepping"))));
            }
            else if (q.Contains("win32_diskdrive"))
            {
                string disk = Directory.Exists("/sys/block")
                    ? Directory.GetDirectories("/sys/block").Select(Path.GetFileName).Where(n => !n.StartsWith("loop") && !n.StartsWith("ram")).OrderBy(n => n).FirstOrDefault()
                    : null;
                // Only the first disk by name is reported, where WMI gives one object per drive.
                if (disk != null)
                {
                    result.Add(Make(("Model", Read("/sys/block/" + disk + "/device/model")), ("SerialNumber", Read("/sys/block/" + disk + "/device/serial"))));
                }
            }
            else if (q.Contains("win32_networkadapterconfiguration"))
            {
                if (Directory.Exists("/sys/class/net"))
                {
                    foreach (var dir in Directory.GetDirectories("/sys/class/net").OrderBy(d => d))
                    {
                        string mac = Read(Path.Combine(dir, "address"));
                        if (Path.GetFileName(dir) == "lo" || mac == "" || mac == "00:00:00:00:00:00") continue;
                        result.Add(Make(("MACAddress", mac.ToUpperInvariant())));
                    }
                }
            }
            return new ManagementObjectCollection(result);
        }

        public void Dispose() { }

        private static ManagementObject Make(params (string Name, string Value)[] values)
        {
            var obj = new ManagementObject();
            foreach (var (name, value) in values) obj.Properties.Add(name, value);
            return obj;
        }

        private static string Dmi(string name) => Read("/sys/class/dmi/id/" + name);

        private static string Read(string path)
        {
            try { return File.Exists(path) ? File.ReadAllText(path).Trim() : ""; }
            catch (Exception) { return ""; }
        }

        private static Dictionary<string, string> CpuInfo()
        {
            var values = new Dictionary<string, string>();
            foreach (var line in Read("/proc/cpuinfo").Split('\n'))
            {
                if (line.Trim() == "" && values.Count > 0) break;
                int i = line.IndexOf(':');
                if (i > 0) values[line.Substring(0, i).Trim()] = line.Substring(i + 1).Trim();
            }
            return values;
        }
    }
}
