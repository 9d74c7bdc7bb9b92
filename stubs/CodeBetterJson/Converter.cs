// Stand-in for CodeBetter.Json (the JSON converter of .NET CF days): Converter.Deserialize<T> hands on to Newtonsoft.Json.
namespace CodeBetter.Json
{
    public static class Converter
    {
        public static T Deserialize<T>(string json)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json);
        }
    }
}
