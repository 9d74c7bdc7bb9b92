/*
 * Event data for iBarScan.OnScan, holding in a public field whatever sequence the constructor
 * received.
 */
using System;
using System.Collections.Generic;

namespace AllaRia.ScanLib
{
    public class ScanEventArgs : EventArgs
    {
        public IEnumerable<ScanData> ScanDataCollection;

        public ScanEventArgs(IEnumerable<ScanData> data)
        {
            this.ScanDataCollection = data;
        }
    }
}
