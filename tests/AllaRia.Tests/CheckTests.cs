/*
 * Tests stamp checks end to end through MarkRequest.GetMarkInfo on a registered terminal, and then
 * read back the row that Program.db stored under the request's CheckId. All tests share the
 * Program collection fixture, so the database, Program.offline and the server's counts carry over
 * from test to test. The offline test also reads the server's state file in fixture.ServerDir to
 * see whether the server counted a check.
 */
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using AllaRia2;
using AllaRia2.BL;
using AllaRia2.Infrastructure;
using Xunit;
using Status = AllaRia2.DBWork.checkStatus;

namespace AllaRia.Tests
{
    /// <summary>Stamp checks as frmScan.DoScan makes them: MarkRequest.GetMarkInfo on a registered terminal.</summary>
    [Collection("Program")]
    public class CheckTests
    {
        const string Domestic = "22NK9P34Y6N3WD25RQ4F5ZR37E3P3E2Z8IQ9Y7JZB6CN6Z43DVYRKTTNJFBF5JXVLSI4";
        const string Imported = "21N7WQAL9VQ24ZKLMVT45HU43JSIOM1TMA7V3DI8FPPV5ASPZH8RZHQMOE95B9EE0VBG";
        readonly ProgramFixture fixture;

        public CheckTests(ProgramFixture fixture)
        {
            this.fixture = fixture;
            // xUnit builds a new instance for each test, so Terminal.Ready runs before every test.
            Terminal.Ready();
        }

        /// <summary>
        /// Runs one check and pairs the request with its saved row, so a test can compare what the
        /// request got with what was stored.
        /// </summary>
        static (MarkRequest, DataRow) Check(string pdf, string dm)
        {
            var request = new MarkRequest(pdf) { DM = dm };
            request.GetMarkInfo();
            return (request, Program.db.getCheck(request.CheckId));
        }

        [Fact]
        public void Checked_stamp_is_stored_with_its_result_and_a_repeat_points_to_the_first_check()
        {
            Terminal.ActivateDB(null);
            var (first, row) = Check(Domestic, "101-100000012345");
            Assert.Equal(Status.Получен, (Status)row["status"]);
            Assert.Equal(first.ResultCount, row["rescount"]);
            var stored = new MarkRequest(row); // as the archive reopens it
            Assert.Equal(("100", "000012345", "Водка «Белые ночи»"), (stored.Mark.Серия, stored.Mark.Номер, stored.Mark.Продукция));

            var (again, _) = Check(Domestic, "101-100000012345");
            Assert.Equal(first.ResultCount + 1, again.ResultCount);
            // frmMarkInfo warns "Марка уже проверялась!" when this differs from the shown check's id
            Assert.Equal(first.CheckId, Program.db.getFirstId(again.Mark.Серия, again.Mark.Номер, again.Mark.gzcode));
            Assert.NotEqual(first.CheckId, again.CheckId);
        }

        [Fact]
        public void DM_mismatch_unknown_stamp_and_old_version_without_DM()
        {
            var (_, mismatch) = Check("19NXJ5GXNAMEYYWLECFPECXVM11HUGCMSMN5E6EUCLDU0UM57OCUBRL5PTP5AA819T9U", "101-100000078888");
            Assert.Equal(Status.ОшибкаПроверки, (Status)mismatch["status"]);

            var (unknown, row) = Check("22NKWWCHSWYUWFXGZCS8Q7PSK4FR4DJ79N9G8TE6PVAEARWPLQCMK5N1LZTS1OLXIW47", "101-100000099999");
            Assert.Equal((Status.Ошибка, "Марка не найдена в ЕГАИС"), ((Status)row["status"], (string)row["result"]));
            Assert.Equal("Марка не найдена в ЕГАИС", unknown.Error);

            // A null DataMatrix stands for the old version's check that has no DM.
            var (_, old) = Check("18NM9ZZ8106X8RCD1GDIWFKGYQ83MTXQW8Y9XW1SB09B9U7Z3KXXZU6Z3FCH26WSZ14S", null);
            Assert.Equal(Status.Получен, (Status)old["status"]);
        }

        /// <summary>
        /// The server's state file is indented JSON, written as "key": n, so this pattern finds the
        /// server's check count for a PDF417 key. It gives 0 when the file or the entry is missing.
        /// </summary>
        int ServerCount(string pdf)
        {
            string file = Path.Combine(fixture.ServerDir, "server-state.json");
            Match m = Regex.Match(File.Exists(file) ? File.ReadAllText(file) : "", "\"" + pdf + "\": (\\d+)");
            return m.Success ? int.Parse(m.Groups[1].Value) : 0;
        }

        [Fact]
        public void Offline_check_is_kept_and_sent_when_going_online()
        {
            // The count persists across runs, so the test compares against the value read here
            // rather than a fixed number.
            int before = ServerCount(Imported);
            // While offline, the check is kept locally with status Автоном, and the unchanged
            // server count shows that nothing was sent.
            Program.offline = true;
            var (request, row) = Check(Imported, "201-20087654321");
            Assert.Equal(Status.Автоном, (Status)row["status"]);
            Assert.Equal(before, ServerCount(Imported));

            // GoOnline sends the kept check. If the server had counted 2 before, the reread row's
            // rescount is 3 and its status is Получен.
            StartProc.GoOnline();
            Assert.False(Program.offline);
            row = Program.db.getCheck(request.CheckId);
            Assert.Equal((Status.Получен, before + 1), ((Status)row["status"], row["rescount"]));
            Assert.Equal("Италия", new MarkRequest(row).Mark.Страна);
        }
    }
}
