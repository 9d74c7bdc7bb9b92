/*
 * Property classes that mirror the mark-check JSON reply. RootObject holds one GetMarkInfoResult,
 * whose MarkData carries the mark's details as a list of key/value string pairs.
 */
using System.Collections.Generic;

namespace AllaRia2.BL.fsrar
{
    // Ответ службы проверки марок (JSON).
    public class RootObject
    {
        public GetMarkInfoResult GetMarkInfoResult { get; set; }
    }

    public class GetMarkInfoResult
    {
        public bool Success { get; set; }
        public string Error { get; set; }
        public int ResultCount { get; set; }
        public MarkData MarkData { get; set; }
    }

    public class MarkData
    {
        public List<MarkInfoResult> MarkInfoResult { get; set; }
    }

    public class MarkInfoResult
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
