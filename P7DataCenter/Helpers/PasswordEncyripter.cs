/*
 * Hashes a string with MD5 and writes the 16-byte digest as hexadecimal, two characters per byte.
 */
using System.Security.Cryptography;
using System.Text;

namespace P7DataCenter.Helpers
{
    /// <summary>The stored form of a password: its MD5 as 32 upper-case hex characters.</summary>
    public static class PasswordEncyripter
    {
        public static string CalculateMD5Hash(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                // Encoding.ASCII turns each non-ASCII character into '?', so inputs that differ
                // only there hash the same. A null input throws.
                byte[] hash = md5.ComputeHash(Encoding.ASCII.GetBytes(input));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    // "X2" gives two upper-case digits with a leading zero; for example, byte 10
                    // becomes "0A".
                    sb.Append(b.ToString("X2"));
                }
                return sb.ToString();
            }
        }
    }
}
