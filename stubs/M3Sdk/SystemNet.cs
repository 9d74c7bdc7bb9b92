// Stands in for the M3 terminal's SystemNet SDK: only what the scanner plug-in calls.
using System;

namespace SystemNet
{
    public class SystemNet
    {
        /// <summary>The terminal's serial number: TERMINAL_SERIAL, M3B0001234 when unset.</summary>
        public string GetSerialNumber()
        {
            string sn = Environment.GetEnvironmentVariable("TERMINAL_SERIAL");
            return string.IsNullOrEmpty(sn) ? "M3B0001234" : sn;
        }
    }
}
