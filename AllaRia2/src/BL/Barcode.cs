namespace AllaRia2.BL
{
    /// <summary>
    /// Разбор PDF417 акцизной марки.
    /// </summary>
    public class Barcode
    {
        private const string Digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        private readonly string _pdf417;

        public Barcode(string pdf417)
        {
            _pdf417 = pdf417;
        }

        /// <summary>
        /// Код алкогольной продукции: 12 знаков с 7-й позиции - число в 36-ричной записи,
        /// выводится в десятичной, дополненное нулями до 19 цифр.
        /// </summary>
        public string AlcCode
        {
            get
            {
                ulong code = 0;
                foreach (char c in _pdf417.Substring(7, 12))
                {
                    code = code * 36 + (ulong)Digits.IndexOf(c);
                }
                return code.ToString().PadLeft(19, '0');
            }
        }
    }
}
