/*
 * Tests the program's start-up path against a registration service that the shared fixture runs
 * locally. It covers checking access, registering an unknown terminal, falling back offline to the
 * registration kept on the device, and activating the local database. Terminal sets the static
 * Program fields as a successful start would leave them. It also clears DBWork's private singleton
 * by reflection so that ActivateDB behaves as on a first start. The tests share Program statics,
 * the server process and the database file, so they run in one xUnit collection and restore what
 * they change in finally blocks.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using AllaRia2;
using AllaRia2.Hardware;
using AllaRia2.Infrastructure;
using Microsoft.Win32;
using Xunit;

namespace AllaRia.Tests
{
    /// <summary>The program's state after a successful start (Program.Main): registered terminal, online, database.</summary>
    static class Terminal
    {
        /// <summary>
        /// Binding flags that reach DBWork's private static field and its private instance members
        /// alike.
        /// </summary>
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        /// <summary>
        /// The database file the tests delete, seed and lock from a second connection.
        /// </summary>
        internal static readonly string DbFile = Tools.GetCurrentDirectory() + "\\local.sdf";

        /// <summary>The terminal as the OS stand-in gives it by default: the service's listed IMEI 352000000000017.</summary>
        internal static void Load()
        {
            Program.Info = LibUtils.GetTerminalInfo();
        }

        internal static void Ready()
        {
            // Online, so that CheckAccess asks the service instead of returning the kept
            // registration. The terminal registers only when the check fails, so repeated calls
            // reuse an existing registration.
            Program.offline = false;
            Load();
            Program.vector = StartProc.getVector();
            var device = StartProc.CheckAccess(null);
            if (!string.IsNullOrEmpty(device.ErrorMessage))
                device = StartProc.RegisterTerminal(null);
            StartProc.GetTerminalInfo(null, device);
            if (Program.db == null)
                StartProc.ActivateDB(null);
        }

        /// <summary>ActivateDB as at the first start of the program (DBWork keeps its first instance in a static).</summary>
        internal static void ActivateDB(Action<string> prepareFile)
        {
            // Deleting first means ActivateDB finds either no file or only what prepareFile wrote.
            // Clearing _instance stops DBWork from handing back its cached instance.
            File.Delete(DbFile);
            prepareFile?.Invoke(DbFile);
            typeof(DBWork).GetField("_instance", Private).SetValue(null, null);
            StartProc.ActivateDB(null);
        }

        /// <summary>A version-1 database: DBWork's own CreateDb (the create block alone) on the file.</summary>
        internal static void CreateVersion1(string file)
        {
            // GetUninitializedObject skips DBWork's constructor, so only CreateDb touches the file
            // and the schema stays at version 1.
            var db = (DBWork)FormatterServices.GetUninitializedObject(typeof(DBWork));
            typeof(DBWork).GetField("_dbfile", Private).SetValue(db, file);
            typeof(DBWork).GetMethod("CreateDb", Private).Invoke(db, null);
            Assert.Equal(1, db.GetDbVersion());
        }
    }

    /// <summary>
    /// Tests in this collection run one at a time, which they need because they share static
    /// Program state and the fixture's server.
    /// </summary>
    [Collection("Program")]
    public class StartupTests
    {
        readonly ProgramFixture fixture;

        public StartupTests(ProgramFixture fixture) { this.fixture = fixture; }

        [Fact]
        public void Unregistered_terminal_registers_keeps_its_vector_and_organisation()
        {
            // a terminal the service has never seen, with nothing kept on the device
            fixture.StopServer();
            // With its state file removed while stopped, the restarted service has no
            // registrations, and deleting the registry key removes the one kept on the device.
            File.Delete(Path.Combine(fixture.ServerDir, "server-state.json"));
            fixture.StartServer();
            Registry.CurrentUser.DeleteSubKeyTree(StartProc.RegKey, false);
            Program.offline = false;
            Terminal.Load();
            Program.vector = StartProc.getVector();
            Assert.Equal("NotFound", StartProc.CheckAccess(null).ErrorMessage);

            var reg = StartProc.RegisterTerminal(null);
            Assert.True(string.IsNullOrEmpty(reg.ErrorMessage));
            Assert.NotEmpty(reg.AuthKey);
            // Registration both stores the key, which getVector reads back, and sets
            // Program.vector.
            Assert.Equal(reg.AuthKey, StartProc.getVector());
            Assert.Equal(reg.AuthKey, Program.vector);

            var access = StartProc.CheckAccess(null);
            Assert.Equal("", access.ErrorMessage);
            StartProc.GetTerminalInfo(null, access);
            var kept = StartProc.GetRegInfo();
            Assert.Equal(("7816543212", "781601001"), (access.OrgINN, access.OrgKPP));
            Assert.Equal((access.OrgName, access.OrgINN, access.OrgKPP, access.Fio, access.SerialNumber, access.ov),
                (kept.OrgName, kept.OrgINN, kept.OrgKPP, kept.Fio, kept.SerialNumber, kept.ov));
        }

        [Fact]
        public void Wrong_key_is_denied_and_offline_the_kept_registration_is_given()
        {
            Terminal.Ready();
            // GetTerminalInfo keeps this registration on the device, and the offline check below
            // returns it.
            StartProc.GetTerminalInfo(null, StartProc.CheckAccess(null));
            string vector = Program.vector;
            // Any key other than the registered one. The real vector is restored in finally so
            // later tests keep access.
            Program.vector = Convert.ToBase64String(new byte[16]);
            try
            {
                Assert.Equal("Access Denied", StartProc.CheckAccess(null).ErrorMessage);
            }
            finally
            {
                Program.vector = vector;
            }

            fixture.StopServer();
            try
            {
                Program.offline = true; // as CheckInternet leaves it when the user chooses offline work
                // With the service stopped and offline set, CheckAccess answers from the kept
                // registration with an empty error.
                var kept = StartProc.CheckAccess(null);
                Assert.Equal((vector, "", "7816543212"), (kept.AuthKey, kept.ErrorMessage, kept.OrgINN));
            }
            finally
            {
                Program.offline = false;
                fixture.StartServer();
            }
        }

        [Fact]
        public void ActivateDB_creates_a_new_database_at_version_5_and_upgrades_a_version_1_file()
        {
            Terminal.ActivateDB(null);
            Assert.Equal(5, Program.db.GetDbVersion());

            // ActivateDB now meets an old file and has to upgrade it, and the loop checks one
            // column added at each step.
            Terminal.ActivateDB(Terminal.CreateVersion1);
            Assert.Equal(5, Program.db.GetDbVersion());
            // v2 input.barcode, v3 tab_org and protocol, v4 protocol.security, v5 check and nums
            foreach (var (table, column) in new[] { ("input", "barcode"), ("tab_org", "org_id"), ("protocol", "security"), ("[check]", "result"), ("nums", "checkId") })
                Assert.True(Program.db.GetDataTable("select * from " + table).Columns.Contains(column), table + "." + column);

            // a database held by another program is left as it is (SQLite gives up after 30 s)
            new Organisation { INN = "7812456784", KPP = "781201001", ShortName = "Невские погреба" }.Save();
            DBWork db = Program.db;
            FieldInfo instance = typeof(DBWork).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static);
            // A second connection holds an exclusive transaction, so ActivateDB cannot take the
            // file.
            var other = new System.Data.SqlServerCe.SqlCeConnection("Data Source = '" + Terminal.DbFile + "';");
            other.Open();
            var exclusive = other.CreateCommand();
            exclusive.CommandText = "BEGIN EXCLUSIVE";
            exclusive.ExecuteNonQuery();
            try
            {
                // Without the cached instance, ActivateDB has to open the file again. The original
                // instance comes back in finally.
                instance.SetValue(null, null);
                Assert.ThrowsAny<Exception>(() => StartProc.ActivateDB(null));
            }
            finally
            {
                other.Close();
                instance.SetValue(null, db);
            }
            // The organisation saved before the lock is still the only row, which shows that the
            // failed activation did not recreate the database.
            Assert.Equal(1, db.GetScalar("select count(*) from tab_org"));
        }
    }
}
