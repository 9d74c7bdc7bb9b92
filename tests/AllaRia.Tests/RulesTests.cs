/*
 * Checks rules of the program's business and print code that need no screen: the alcohol code
 * taken from a stamp barcode, INN check digits, merging columns in protocol table rows, and the
 * stamp info line. The class is in the "Program" collection, so it shares the program fixture and
 * never runs alongside the screen tests.
 */
using System.Collections.Generic;
using System.Linq;
using AllaRia2.BL;
using AllaRia2.BL.fsrar;
using AllaRia2.Controls;
using AllaRia2.Print;
using Xunit;

namespace AllaRia.Tests
{
    [Collection("Program")]
    public class RulesTests
    {
        [Fact]
        public void AlcCode_is_the_base36_code_at_7_in_19_decimal_digits()
        {
            // "4Y6N3WD25RQ4" in base 36
            Assert.Equal("0651470753138307484", new Barcode("22NK9P34Y6N3WD25RQ4F5ZR37E3P3E2Z8IQ9Y7JZB6CN6Z43DVYRKTTNJFBF5JXVLSI4").AlcCode);
            // "00000000001A" = 1*36 + 10; "ZZZZZZZZZZZZ" = 36^12 - 1
            Assert.Equal("0000000000000000046", new Barcode("22N0000" + "00000000001A" + new string('0', 49)).AlcCode);
            // 36^12 - 1 is 4738381338321616895, which still fits in 19 digits, so the largest code
            // needs no padding.
            Assert.Equal("4738381338321616895", new Barcode("22N0000" + "ZZZZZZZZZZZZ" + new string('0', 49)).AlcCode);
        }

        [Fact]
        public void INN_checksums_of_10_and_12_digits()
        {
            Assert.True(GetOrgByINN.ИНН("7812456784"));
            Assert.False(GetOrgByINN.ИНН("7812456785"));
            Assert.True(GetOrgByINN.ИНН("500100732259"));
            Assert.False(GetOrgByINN.ИНН("500100732258")); // only the second check digit wrong
        }

        [Fact]
        public void Protocol_table_rows_merge_columns_in_the_middle_and_again_and_an_empty_row_takes_values()
        {
            var table = new TextTable(0, 0, 100);
            foreach (double width in new[] { 10.0, 20, 30, 40 })
                table.Columns.Add(new TextColumn(width));
            TextRow row = table.AddRow(new[] { "a", "b", "c", "d" });
            // Widths 10, 20, 30, 40 become 10, 50, 40: the 20 and 30 columns are joined into one.
            row.AddMerge(2, 3);
            Assert.Equal(new[] { 10.0, 50, 40 }, row.Columns.Select(c => c.Width));
            row.Columns[2].TextHorizonalAlign = PrintCENET.TextHorAlign.hCenter;
            // A second merge that spans a single column changes neither the widths nor the
            // alignment set on the merged column.
            row.AddMerge(1, 1);
            Assert.Equal(new[] { 10.0, 50, 40 }, row.Columns.Select(c => c.Width));
            Assert.Equal(PrintCENET.TextHorAlign.hCenter, row.Columns[2].TextHorizonalAlign);

            // A row added without values still takes a value by index.
            TextRow empty = table.AddRow();
            empty[3] = "x";
            Assert.Equal("x", empty[3]);
        }

        [Fact]
        public void Stamp_info_without_a_country_still_lists_the_product()
        {
            var info = new MarkInfo(new List<MarkInfoResult> { new MarkInfoResult { Key = "Продукция", Value = "Водка" } });
            // With only the product given, the line still starts with it, followed by 0% and 0л.
            // in place of the missing strength and volume.
            Assert.StartsWith("Водка, 0%, 0л.", info.GetInfoString());
        }
    }
}
