/*
 * Signs text with an RSA private key given as PEM. ReadPrivateKey strips the armour lines and
 * whitespace, decodes the Base64 and walks the DER with ReadLength and ReadInteger to fill
 * RSAParameters; RSASignCharSet then imports them, hashes and signs. A PKCS#8 wrapper is
 * recognised by a SEQUENCE tag after the version integer and is unwrapped to the PKCS#1 key inside
 * it. ByteToHexString is a separate helper that turns bytes into upper-case hex.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace Brivivia.CSPAdapter.Common
{
    /// <summary>
    /// RSA签名（RSA：SHA1withRSA，RSA2：SHA256withRSA），私钥为PEM文本（PKCS#1或PKCS#8）
    /// </summary>
    public static class AlipaySignature
    {
        public static string RSASignCharSet(string data, string privateKeyPem, string charset, string signType)
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.ImportParameters(ReadPrivateKey(privateKeyPem));
                // A null or empty charset falls back to UTF-8; the signature covers these bytes,
                // so another encoding gives another signature.
                byte[] bytes = Encoding.GetEncoding(string.IsNullOrEmpty(charset) ? "UTF-8" : charset).GetBytes(data);
                // Any signType other than exactly "RSA2", null included, selects SHA1.
                byte[] sign = rsa.SignData(bytes, signType == "RSA2" ? (HashAlgorithm)SHA256.Create() : SHA1.Create());
                return Convert.ToBase64String(sign);
            }
        }

        public static string ByteToHexString(byte[] bytes)
        {
            StringBuilder sb = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
            {
                // "X2" writes two upper-case digits per byte, e.g. {0x0A, 0xFF} becomes "0AFF".
                sb.Append(b.ToString("X2"));
            }
            return sb.ToString();
        }

        private static RSAParameters ReadPrivateKey(string pem)
        {
            string base64 = Regex.Replace(Regex.Replace(pem, "-----[A-Z ]+-----", string.Empty), @"\s", string.Empty);
            BinaryReader reader = new BinaryReader(new MemoryStream(Convert.FromBase64String(base64)));
            ReadLength(reader, 0x30);
            ReadInteger(reader);
            // In PKCS#1 the version is followed by the modulus INTEGER (tag 0x02), so a SEQUENCE
            // (0x30) here marks the PKCS#8 algorithm identifier.
            if (reader.PeekChar() == 0x30)
            {
                // PKCS#8：跳过算法标识，取其中的PKCS#1私钥
                reader.ReadBytes(ReadLength(reader, 0x30));
                // The OCTET STRING (0x04) holds the inner RSAPrivateKey, whose SEQUENCE and
                // version are read next.
                ReadLength(reader, 0x04);
                ReadLength(reader, 0x30);
                ReadInteger(reader);
            }
            byte[] modulus = ReadInteger(reader);
            // Half the modulus length, rounded up, sets the size of the prime fields, e.g. a
            // 256-byte modulus gives 128.
            int half = (modulus.Length + 1) / 2;
            // RSAParameters expects D to be as long as Modulus and P through InverseQ to be half
            // that length; ReadInteger drops leading zeros, so Pad puts them back.
            return new RSAParameters
            {
                Modulus = modulus,
                Exponent = ReadInteger(reader),
                D = Pad(ReadInteger(reader), modulus.Length),
                P = Pad(ReadInteger(reader), half),
                Q = Pad(ReadInteger(reader), half),
                DP = Pad(ReadInteger(reader), half),
                DQ = Pad(ReadInteger(reader), half),
                InverseQ = Pad(ReadInteger(reader), half)
            };
        }

        /// <summary>
        /// Adds zero bytes on the left up to length, which keeps the big-endian value; input that
        /// is already long enough is returned unchanged.
        /// </summary>
        private static byte[] Pad(byte[] value, int length)
        {
            if (value.Length >= length)
                return value;
            byte[] result = new byte[length];
            Array.Copy(value, 0, result, length - value.Length, value.Length);
            return result;
        }

        private static int ReadLength(BinaryReader reader, byte tag)
        {
            if (reader.ReadByte() != tag)
                throw new FormatException("私钥格式不正确");
            int length = reader.ReadByte();
            // DER long form: a first byte of 0x80+n means the length follows in n big-endian
            // bytes, e.g. 0x82 0x01 0x00 gives 256.
            if (length > 0x80)
            {
                int count = length - 0x80;
                length = 0;
                for (int i = 0; i < count; i++)
                    length = (length << 8) | reader.ReadByte();
            }
            return length;
        }

        private static byte[] ReadInteger(BinaryReader reader)
        {
            byte[] value = reader.ReadBytes(ReadLength(reader, 0x02));
            int skip = 0;
            // Removes DER's leading zero sign bytes but keeps at least one byte, so a zero INTEGER
            // stays {0}.
            while (skip < value.Length - 1 && value[skip] == 0)
                skip++;
            byte[] result = new byte[value.Length - skip];
            Array.Copy(value, skip, result, 0, result.Length);
            return result;
        }
    }
}
