/*
 * Symbologies that decoders can be enabled for, numbered 0 to 6, with UNKNOWN set to 255.
 */
using Microsoft.Win32;

namespace AllaRia.ScanLib
{
    public enum SCANTYPES
    {
        //1D
        EAN8 = 0,
        EAN13 = 1,
        //2D
        DATAMATRIX = 2,
        PDF417 = 3,
        QRCODE = 4,
        CODE128 = 5,
        TEST = 6,
        UNKNOWN = 255,
    }
}
