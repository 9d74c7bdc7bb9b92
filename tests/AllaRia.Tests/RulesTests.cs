using AllaRia2.BL;
using AllaRia2.Controls;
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
    }
}
