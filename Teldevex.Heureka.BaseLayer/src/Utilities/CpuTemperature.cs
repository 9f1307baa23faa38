using System.Collections.Generic;
using System.Management;

namespace Teldevex.Heureka.BaseLayer.Utilities;

public class CpuTemperature
{
    public double CurrentValue { get; set; }
    public string InstanceName { get; set; }

    public static IList<CpuTemperature> Temperatures
    {
        get
        {
            var list = new List<CpuTemperature>();
            using var searcher = new ManagementObjectSearcher("root\\WMI", "SELECT * FROM MSAcpi_ThermalZoneTemperature");
            using var objects = searcher.Get();
            foreach (var obj2 in objects)
            using (obj2)
            {
                var num = System.Convert.ToDouble(obj2["CurrentTemperature"].ToString());
                num = (num - 2732) / 10.0;
                list.Add(new CpuTemperature {CurrentValue = num, InstanceName = obj2["InstanceName"].ToString()});
            }
            return list;
        }
    }
}
