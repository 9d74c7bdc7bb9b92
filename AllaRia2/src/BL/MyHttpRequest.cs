/*
 * Wraps one HttpWebRequest sent as a POST with a fixed byte body. CreatePost builds it, and
 * ContentType may be set before sending. GetResponseDataOrThrowException then uploads the body and
 * returns the whole response as one byte array.
 */
using System.IO;
using System.Net;

namespace AllaRia2.BL
{
    /// <summary>
    /// HTTP-запрос с телом; ответ читается целиком.
    /// </summary>
    public class MyHttpRequest
    {
        private readonly HttpWebRequest _request;
        private readonly byte[] _data;

        private MyHttpRequest(string url, byte[] data)
        {
            _request = (HttpWebRequest)WebRequest.Create(url);
            _request.Method = "POST";
            _data = data;
        }

        public static MyHttpRequest CreatePost(string url, byte[] data)
        {
            return new MyHttpRequest(url, data);
        }

        public string ContentType
        {
            get { return _request.ContentType; }
            set { _request.ContentType = value; }
        }

        /// <summary>
        /// Отправляет запрос; ошибка соединения или HTTP-статус ошибки выбрасывает WebException.
        /// </summary>
        public byte[] GetResponseDataOrThrowException()
        {
            // ContentLength must be set before GetRequestStream opens the upload stream. It comes
            // from the body, so an empty array sends a zero-length body.
            _request.ContentLength = _data.Length;
            using (Stream stream = _request.GetRequestStream())
            {
                stream.Write(_data, 0, _data.Length);
            }
            using (WebResponse response = _request.GetResponse())
            using (MemoryStream ms = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
