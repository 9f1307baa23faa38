/*
 * Queries WMI in root\WMI for ACPI thermal zones and returns one entry per zone, with its instance
 * name and a Celsius value. Each read of Temperatures runs a fresh query and disposes every result
 * object.
 */
using System;
using System.Collections.Generic;
using System.Management;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    public class CpuTemperature
    {
        public double CurrentValue { get; set; }

        public string InstanceName { get; set; }

        public static IList<CpuTemperature> Temperatures
        {
            get
            {
                var temperatures = new List<CpuTemperature>();
                
                using (ManagementObjectSearcher query = new ManagementObjectSearcher("root\\WMI",
                "SELECT * " + "FROM MSAcpi_ThermalZoneTemperature"))
                using (ManagementObjectCollection results = query.Get())
                foreach (System.Management.ManagementObject result in results)
                using (result)
                {
                    // The formula treats the raw reading as tenths of a kelvin: 3032 becomes (3032
                    // - 2732) / 10 = 30.0.
                    double tempCelcius = Convert.ToDouble(result["CurrentTemperature"].ToString());
                    tempCelcius = (tempCelcius - 2732) / 10.0;

                    temperatures.Add(new CpuTemperature { CurrentValue = tempCelcius, InstanceName = result["InstanceName"].ToString() });
                }

                return temperatures;
            }
        }
    }
}
