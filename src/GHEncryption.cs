/*
 * Provides a reversible per-character shift for strings and an MD5 hex digest; all methods are
 * static, so no component instance is needed to call them.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class GHEncryption : MonoBehaviour
{
    static int[] encryptionKey = new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 };

    public static string SimpleEncrypt(string iInput)
    {
        char[] inputChars = iInput.ToCharArray();
        int keyLength = encryptionKey.Length;
        var builder = new StringBuilder();

        for (int i = 0; i < inputChars.Length; i++)
        {
            // Each char is shifted by the key entry at i mod 9, e.g. 'A' (65) at i = 0 becomes
            // 'B', and i = 9 wraps back to key 1; the char cast wraps past 65535, and
            // SimpleDecrypt subtracts the same entries to undo it.
            builder.Append((char)(inputChars[i] + encryptionKey[i % keyLength]));
        }

        return builder.ToString();
    }

    public static string SimpleDecrypt(string iInput)
    {
        char[] inputChars = iInput.ToCharArray();
        int keyLength = encryptionKey.Length;
        var builder = new StringBuilder();

        for (int i = 0; i < inputChars.Length; i++)
        {
            builder.Append((char)(inputChars[i] - encryptionKey[i % keyLength]));
        }

        return builder.ToString();
    }

    public static string Md5Sum(string strToEncrypt)
    {
        System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
        Byte[] bytes = ue.GetBytes(strToEncrypt);

        // hash bytes
        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        Byte[] hashBytes = md5.ComputeHash(bytes);

        // Convert the hash bytes to a string (base 16)
        string hashString = "";

        for (int i = 0; i < hashBytes.Length; i++)
        {
            // Each byte becomes two lowercase hex digits, e.g. 10 gives "0a", so the 16-byte hash
            // yields 32 characters.
            hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }

        return hashString;
    }
}
