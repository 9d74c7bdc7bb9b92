/*
 * Describes one scanner device by name, DEVICETYPES value, friendly name and port. The constructor
 * sets all four, and the setters are internal, so code outside this library can only read them.
 */
using System;

namespace AllaRia.ScanLib
{
    public class Device
    {
        public Device(String DeviceName, DEVICETYPES DeviceType, string FrendlyName, string PortName)
        {
            this.DeviceName = DeviceName;
            this.DeviceType = DeviceType;
            // The FrendlyName argument is what FriendlyName exposes.
            this.FriendlyName = FrendlyName;
            this.PortName = PortName;
        }

        public string DeviceName { get; internal set; }

        public DEVICETYPES DeviceType { get; internal set; }

        public string FriendlyName { get; internal set; }

        public string PortName { get; internal set; }
    }
}
