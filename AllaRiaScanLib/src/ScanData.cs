/*
 * One decoded read: the text, its Results code and its symbology, all fixed by the constructor
 * because the setters are internal.
 */
using System;

namespace AllaRia.ScanLib
{
    public class ScanData
    {
        public ScanData(String text, Results result, SCANTYPES type)
        {
            Text = text;
            Result = result;
            Type = type;
        }
        public string Text { get; internal set; } 

        public Results Result { get; internal set; }

        public SCANTYPES Type { get; internal set; }
    }
}
