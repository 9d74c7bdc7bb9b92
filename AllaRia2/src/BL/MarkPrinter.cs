/*
 * Checks scanned stamp barcodes and turns the service's answer about a stamp into objects and
 * text. MarkHelper tests the shape of a PDF417 or DataMatrix string before any request is made.
 * MarkType holds two lookup tables of stamp type codes and their names, and its nested ReqStatus
 * rebuilds a saved request from a database row. MarkRequest stores a check in the local database
 * and, when online, posts the PDF417 and DM to the service. It parses the JSON reply into a
 * MarkInfo, checks the DM against it and saves the outcome, and it only then sets waitHandler so
 * that a waiting caller can read Mark, Status and Error.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ServiceModel;
using System.Collections;
using System.Data;
using System.Windows;
using static AllaRia2.Secure;
using System.ServiceModel.Channels;
using System.Security.Cryptography;
using System.Data.SqlServerCe;

namespace AllaRia2.BL
{
    /// <summary>
    /// Класс проверки формата штрихкодов
    /// </summary>
    public static class MarkHelper
    {
        /// <summary>
        /// Only the length is tested: a 68-character string returns an empty result (valid) and any
        /// other length returns the error text. A null argument throws NullReferenceException.
        /// MarkRequest.CodeVersion relies on the same 68-character length.
        /// </summary>
        public static string CheckPdfFormat(string pdf)
        {
            string result = string.Empty;
            if (pdf.Length != 68)
                result += "Формат штрихкода неверен";
            return result;
        }

        /// <summary>
        /// Проверка формата дата-матрикса
        /// </summary>
        public static string CheckDMFormat(string dm)
        {

            // A null dm makes Regex.IsMatch throw ArgumentNullException. Examples:
            // "101-123456789012" passes with 12 digits, and "201-12345678901" passes with 11.
            // "101-12345678901" fails because a type starting with 1 needs 12 digits.
            string result = string.Empty;
            // Only the start is anchored, so any text after 3 digits, a dash and 11 digits is
            // accepted (12 when the type starts with "1": its number has 9 digits, which the
            // screens and the protocol cut out); an empty result means valid.
            if (!System.Text.RegularExpressions.Regex.IsMatch(dm, "^(1\\d{2}-\\d{12}|[02-9]\\d{2}-\\d{11})"))
                result += "Формат штрихкода неверен";
            return result;
        }
    }

    

    /// <summary>
    /// Static tables shared by the whole program. They are filled on first use by the fsm and am
    /// getters or by the list methods.
    /// </summary>
    public static class MarkType
    {
        /// <summary>
        /// Codes that start with "001". SortedList keeps the keys in ascending order, so "001001"
        /// is listed before "001002" even though Init adds it later.
        /// </summary>
        private static readonly SortedList<string, string> _fsm = new SortedList<string, string>();
        /// <summary>
        /// Codes that start with "002". These never overlap the "001" keys, so a code can be found
        /// in at most one table.
        /// </summary>
        private static readonly SortedList<string, string> _am = new SortedList<string, string>();
        public static string SelectedMarkType = string.Empty;

        /// <summary>
        /// Init fills both tables at once, so touching fsm first also fills am. The Count check
        /// keeps Init from running a second time.
        /// </summary>
        public static SortedList<string, string> fsm
        {
            get
            {
                if (_fsm.Count == 0)
                    Init();
                return _fsm;
            }
        }
        public static SortedList<string, string> am { get { if (_am.Count == 0) Init();return _am; } }

        /// <summary>
        /// Looks in am first, then in fsm. An unknown code gives a readable message instead of null
        /// or an exception. For example, "001014" returns the 0.25 l vodka name and "003001"
        /// returns "Тип 003001 отсутствует в программе".
        /// </summary>
        public static string GetMarkByType(string type)
        {
            if (MarkType.am.Keys.Contains(type))
                return _am[type];
            if (MarkType.fsm.Keys.Contains(type))
                return _fsm[type];
            return string.Format("Тип {0} отсутствует в программе", type);
        }

        /// <summary>
        /// Builds a new list of pairs on each call, in the table's key order. A caller can change
        /// the list without touching _fsm.
        /// </summary>
        public static List<KeyValuePair<string, string>> GetFsmList()
        {
            if (_fsm.Count == 0)
                Init();
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            foreach (string type in _fsm.Keys)
            {
                list.Add(new KeyValuePair<string, string>(type, _fsm[type] ));
            }
            return list;
        }
        public static List<KeyValuePair<string, string>> GetAmList()
        {
            if (_am.Count == 0)
                Init();
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            foreach (string type in _am.Keys)
            {
                list.Add(new KeyValuePair<string, string>(type, _am[type]));
            }
            return list;
        }

        /// <summary>
        /// Must run only once, while both tables are empty. SortedList.Add throws ArgumentException
        /// on a key it already holds, so calling Init a second time fails at the first line. The
        /// order of the Add calls has no effect on the order of the keys.
        /// </summary>
        public static void Init()
        {
            _fsm.Add("001002", "ФСМ. Алкогольная продукция свыше 25%. До 0.1 л");
            _fsm.Add("001003", "ФСМ. Алкогольная продукция свыше 25%. До 0.25 л");
            _fsm.Add("001004", "ФСМ. Алкогольная продукция свыше 25%. До 0.5 л");
            _fsm.Add("001005", "ФСМ. Алкогольная продукция свыше 25%. До 0.75 л");
            _fsm.Add("001006", "ФСМ. Алкогольная продукция свыше 25%. До 1 л");
            _fsm.Add("001007", "ФСМ. Алкогольная продукция свыше 25%. Свыше 1 л");
            _fsm.Add("001001", "ФСМ. Алкогольная продукция свыше 9 до 25%");
            _fsm.Add("001008", "ФСМ. Вина");
            _fsm.Add("001029", "ФСМ. Вина виноградные до 0,375 л.");
            _fsm.Add("001030", "ФСМ. Вина виноградные до 0,75 л.");
            _fsm.Add("001031", "ФСМ. Вина виноградные до 1,5 л.");
            _fsm.Add("001032", "ФСМ. Вина виноградные свыше 1,5 л.");
            _fsm.Add("001025", "ФСМ. Вина игристые(шампанские) до 0,375 л.");
            _fsm.Add("001026", "ФСМ. Вина игристые(шампанские) до 0,75 л.");
            _fsm.Add("001027", "ФСМ. Вина игристые(шампанские) до 1,5 л.");
            _fsm.Add("001028", "ФСМ. Вина игристые(шампанские) свыше 1,5 л.");
            _fsm.Add("001033", "ФСМ. Вина ликерные до 0,375 л. ");
            _fsm.Add("001034", "ФСМ. Вина ликерные до 0,75 л.  ");
            _fsm.Add("001035", "ФСМ. Вина ликерные до 1,5 л.  ");
            _fsm.Add("001036", "ФСМ. Вина ликерные свыше 1,5 л.  ");
            _fsm.Add("001010", "ФСМ. Вина натуральные");
            _fsm.Add("001037", "ФСМ. Вина фруктовые до 0,375 л.  ");
            _fsm.Add("001038", "ФСМ. Вина фруктовые до 0,75 л.");
            _fsm.Add("001039", "ФСМ. Вина фруктовые до 1,5 л. "); 
            _fsm.Add("001040", "ФСМ. Вина фруктовые свыше 1,5 л. "); 
            _fsm.Add("001009", "ФСМ. Вина шампанские и игристые");
            _fsm.Add("001041", "ФСМ. Винные напитки до 0,375 л. ");
            _fsm.Add("001042", "ФСМ. Винные напитки до 0,75 л. ");
            _fsm.Add("001043", "ФСМ. Винные напитки до 1,5 л. ");
            _fsm.Add("001044", "ФСМ. Винные напитки свыше 1,5 л. ");
            _fsm.Add("001014", "ФСМ. Водка 0,25 л");
            _fsm.Add("001045", "ФСМ. Водка 0,375 л");
            _fsm.Add("001046", "ФСМ. Водка 0,5 л ");
            _fsm.Add("001013", "ФСМ. Водка до 0,1 л");
            _fsm.Add("001021", "ФСМ. Водка до 0,5 л");
            _fsm.Add("001022", "ФСМ. Водка до 0,75 л ");
            _fsm.Add("001023", "ФСМ. Водка до 1 л  ");
            _fsm.Add("001024", "ФСМ. Водка свыше 1 л.");
            _fsm.Add("001012", "ФСМ. Крепкие спиртные напитки 0,25 л");
            _fsm.Add("001011", "ФСМ. Крепкие спиртные напитки до 0,1 л");
            _fsm.Add("001017", "ФСМ. Крепкие спиртные напитки до 0,5 л");
            _fsm.Add("001018", "ФСМ. Крепкие спиртные напитки до 0,75 л ");
            _fsm.Add("001019", "ФСМ. Крепкие спиртные напитки до 1 л ");
            _fsm.Add("001020", "ФСМ. Крепкие спиртные напитки свыше 1 л ");
            _fsm.Add("001015", "ФСМ. Спиртные напитки до 9 %");
            _fsm.Add("001016", "ФСМ. Спиртные напитки свыше 9 до 25 %");

            _am.Add("002011", "АМ. Алкогольная продукция до 9 % включительно");
            _am.Add("002002", "АМ. Алкогольная продукция свыше 25%. До 0.1 л");
            _am.Add("002003", "АМ. Алкогольная продукция свыше 25%. До 0.25 л");
            _am.Add("002004", "АМ. Алкогольная продукция свыше 25%. До 0.5 л");
            _am.Add("002005", "АМ. Алкогольная продукция свыше 25%. До 0.75 л");
            _am.Add("002006", "АМ. Алкогольная продукция свыше 25%. До 1 л");
            _am.Add("002007", "АМ. Алкогольная продукция свыше 25%. Свыше 1 л");
            _am.Add("002001", "АМ. Алкогольная продукция свыше 9 до 25%");
            _am.Add("002008", "АМ. Вина");
            _am.Add("002030", "АМ. Вина виноградные до 0,375 л.");
            _am.Add("002031", "АМ. Вина виноградные до 0,75 л.");
            _am.Add("002032", "АМ. Вина виноградные до 1,5 л.");
            _am.Add("002033", "АМ. Вина виноградные свыше 1,5 л.");
            _am.Add("002034", "АМ. Вина ликерные до 0,375 л.");
            _am.Add("002035", "АМ. Вина ликерные до 0,75 л.");
            _am.Add("002036", "АМ. Вина ликерные до 1,5 л.");
            _am.Add("002037", "АМ. Вина ликерные свыше 1,5 л.");
            _am.Add("002010", "АМ. Вина натуральные");
            _am.Add("002038", "АМ. Вина фруктовые до 0,375 л.");
            _am.Add("002039", "АМ. Вина фруктовые до 0,75 л.");
            _am.Add("002040", "АМ. Вина фруктовые до 1,5 л.");
            _am.Add("002041", "АМ. Вина фруктовые свыше 1,5 л.");
            _am.Add("002009", "АМ. Вина шампанские и игристые");
            _am.Add("002042", "АМ. Винные напитки до 0,375 л.");
            _am.Add("002043", "АМ. Винные напитки до 0,75 л.");
            _am.Add("002044", "АМ. Винные напитки до 1,5 л.");
            _am.Add("002045", "АМ. Винные напитки свыше 1,5 л.");
            _am.Add("002018", "АМ. Водка до 0,1 л.");
            _am.Add("002019", "АМ. Водка до 0,25 л.");
            _am.Add("002020", "АМ. Водка до 0,5 л.");
            _am.Add("002021", "АМ. Водка до 0,75 л.");
            _am.Add("002022", "АМ. Водка до 1 л.");
            _am.Add("002023", "АМ. Водка свыше 1 л.");
            _am.Add("002026", "АМ. Игристые (шампанские) вина до 0,375 л.");
            _am.Add("002027", "АМ. Игристые (шампанские) вина до 0,75 л.");
            _am.Add("002028", "АМ. Игристые (шампанские) вина до 1,5 л.");
            _am.Add("002029", "АМ. Игристые (шампанские) вина свыше 1,5 л.");
            _am.Add("002012", "АМ. Крепкие спиртные напитки до 0,1 л.");
            _am.Add("002013", "АМ. Крепкие спиртные напитки до 0,25 л.");
            _am.Add("002014", "АМ. Крепкие спиртные напитки до 0,5 л.");
            _am.Add("002015", "АМ. Крепкие спиртные напитки до 0,75 л.");
            _am.Add("002016", "АМ. Крепкие спиртные напитки до 1 л.");
            _am.Add("002017", "АМ. Крепкие спиртные напитки свыше 1 л.");
            _am.Add("002025", "АМ. Спиртные напитки до 9 %");
            _am.Add("002024", "АМ. Спиртные напитки свыше 9 до 25 %");
        }
        /// <summary>
        /// Turns a value into decimal through its text form. A '.' in the text becomes ',' when the
        /// current culture writes decimals with a comma.
        /// </summary>
        private static decimal dec(Object value)
        {
            string val;

            if (3.3333333333333333333333333333m.ToString().IndexOf(',') > 0)
            {
                val = value.ToString().Replace('.', ',');
            }
            else
            {
                val = value.ToString();
            }

            return Convert.ToDecimal(val);
        }

        /// <summary>
        /// Holds the state of one saved request, read from a single row. The fields keep their
        /// defaults when no row is given.
        /// </summary>
        public class ReqStatus
        {
            public ReqStatus() { }
            /// <summary>
            /// Only the first row is used. An empty table leaves every field at its default instead
            /// of throwing.
            /// </summary>
            public ReqStatus(DataTable stat)
            {
                if (stat.Rows.Count > 0)
                    Fill(stat.Rows[0]);
            }
            public ReqStatus(DataRow stat)
            {
                Fill(stat);
            }

            /// <summary>
            /// Reads fixed column names. A missing column, or a value that cannot be converted,
            /// throws out of the constructor.
            /// </summary>
            private void Fill(DataRow stat)
            {
                id = Convert.ToInt32(stat["iid"]);
                offline = Convert.ToBoolean(stat["offline"]);
                success = Convert.ToBoolean(stat["success"]);
                error = Convert.ToBoolean(stat["err"]);
                string hasDouble = stat["hasDouble"].ToString();
                // An empty text gives 0, and so does DBNull, whose ToString is empty. For example,
                // "" becomes "0" and then 0, while "57" becomes 57.
                preReqId = Convert.ToInt32(hasDouble.Length > 0 ? hasDouble : "0");
                reqDate = DateTime.Parse(stat["req_date"].ToString());
                // A response counts as received when the "date" column is not DBNull. Otherwise
                // resDate keeps its default value.
                response = stat["date"].GetType() != typeof(DBNull);
                if (response)
                    resDate = DateTime.Parse(stat["date"].ToString());
                // A qtype of 1 marks the request as manual. Any other number, 0 included, means it
                // is not manual.
                manual = Convert.ToInt32(stat["qtype"]) == 1;
                q1 = stat["q1"].ToString();
                
                q2 = stat["q2"].ToString();
                q3 = stat["q3"].ToString();
                BarCode = stat["barcode"].ToString();
            }

            public int id;
            public bool offline;
            public bool error;
            public bool success;
            public int preReqId;
            
            /// <summary>
            /// Convert.ToDateTime with null returns DateTime.MinValue, so the dates start at
            /// MinValue until Fill sets them.
            /// </summary>
            public DateTime reqDate = Convert.ToDateTime(null);
            public bool response;
            public DateTime resDate = Convert.ToDateTime(null);
            public bool manual;

            public string q1 = string.Empty;
            public string q2 = string.Empty;
            public string q3 = string.Empty;
            public string BarCode = string.Empty;

           
            /// <summary>
            /// With q3 set, it shows "q3 q1 q2". Otherwise it shows "q1 q2". Because q2 is a
            /// string, the 000000 format has no effect on it: q1 "ABC" with q2 "42" gives "ABC 42".
            /// </summary>
            public string DisplayReq
            {
                get
                {
                    if (q3 != string.Empty)
                        return string.Format("{0} {1} {2}",q3,q1, q2);
                    return string.Format("{0} {1:000000}", q1, q2);
                }
            }
        }
    }

    /// <summary>
    /// The fields are named after the keys in the service result, with spaces replaced by
    /// underscores. The constructor matches them by reflection, so renaming a field stops it from
    /// being filled.
    /// </summary>
    public class MarkInfo
    {
        #region Поля
        public string Серия;
        public string Номер;
        public string Валидность_сертификата = string.Empty;
        public string Валидность_контрольной_суммы = string.Empty;
        public string Корректность_версии_ШК = string.Empty;
        public string Штрихкод_valid = string.Empty;
        public string mark_type_valid = string.Empty;
        public string Штрихкод = string.Empty;
        public string Организация;
        public long ИНН;
        public int КПП;
        public string Тип_марки;
        public DateTime Дата_выдачи;
        public string Продукция;
        public float Емкость;
        public float крепость;
        public int вид_продукции;
        public string Номер_заявки;
        public DateTime Дата_печати;
        public string Производитель;
        public string Страна;
        public string Регион;
        public string Номер_акта_о_браке;
        public DateTime Дата_акта;
        public string Причина_списания;
        public string Печатал;
        public int gzcode;

        #endregion
        /// <summary>
        /// For each key/value pair, it finds the public field named by the key and converts the
        /// value to that field's type. For example, "Номер акта о браке" maps to
        /// Номер_акта_о_браке. An unknown key gives a null field, which throws, and a bad value
        /// also throws. Both are swallowed, so that entry is skipped and the field keeps its
        /// default.
        /// </summary>
        public MarkInfo(List<AllaRia2.BL.fsrar.MarkInfoResult> info)
        {
            Type _type = typeof(MarkInfo);
            for (int i = 0; i < info.Count; i++)
            {
                try
                {
                    System.Reflection.FieldInfo field = _type.GetField(info[i].Key.Replace(' ', '_'));
                    switch (field.FieldType.Name)
                    {
                        case "String": field.SetValue(this, info[i].Value);
                            break;
                        case "Int32": field.SetValue(this, Convert.ToInt32(info[i].Value));
                            break;
                        case "Int64": field.SetValue(this, Convert.ToInt64(info[i].Value));
                            break;
                        case "DateTime": field.SetValue(this, DateTime.Parse(info[i].Value));
                            break;
                        // Both ',' and '.' are first made into '.', and then into the culture's
                        // separator. Under a comma culture, "0.5" and "0,5" both become "0,5" and
                        // then 0.5f.
                        case "Single": char _sep = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator[0];
                            field.SetValue(this, Convert.ToSingle(info[i].Value.Replace(',', '.').Replace('.',_sep)));
                            break;
                        default: break;
                    }
                }
                catch { }
            }
        }
        /// <summary>
        /// Leaves the string fields that have no initializer set to null, which GetInfoString
        /// handles section by section.
        /// </summary>
        public MarkInfo()
        { }
     
        /// <summary>
        /// Формат: Марка Серия Номер\r\n
        ///         Производитель: Регион Инн/Кпп Организация/Страна\r\n
        ///         Импортер: Инн/Кпп Организация (если страна не Россия)
        ///         Масса Емкость Крепость\r\n
        ///         Вид Продукции\r\n
        ///         Формат акта списания: Акт №Номер от ДатаАкта\r\n 
        ///         Причина\r\n
        /// </summary>
        public string GetInfoString()
        {
            // Each section sits in its own try block, so a null field (for example, Страна
            // throwing on ToLower) drops only that section and not the whole text.
            string markinfo = string.Empty;

            //Номер марки
            try
            {
                // Russian stamps get the number padded to 9 digits and others to 8. For example,
                // Номер "1234567" with Страна "Россия" gives "001234567".
                markinfo = string.Format("Марка {0} {1}\r\n", Серия, Номер.PadLeft(Страна.ToLower() == "россия" ? 9 : 8, '0'));
            }
            catch (Exception) { }
            //Производитель
            try
            {
                // The arguments are written in the order {1} {0}. A Russian stamp shows region and
                // ИНН/КПП before the producer, and a foreign stamp shows the country.
                markinfo += string.Format("Производитель: {1} {0}\r\n", Производитель, (Страна.ToLower() == "россия" ? string.Format("{0} {1}/{2}", Регион.ToString(), ИНН, КПП) : Страна));
            }
            catch (Exception) { }
            //Импортер - для импортных марок
            if (Страна != null && Страна.ToLower() != "россия")
                markinfo += string.Format("Импортер: {0}/{1} {2}\r\n", ИНН, КПП, Организация);
            //Продукция
            try
            {
                // Strength ({2}) comes before volume ({1}). Both floats go through dec and are
                // written with up to three decimals, so a volume of 0.5 shows as "0,5" under a
                // comma culture.
                markinfo += string.Format("{0}, {2}%, {1}л.\r\n", Продукция, (dec(Емкость)).ToString("#0.###"), (dec(крепость)).ToString("#0.###"));
            }
            catch (Exception) { }
            //Вид продукции
            try
            {
                markinfo += string.Format("{0}", Тип_марки);
                // вид_продукции stays 0 when the result had no such key.
                markinfo += string.Format("\r\nКод вида {0}", вид_продукции);
            }
            catch (Exception) { }
            //Акт списания
            try
            {
                // The write-off section needs a number other than "--" and other than empty. A
                // null number throws on ToString and is skipped by the catch.
                if (Номер_акта_о_браке != "--" && Номер_акта_о_браке.ToString() != string.Empty)
                {
                    markinfo += string.Format("\r\nБрак: Акт №{0} от {1}\r\n", Номер_акта_о_браке, Дата_акта);
                    markinfo += string.Format("{0}", Причина_списания);
                }
            }
            catch (Exception) { }

            // "1" or "true" means the check passed, and null adds nothing. The field starts as an
            // empty string, so a result without this key also appends the checksum error.
            if (Валидность_контрольной_суммы != null && Валидность_контрольной_суммы != "1" && Валидность_контрольной_суммы.ToLower() != "true")
                markinfo += "\r\nОшибка контрольной суммы";

            // Follows the same rule as the checksum flag: only "1", "true" or null add nothing.
            if (Корректность_версии_ШК != null && Корректность_версии_ШК != "1" && Корректность_версии_ШК.ToLower() != "true")
                markinfo += "\r\nОшибка версии ШК";

            return markinfo;
        }
        /// <summary>
        /// Checks whether the current culture formats a decimal with a comma after the first digit.
        /// If it does, a '.' in the text is replaced before Convert.ToDecimal parses it in that
        /// culture. For example, under a comma culture "2.5" becomes "2,5" and then 2.5m.
        /// </summary>
        private static decimal dec(Object value)
        {
            string val;

            if (3.3333333333333333333333333333m.ToString().IndexOf(',') > 0)
            {
                val = value.ToString().Replace('.', ',');
            }
            else
            {
                val = value.ToString();
            }

            return Convert.ToDecimal(val);
        }
        
    }

    /// <summary>
    /// One mark check. It is either created from a scanned PDF417 or reloaded from a database row,
    /// and then run by GetMarkInfo.
    /// </summary>
    public class MarkRequest
    {
        /// <summary>
        /// Reads the first two characters of a 68-character PDF417 as a number, so "12…" gives 12.
        /// Any other length, or an empty value, gives -1. Non-digit characters make Convert.ToInt32
        /// throw.
        /// </summary>
        private int CodeVersion
        {
            get
            {
                if (string.IsNullOrEmpty(_pdf) || _pdf.Length != 68)
                    return -1;
                return Convert.ToInt32(_pdf.Substring(0, 2));
            }
        }
        private string _pdf = string.Empty;

        public string Error { get; set; }
        public MarkInfo Mark;

        /// <summary>
        /// Fixed when the object is created. GetMarkInfo adds the PDF417, a slash and the DM (or
        /// nothing) to it.
        /// </summary>
        private string serviceUrl = Program.serviceUrl + "/mark/";
        /// <summary>
        /// Starts unsignaled and is set at the end of GetMarkInfo. Being an AutoResetEvent, each
        /// Set releases one waiting thread.
        /// </summary>
        internal System.Threading.AutoResetEvent waitHandler;

        public MarkRequest()
        {
            waitHandler = new System.Threading.AutoResetEvent(false);
        }
        /// <summary>
        /// The result column is parsed as JSON only when it is non-empty and the status is not
        /// Ошибка. Otherwise its text becomes Error. A resdate value that cannot be parsed leaves
        /// ResultDate at its default.
        /// </summary>
        public MarkRequest(DataRow req)
        {
            waitHandler = new System.Threading.AutoResetEvent(false);
            CheckId = (int)req["id"];
            Status = (DBWork.checkStatus)req["status"];
            if (req["result"].ToString() != string.Empty && Status != DBWork.checkStatus.Ошибка)
            {
                AllaRia2.BL.fsrar.GetMarkInfoResult result = CodeBetter.Json.Converter.Deserialize<AllaRia2.BL.fsrar.RootObject>(req["result"].ToString()).GetMarkInfoResult;
                Mark = new MarkInfo(result.MarkData.MarkInfoResult);
                ResultCount = (int)req["rescount"];
            }
            else
            {
                Error = req["result"].ToString();
            }
            _pdf = req["pdf"].ToString();
            DM = req["dm"].ToString();
            CheckDate = DateTime.Parse(req["scandate"].ToString());
            try
            {
                ResultDate = DateTime.Parse(req["resdate"].ToString());
            }
            catch { }
        }

        public int ResultCount { get; set; }
        public DateTime CheckDate { get; set; }
        public DateTime ResultDate { get; set; }
        public DBWork.checkStatus Status{get;set;}

        /// <summary>
        /// DM is not set here, so it has to be assigned before GetMarkInfo if the DataMatrix should
        /// be sent and checked.
        /// </summary>
        public MarkRequest(string PDF417)
        {
            _pdf = PDF417;
            waitHandler = new System.Threading.AutoResetEvent(false);
        }

        public string Pdf417
        {
            get { return _pdf; }
            set { _pdf = value; }
        }
        public string DM { get; set; }
        public int CheckId { get; set; }


        /// <summary>
        /// A check already in status Ошибка or Получен returns at once, and waitHandler is not set
        /// on that path.
        /// </summary>
        internal void GetMarkInfo()
        {
            if (Status == DBWork.checkStatus.Ошибка || Status == DBWork.checkStatus.Получен)
                return;
            // A database row is created only when the check has no id yet. When offline it is
            // stored as Автоном and no request is sent.
            if (CheckId < 1)
                CheckId = Program.db.addCheck(_pdf, DM, Program.offline ? DBWork.checkStatus.Автоном : DBWork.checkStatus.Неполучен);
            CheckDate = DateTime.Now;
            if (!Program.offline)
            {
                ident id = new ident(Program.Info.GetIMEI(), Program.Info.GetSerialNumber());
                // The body holds the device IMEI and a key encoded with Program.vector.
                string reqPost = "{\"IMEI\":\"" + id.EMEI + "\",\"Key\":\"" + id.Encode(Program.vector) + "\"}";
                // GetBytes writes no byte-order mark. Because the encoder throws on invalid
                // characters, a bad string fails here, outside the try block.
                MyHttpRequest request = MyHttpRequest.CreatePost(serviceUrl + _pdf + "/" + (string.IsNullOrEmpty(DM) ? string.Empty : DM), (new System.Text.UTF8Encoding(true, true)).GetBytes(reqPost));
                request.ContentType = "text/json";
                try
                {
                    byte[] respData = request.GetResponseDataOrThrowException();
                    string restxt = (new System.Text.UTF8Encoding(true, true)).GetString(respData, 0, respData.Length);
                    AllaRia2.BL.fsrar.GetMarkInfoResult result = CodeBetter.Json.Converter.Deserialize<AllaRia2.BL.fsrar.RootObject>(restxt).GetMarkInfoResult;
                    // The result is saved only when the service reports success. Its raw JSON is
                    // stored so that the row constructor can rebuild Mark later.
                    if (result.Success)
                    {
                        ResultDate = DateTime.Now;
                        Mark = new MarkInfo(result.MarkData.MarkInfoResult);
                        // Status becomes Получен or ОшибкаПроверки only after Mark is filled, because dmValid
                        // reads Mark.gzcode, Серия and Номер.
                        Status = dmValid() ? DBWork.checkStatus.Получен : DBWork.checkStatus.ОшибкаПроверки;
                        ResultCount = result.ResultCount;
                        // A value of 0 or less means this series, number and gz code have no first
                        // check yet. In that case the current check is registered and the id is
                        // read again.
                        int firstid = Program.db.getFirstId(Mark.Серия, Mark.Номер, Mark.gzcode);
                        if (firstid <= 0)
                        {
                            Program.db.addMarkNum(Mark.Серия, Mark.Номер, Mark.gzcode, CheckId);
                            //для первой записи ставим id текущей
                            firstid = Program.db.getFirstId(Mark.Серия, Mark.Номер, Mark.gzcode);
                        }
                        Program.db.addResult(CheckId, restxt, ResultCount, Status, firstid);
                    }
                    else
                    {
                        // The service's error text is stored with status Ошибка and first id -1. A
                        // later GetMarkInfo call then returns at once.
                        Status = DBWork.checkStatus.Ошибка;
                        Error = result.Error;
                        ResultCount = result.ResultCount;
                        Program.db.addResult(CheckId, result.Error, 0, Status, -1);
                    }

                }
                catch (Exception)
                {
                    // Any exception from the request, the decoding, the JSON or the database
                    // writes lands here. An empty result is recorded as Неполучен, while the
                    // in-memory Status stays as it was.
                    Program.db.addResult(CheckId, "", 0, DBWork.checkStatus.Неполучен, -1);
                }
            }
            // Reached after the offline path, success, service error and caught exceptions.
            waitHandler.Set();
        }
        private bool dmValid()
        {
            if(DM == null || DM == string.Empty)
                return true;

            // A DM check passes only when the gz code prefix, the series at positions 4-6 and the
            // number all agree with the service data. A null or empty DM counts as valid, so
            // PDF-only checks get status Получен.
            bool validgz = DM.StartsWith(Mark.gzcode.ToString());
            // The DM regex gives 16 characters for types starting with 1 and 15 otherwise, which
            // is just enough for these Substring calls. For example, "102-100123456789" with
            // gzcode 102, Серия "100" and Номер "123456789" passes.
            bool validser = Mark.Серия == DM.Substring(4, 3);
            bool validnum = Mark.Номер == DM.Substring(7, DM.StartsWith("1")?9:8);
            if (validgz && validser)
                return validnum;
            return false;

        }
    }
    
    

}
