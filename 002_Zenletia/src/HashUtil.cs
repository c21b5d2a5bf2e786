/*
 * Computes the SHA-1 of a string's UTF-8 bytes as lowercase hex, two digits per byte and 40 in
 * all; ConvertStringToHex formats each byte with {0:x2}, so 10 becomes "0a".
 */
using System;
using System.Text;
using System.Security.Cryptography;


public class HashUtil
{
    public HashUtil()
    {
    }

    public static string digest(string input)
    {
        var sha1 = new SHA1CryptoServiceProvider();
        var sha1data = sha1.ComputeHash(Encoding.UTF8.GetBytes(input));
        return ConvertStringToHex(sha1data);
    }

    private static string ConvertStringToHex(byte[] ba)
    {
        var hex = new StringBuilder();
        foreach (var c in ba)
        {
            int i = c;
            hex.Append(string.Format("{0:x2}", Convert.ToUInt32(i.ToString())));
        }
        return hex.ToString();
    }
}
