/*
 * Returns the MD5 hash of a string's ASCII bytes as 32 uppercase hex digits; ASCII encoding turns
 * each non-ASCII character into '?', so inputs differing only in such characters hash alike.
 */
using System.Linq;
using System.Text;
using System.Security;
using System.Security.Cryptography;

namespace PodosatSynch
{
    internal static class MD5Helper
    {
        public static string CalculateMD5Hash(string input)
        {
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
            byte[] hash = md5.ComputeHash(inputBytes);

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                // X2 writes each of the 16 hash bytes as exactly two uppercase hex digits, for
                // example 10 as "0A", giving 32 characters.
                sb.Append(hash[i].ToString("X2"));
            }
            return sb.ToString();
        }
    }
}
