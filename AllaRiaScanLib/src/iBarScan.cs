/*
 * Contract for a scanner driver: per-symbology decoder setup and length limits, enabling, starting
 * or stopping a scan, a blocking ScanWait with a timeout, and OnScan for results. It extends
 * IDisposable.
 */
using System;

namespace AllaRia.ScanLib
{
    public interface iBarScan : IDisposable
    {
        void EnableDecoder(SCANTYPES type);

        void DisableDecoder(SCANTYPES type);

        void DisableAllDecoders();

        void SetMinLength(SCANTYPES type, UInt32 length);

        void SetMaxLength(SCANTYPES type, UInt32 length);

        void Enable();

        void Disable();

        void Scan();

        ScanData ScanWait(int timeout);

        void Stop();

        void Clear();

        barScanStatus Status { get; }

        bool IsEnabled { get; }

        bool IsScanPending { get; }

        event EventHandler<ScanEventArgs> OnScan;

    }
}
