/*
 * Encrypt packs the text's bytes into little-endian 32-bit words with the byte length appended. It
 * runs Code forward over them with the 16-byte key as four words and then Base64-encodes the
 * words. Decrypt reverses each step and uses the length check in ToBytes to reject bad results.
 * Code works in place on the word array, so ToUInts and ToBytes alone define the layout.
 */
using System;
using System.Text;

namespace DownImg
{
    /// <summary>
    /// XXTEA over the UTF-8 bytes of the text, written as Base64. The key is the UTF-8 bytes of the
    /// given string, padded with zeros or cut to 16 bytes. The data length is stored in the last
    /// word, so a wrong key or broken text is detected and Decrypt returns "".
    /// </summary>
    public static class XXTEA2
    {
        /// <summary>
        /// Added to sum once per round when encrypting, and taken off once per round when
        /// decrypting.
        /// </summary>
        private const uint Delta = 0x9E3779B9;

        public static string Encrypt(string data, string key)
        {
            // Empty or null input gives "" instead of ciphertext.
            if (string.IsNullOrEmpty(data)) return "";
            byte[] bytes = Encoding.UTF8.GetBytes(data);
            uint[] v = ToUInts(bytes, true);
            Code(v, ToUInts(FixKey(key), false), true);
            return Convert.ToBase64String(ToBytes(v, false));
        }

        public static string Decrypt(string data, string key)
        {
            try
            {
                byte[] bytes = Convert.FromBase64String(data);
                // Valid ciphertext always decodes to whole 32-bit words.
                if (bytes.Length == 0 || bytes.Length % 4 != 0) return "";
                uint[] v = ToUInts(bytes, false);
                Code(v, ToUInts(FixKey(key), false), false);
                byte[] plain = ToBytes(v, true);
                return plain == null ? "" : Encoding.UTF8.GetString(plain);
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Example: key "abc" gives bytes 61 62 63 followed by 13 zero bytes, and a null key is
        /// treated as "". A longer key keeps only its first 16 bytes, which can split a multi-byte
        /// UTF-8 character.
        /// </summary>
        private static byte[] FixKey(string key)
        {
            byte[] k = new byte[16];
            byte[] kb = Encoding.UTF8.GetBytes(key ?? "");
            Array.Copy(kb, k, Math.Min(kb.Length, 16));
            return k;
        }

        private static uint[] ToUInts(byte[] data, bool withLength)
        {
            // Example: 5 bytes need n = 2 words, and withLength adds a third word for the length.
            int n = (data.Length + 3) / 4;
            uint[] v = new uint[withLength ? n + 1 : n];
            if (withLength) v[n] = (uint)data.Length;
            for (int i = 0; i < data.Length; i++)
            {
                // Byte i goes into word i/4 at bit 8*(i%4), which is little-endian order.
                v[i >> 2] |= (uint)data[i] << ((i & 3) << 3);
            }
            return v;
        }

        private static byte[] ToBytes(uint[] v, bool withLength)
        {
            int len = v.Length << 2;
            if (withLength)
            {
                // The last word holds the stored byte length, and it must fit the words before it.
                // Example: 3 words (12 bytes) accept a length from 5 to 8. Any other value, such
                // as one left by a wrong key, gives null.
                int m = (int)v[v.Length - 1];
                if (m < len - 7 || m > len - 4) return null;
                len = m;
            }
            byte[] b = new byte[len];
            for (int i = 0; i < len; i++)
            {
                // Reads the same little-endian layout that ToUInts writes.
                b[i] = (byte)(v[i >> 2] >> ((i & 3) << 3));
            }
            return b;
        }

        private static uint Mx(uint sum, uint y, uint z, int p, uint e, uint[] k)
        {
            return (((z >> 5) ^ (y << 2)) + ((y >> 3) ^ (z << 4))) ^ ((sum ^ y) + (k[(p & 3) ^ e] ^ z));
        }

        private static void Code(uint[] v, uint[] k, bool encrypt)
        {
            // n is the index of the last word, and fewer than two words are left unchanged.
            int n = v.Length - 1;
            if (n < 1) return;
            uint z, y, e, sum;
            // Number of rounds: 6 + 52 / word count. Example: 3 words give 6 + 17 = 23 rounds.
            int p, q = 6 + 52 / (n + 1);
            if (encrypt)
            {
                z = v[n];
                sum = 0;
                while (q-- > 0)
                {
                    sum += Delta;
                    e = sum >> 2 & 3;
                    for (p = 0; p < n; p++)
                    {
                        y = v[p + 1];
                        // Each word is mixed with y, the next word, and z, the word just updated;
                        // the last word wraps around to v[0].
                        z = v[p] = v[p] + Mx(sum, y, z, p, e, k);
                    }
                    y = v[0];
                    z = v[n] = v[n] + Mx(sum, y, z, p, e, k);
                }
            }
            else
            {
                y = v[0];
                // Decryption starts sum at rounds × Delta, reduced to 32 bits, and steps it down
                // to zero, so the rounds run in reverse order.
                sum = (uint)(q * Delta);
                while (sum != 0)
                {
                    e = sum >> 2 & 3;
                    for (p = n; p > 0; p--)
                    {
                        z = v[p - 1];
                        // Undoes the words from last to first, the reverse of the encryption pass.
                        y = v[p] = v[p] - Mx(sum, y, z, p, e, k);
                    }
                    z = v[n];
                    y = v[0] = v[0] - Mx(sum, y, z, p, e, k);
                    sum -= Delta;
                }
            }
        }
    }
}
