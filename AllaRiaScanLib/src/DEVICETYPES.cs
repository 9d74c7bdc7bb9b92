/*
 * Identifies a scanner by connection and kind, with internal, Bluetooth and serial kinds placed in
 * separate blocks of ten.
 */
namespace AllaRia.ScanLib
{
    public enum DEVICETYPES
    {
        INTERNAL_LASER1,
        INTERNAL_IMAGER1,
        INTERNAL_CAMERA1,
        BT_LASER1 = 10,
        BT_IMAGER1 = 11,
        BT_CAMERA1 = 12,
        SERIAL_LASER1 = 20,
        SERIAL_IMAGER1 = 21,
        SERIAL_CAMERA1 = 22,
        /// <summary>
        /// These two values sit well outside the per-connection blocks, so they cannot collide with
        /// a device kind.
        /// </summary>
        FIRSTAVAILABLE=255,
        UNKNOWN=65535,
    }
}
