/*
 * Stand-in for WMI's System.Management off Windows, where Mono's answers no query. It answers
 * Win32_ComputerSystemProduct with this machine's UUID: product_uuid where readable, else the
 * machine id written as a UUID.
 */
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        string query;

        public ManagementObjectSearcher(string queryString)
        {
            query = queryString;
        }

        public ManagementObjectCollection Get()
        {
            var rows = new ManagementObjectCollection();
            if (query.IndexOf("Win32_ComputerSystemProduct", StringComparison.OrdinalIgnoreCase) < 0)
                return rows;
            string uuid;
            try
            {
                uuid = File.ReadAllText("/sys/class/dmi/id/product_uuid").Trim();
            }
            catch (Exception)
            {
                uuid = new Guid(File.ReadAllText("/etc/machine-id").Trim()).ToString();
            }
            rows.Add(new ManagementObject { UUID = uuid.ToUpperInvariant() });
            return rows;
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectCollection : List<ManagementObject>, IDisposable
    {
        public void Dispose()
        {
        }
    }

    public class ManagementObject
    {
        internal string UUID;

        public object this[string propertyName]
        {
            get { return propertyName == "UUID" ? UUID : null; }
        }
    }
}
