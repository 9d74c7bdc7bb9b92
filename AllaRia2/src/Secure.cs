/*
 * Builds and checks short encrypted identity codes using Rijndael with a 128-bit key and the
 * default 128-bit block, CBC mode and PKCS7 padding, with the ciphertext carried as Base64. ident
 * serialises a marker, UTC ticks and a serial number, then encrypts them with the static key and
 * static vector. checkCode decrypts a code using the device's AuthKey as the IV and accepts it if
 * the markers, serial and timestamp fit. The static vector is shared state: the ident.Encode
 * overloads overwrite it, and EncryptString and EncryptBytes use whatever it currently holds.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace AllaRia2
{
    public class Secure
    {
        public class ident : Iident
        {
            public string EMEI { get; set; }
            public string SN { get; set; }
            public long date { get; set; }
            /// <summary>
            /// Byte layout: a 2-byte marker, the 8-byte date, the serial as a length-prefixed UTF-8
            /// string (empty when null), then the marker again; EMEI is not written. For example,
            /// SN "AB" gives 2 + 8 + 1 + 2 + 2 = 15 bytes, which padding rounds up to one 16-byte
            /// block.
            /// </summary>
            public string Encode()
            {
                MemoryStream ms = new MemoryStream();
                BinaryWriter w = new BinaryWriter(ms);
                ushort beginID = 0;
                beginID = 0xABEA;
                w.Write(beginID);
                w.Write((long)date);
                w.Write(SN == null ? "" : SN);
                w.Write(beginID);
                return EncryptBytes(ms.ToArray());
            }
            public string Encode(byte[] Vector)
            {
                Secure.vector = Vector;
                return Encode();
            }
            public string Encode(string Vector)
            {
                // An empty string returns empty without touching the shared vector. Otherwise the
                // string must be valid Base64 that decodes to the 16 bytes the IV needs.
                if (Vector == String.Empty)
                    return string.Empty;
                Secure.vector = Convert.FromBase64String(Vector);
                return Encode();
            }
            public ident()
            {
                // date holds UTC ticks, counted in 100-nanosecond units since year 1, taken at
                // construction.
                date = DateTime.Now.ToUniversalTime().Ticks;
            }

            public ident(string IMEI, string SN)
            {
                date = DateTime.Now.ToUniversalTime().Ticks;
                this.EMEI = IMEI;
                this.SN = SN;
            }
        }

        /// <summary>
        /// Every encrypt and decrypt method here uses this key. It is public and writable, so
        /// assigning it changes all later operations.
        /// </summary>
        static public byte[] key = Convert.FromBase64String("AAAAAAAAAAAAAAAAAAAAAA==");
        /// <summary>
        /// The maximum allowed difference between a code's timestamp and the current time, in
        /// seconds: 600 seconds is 10 minutes, checked in either direction.
        /// </summary>
        public const long interval = 600;
        private const Int32 cryptoversion = 1;
        static public byte[] vector;

        public string GenerateKey()
        {
            RijndaelManaged rijn = new RijndaelManaged();
            rijn.KeySize = 128;
            rijn.GenerateIV();
            return Convert.ToBase64String(rijn.IV);
        }

        /// <summary>
        /// Decrypts with the static key and with the device's Base64 AuthKey as the IV, then reads
        /// a marker, the serial string, 8 bytes of ticks and a marker. The code is accepted only if
        /// the serial equals device.SerialNumber and the timestamp lies within the interval.
        /// Corrupt input can surface as an exception instead of false.
        /// </summary>
        public bool checkCode(DeviceInfo device, string AuthCode)
        {
            MemoryStream ms = new MemoryStream( DecryptStringToBytes(AuthCode, device.AuthKey) );
            BinaryReader reader = new BinaryReader(ms);

            ident canT = new ident();

            if (reader.ReadUInt16() != 0xAAAA)
                return false;

            canT.SN = reader.ReadString();
            canT.date = reader.ReadInt64();

            if (reader.ReadUInt16() != 0xAAAA)
                return false;

            // The difference is taken on raw ticks, so the stored ticks must be UTC to match
            // ToUniversalTime. For example, a code made 700 seconds ago gives 700 ≥ 600 and is
            // rejected.
            TimeSpan timediff = DateTime.Now.ToUniversalTime() - (new DateTime(canT.date));

            return (((canT.SN == device.SerialNumber)) && (Math.Abs(timediff.TotalSeconds) < interval));
        }

        /// <summary>
        /// ASCII encoding turns every non-ASCII character into "?" before encryption. The static
        /// vector must already hold 16 bytes.
        /// </summary>
        public string EncryptString(string plainText)
        {
            RijndaelManaged rijn = new RijndaelManaged();
            rijn.KeySize = 128;
            rijn.Key = key;
            rijn.IV = vector;

            MemoryStream mem = new MemoryStream();
            ICryptoTransform encryptor = rijn.CreateEncryptor();
            CryptoStream stream = new CryptoStream(mem, encryptor, CryptoStreamMode.Write);

            byte[] bytes = Encoding.ASCII.GetBytes(plainText);
            stream.Write(bytes, 0, bytes.Length);
            // FlushFinalBlock writes the padded last block; reading mem before this call would
            // miss it.
            stream.FlushFinalBlock();

            byte[] result = mem.ToArray();
            mem.Close();
            stream.Close();

            string compactresult = Convert.ToBase64String(result, 0, result.Length);

            return compactresult;
        }



        /// <summary>
        /// Works like EncryptString but on raw bytes, and is static so that ident.Encode can call
        /// it. It uses the current static key and vector.
        /// </summary>
        static public string EncryptBytes(byte[] data)
        {
            RijndaelManaged rijn = new RijndaelManaged();
            rijn.KeySize = 128;
            rijn.Key = key;
            rijn.IV = vector;

            ICryptoTransform encryptor = rijn.CreateEncryptor();
            MemoryStream mem = new MemoryStream();
            CryptoStream stream = new CryptoStream(mem, encryptor, CryptoStreamMode.Write);

            byte[] bytes = data;

            stream.Write(bytes, 0, bytes.Length);
            stream.FlushFinalBlock();

            byte[] result = mem.ToArray();
            mem.Close();
            stream.Close();

            string compactresult = Convert.ToBase64String(result, 0, result.Length);

            return compactresult;
        }

        /// <summary>
        /// Decrypts by writing the Base64-decoded ciphertext through a decrypting stream into
        /// memory, with the IV supplied by the caller and the key taken from the static field. The
        /// finally block closes both streams even when decoding or the padding check throws, and
        /// the exception still propagates.
        /// </summary>
        public byte[] DecryptStringToBytes(string cipherText, string Base64Vector)
        {
            RijndaelManaged rijn = new RijndaelManaged();
            rijn.KeySize = 128;
            rijn.Key = key;
            rijn.IV = Convert.FromBase64String(Base64Vector);

            MemoryStream mem = new MemoryStream();
            ICryptoTransform decryptor = rijn.CreateDecryptor();
            CryptoStream stream = new CryptoStream(mem, decryptor, CryptoStreamMode.Write);
            byte[] result;

            try
            {
                byte[] compactresult = Convert.FromBase64String(cipherText);
                stream.Write(compactresult, 0, compactresult.Length);
                stream.FlushFinalBlock();

                result = mem.ToArray();
            }
            finally
            {
                mem.Close();
                stream.Close();
            }
            return result;
        }
    }
}
