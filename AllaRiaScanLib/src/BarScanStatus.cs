/*
 * Empty type that iBarScan implementations return from their Status property.
 */
namespace AllaRia.ScanLib
{
    public class barScanStatus
    {
    }
}
