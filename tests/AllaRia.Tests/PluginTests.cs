/*
 * Tests the scanner plug-in loaded from Scanner.dll by reflection, feeding it reads through a
 * temporary file named by the IMAGER_INPUT variable; each line of that file is a symbology name, a
 * tab and the read text. The constructor points IMAGER_INPUT at that file before loading, then
 * enables PDF417 alone with lengths 40 to 90, and Dispose gives the variable back the value the
 * process had. NextScan turns the next OnScan event into a task, so a test must call it before
 * Scan to catch the event. TerminalInfoTests set the TERMINAL_ variables for one test and clear
 * them afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AllaRia.ScanLib;
using Xunit;

namespace AllaRia.Tests
{
    /// <summary>The M3 plug-in loaded as the program loads it, set up as frmScan.ScanInit(PDF417) does.</summary>
    public class ScannerTests : IDisposable
    {
        /// <summary>
        /// Its length must lie within the 40 to 90 set below, so the full value is delivered while
        /// its 39-character prefix falls under the minimum.
        /// </summary>
        const string Pdf417 = "22N00001BKG7XW5JSHRT7LHV0101021003500000011023NP7ZJTVL28DW3GWVHZDFD5";
        static readonly string Lib = Path.Combine(Utils.GetCurrentDirectory(), "Scanner.dll");
        /// <summary>
        /// GetTempFileName creates the empty file, so it exists before any read is written to it.
        /// </summary>
        readonly string input = Path.GetTempFileName();
        /// <summary>
        /// Read before the constructor replaces the variable, so Dispose can restore the value the
        /// program's tests rely on.
        /// </summary>
        readonly string programInput = Environment.GetEnvironmentVariable("IMAGER_INPUT");
        readonly iBarScan scanner;

        public ScannerTests()
        {
            // Set before the plug-in is loaded and enabled, so this test's reads come from its own
            // file and not from the program fixture's.
            Environment.SetEnvironmentVariable("IMAGER_INPUT", input);
            scanner = (iBarScan)Utils.LoadClassFromLib(Lib, "Scanner");
            scanner.Enable();
            // All decoders off first, then only PDF417 on, bounded to 40 to 90 characters; the
            // first test relies on both the DataMatrix line and the 39-character line being
            // dropped.
            scanner.DisableAllDecoders();
            scanner.EnableDecoder(SCANTYPES.PDF417);
            scanner.SetMinLength(SCANTYPES.PDF417, 40);
            scanner.SetMaxLength(SCANTYPES.PDF417, 90);
        }

        public void Dispose()
        {
            // The scanner is disposed before its input file is deleted.
            scanner.Dispose();
            File.Delete(input);
            Environment.SetEnvironmentVariable("IMAGER_INPUT", programInput);
        }

        Task<ScanData> NextScan()
        {
            // RunContinuationsAsynchronously keeps the awaiting test from running inline inside
            // the plug-in's OnScan call.
            var done = new TaskCompletionSource<ScanData>(TaskCreationOptions.RunContinuationsAsynchronously);
            EventHandler<ScanEventArgs> handler = null;
            // The handler removes itself on the first event, so a later scan does not touch this
            // task; Single expects exactly one read in the event.
            handler = (s, e) => { scanner.OnScan -= handler; done.TrySetResult(e.ScanDataCollection.Single()); };
            scanner.OnScan += handler;
            return done.Task;
        }

        [Fact]
        public async Task Scan_delivers_only_an_enabled_symbology_within_its_lengths()
        {
            // Three reads in order: a DataMatrix one (decoder disabled), a PDF417 one of 39
            // characters (under the minimum) and the full PDF417 one; only the last may arrive.
            File.WriteAllLines(input, new[] { "DataMatrix\t" + new string('D', 31), "PDF417\t" + Pdf417.Substring(0, 39), "PDF417\t" + Pdf417 });
            Task<ScanData> next = NextScan();
            scanner.Scan();
            // The 5 s delay bounds the wait: if it finishes first, Assert.Same fails instead of
            // the test hanging.
            Assert.Same(next, await Task.WhenAny(next, Task.Delay(5000)));
            ScanData read = await next;
            Assert.Equal((Results.SUCCESS, SCANTYPES.PDF417, Pdf417), (read.Result, read.Type, read.Text));
            // The file is expected empty afterwards, so the rejected lines are consumed too and
            // not left for the next scan.
            Assert.Equal("", File.ReadAllText(input));
        }

        [Fact]
        public async Task ScanWait_returns_the_read_as_it_comes_or_E_COMM_ERROR_on_timeout()
        {
            File.WriteAllText(input, "PDF417\t" + Pdf417 + "\n");
            var watch = System.Diagnostics.Stopwatch.StartNew();
            // ScanWait blocks, hence Task.Run; finishing well under half of the 8000 ms time-out
            // shows it returns as soon as the read is there.
            ScanData read = await Task.Run(() => scanner.ScanWait(8000));
            Assert.InRange(watch.ElapsedMilliseconds, 0, 4000);
            Assert.Equal((Results.SUCCESS, SCANTYPES.PDF417, Pdf417), (read.Result, read.Type, read.Text));
            // Only a disabled symbology is waiting now, so the 1000 ms wait runs out and yields
            // E_COMM_ERROR, UNKNOWN and empty text.
            File.WriteAllText(input, "DataMatrix\t" + new string('D', 31) + "\n");
            ScanData none = await Task.Run(() => scanner.ScanWait(1000));
            Assert.Equal((Results.E_COMM_ERROR, SCANTYPES.UNKNOWN, ""), (none.Result, none.Type, none.Text));
        }

        [Fact]
        public async Task Disposing_an_older_scanner_leaves_the_newer_one_reading()
        {
            // A second instance from the same library, loaded while the first is still enabled.
            var newer = (iBarScan)Utils.LoadClassFromLib(Lib, "Scanner");
            try
            {
                // The older instance is disposed first; the newer must still read after that.
                scanner.Dispose();
                // Only PDF417 is enabled on the newer instance, with no lengths set.
                newer.EnableDecoder(SCANTYPES.PDF417);
                File.WriteAllText(input, "PDF417\t" + Pdf417 + "\n");
                ScanData read = await Task.Run(() => newer.ScanWait(3000));
                Assert.Equal((Results.SUCCESS, Pdf417), (read.Result, read.Text));
            }
            finally
            {
                newer.Dispose();
            }
        }

        [Fact]
        public async Task Scan_on_a_disabled_scanner_reports_SDK_REGISTER_EVENT_ERROR()
        {
            // With the scanner disabled, Scan raises OnScan before it returns, so the task is
            // already complete when checked.
            scanner.Disable();
            Task<ScanData> next = NextScan();
            scanner.Scan();
            Assert.True(next.IsCompleted);
            Assert.Equal(Results.SDK_REGISTER_EVENT_ERROR, (await next).Result);
        }
    }

    /// <summary>Terminal facts through the plug-in's TerminalInfo and the Windows CE stand-in (TAPI, OEM string).</summary>
    public class TerminalInfoTests
    {
        [Fact]
        public void TerminalInfo_reads_IMEI_model_serial_and_emulator_from_the_OS()
        {
            Environment.SetEnvironmentVariable("TERMINAL_IMEI", "490154203237518");
            Environment.SetEnvironmentVariable("TERMINAL_SERIAL", "M3B7654321");
            // No OEM string, so neither object counts as an emulator.
            Environment.SetEnvironmentVariable("TERMINAL_OEM", null);
            try
            {
                var info = (iTerminalInfo)Utils.LoadClassFromLib(Path.Combine(Utils.GetCurrentDirectory(), "Scanner.dll"), "TerminalInfo");
                // A directly constructed iTerminalInfo must agree with the plug-in's object on
                // IMEI and serial number.
                var tapi = new iTerminalInfo();
                Assert.Equal(("490154203237518", "M3 Black", "M3B7654321", false), (info.GetIMEI(), info.GetModel(), info.GetSerialNumber(), info.isEmulator));
                Assert.Equal(("490154203237518", "M3B7654321"), (tapi.GetIMEI(), tapi.GetSerialNumber()));

                // With the OEM string set, the model is that string, the terminal counts as an
                // emulator and the serial number becomes 123456789 instead of TERMINAL_SERIAL.
                Environment.SetEnvironmentVariable("TERMINAL_OEM", "Microsoft DeviceEmulator");
                Assert.Equal(("Microsoft DeviceEmulator", true, "123456789"), (tapi.GetModel(), tapi.isEmulator, tapi.GetSerialNumber()));
            }
            finally
            {
                foreach (string name in new[] { "TERMINAL_IMEI", "TERMINAL_SERIAL", "TERMINAL_OEM" })
                    Environment.SetEnvironmentVariable(name, null); // the program's tests use the defaults
            }
        }
    }
}
