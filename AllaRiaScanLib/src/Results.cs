/*
 * Result codes for scan operations. SUCCESS is zero, and every other code is written as a 32-bit
 * hex value and cast to Int32.
 */
using System;

namespace AllaRia.ScanLib
{
    public enum Results
    {
        SUCCESS = 0,
        /// <summary>
        /// unchecked is required because 0xa000001f exceeds Int32.MaxValue; the cast keeps the bits
        /// and yields a negative int.
        /// </summary>
        PENDING = unchecked((Int32)0xa000001f),
        CANCELED = unchecked((Int32)0xa000001d),
        NOTENABLED = unchecked((Int32)0xa0000010),
        TIMEOUT = unchecked((Int32)0xa0000050),
        EXCEPTION = unchecked((Int32)0xa000002b),
        BUFFERTOOSMALL = unchecked((Int32)0xa0000021),
        INVALIDPARAM = unchecked((Int32)0xa000001a),
        E_WIAUSBMGR_NO_READ = unchecked((Int32)0xa0000060),
        SDK_REGISTER_EVENT_ERROR = unchecked((Int32)0xa0000061),
        E_COMM_ERROR = unchecked((Int32)0xa0000062),
        /// <summary>
        /// All 32 bits set wraps to -1 as an Int32.
        /// </summary>
        UNKNOWN = unchecked((Int32)0xffffffff),
    }
}
