using System;
using System.Linq;
using System.Text;
using System.IO;
using System.IO.Compression;

namespace AllaRia2
{
    public static class pack
    {
        /// <summary>
        /// Uses UTF-16, two bytes per character ("abc" is 6 bytes before compression), so UnZip
        /// must decode with the same encoding.
        /// </summary>
        public static string Zip(string value)
        {
            //Transform string into byte[]
            byte[] byteArray = Encoding.Unicode.GetBytes(value);

            //Prepare for compress
            MemoryStream ms = new MemoryStream();
            // The stream must be closed before ms.ToArray(), or the gzip trailer is not written
            // yet.
            GZipStream sw = new GZipStream(ms,
                                 CompressionMode.Compress);

            //Compress
            sw.Write(byteArray, 0, byteArray.Length);
            //Close, DO NOT FLUSH cause bytes will go missing...
            sw.Close();

            //Transform byte[] zip data to string
            byteArray = ms.ToArray();
            return Convert.ToBase64String(byteArray);
        }

        public static string UnZip(string value)
        {

            //Transform string into byte[]
            byte[] byteArray = Convert.FromBase64String(value);

            //Prepare for decompress
            MemoryStream ms = new MemoryStream(byteArray);
            GZipStream sr = new  GZipStream(ms,
                CompressionMode.Decompress);

            //Decompress in a loop until all data is read
            int rByte = 0;


            // This is only the chunk size. The loop keeps reading until Read returns 0, so output
            // larger than the buffer is still read in full.
            byte[] buffer = new byte[byteArray.Length * 10];
            MemoryStream output = new MemoryStream();
            while ((rByte = sr.Read(buffer, 0, buffer.Length)) > 0)
                output.Write(buffer, 0, rByte);


            //Close, DO NOT FLUSH cause bytes will go missing...
            sr.Close();
            ms.Close();
            sr.Dispose();
            ms.Dispose();

            //Transform byte[] unzip data to string
            byte[] result = output.ToArray();
            return Encoding.Unicode.GetString(result,0, result.Length);
        }
    }
}
