/*
 * Encrypt takes the text as UTF-8 bytes, XORs each byte with every password byte in turn, and
 * returns the result as Base64. Decrypt reverses the Base64 step, applies the same XOR, which
 * undoes itself, and decodes UTF-8.
 */
using System;
using System.Text;
using System.Timers;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;


public class CyterixXOR
{
    static public string Encrypt(string toEncrypt, string strPassword)
    {
        byte[] Keys = System.Text.Encoding.UTF8.GetBytes(strPassword);
        byte[] BData = System.Text.Encoding.UTF8.GetBytes(toEncrypt);
        byte[] AData = new byte[BData.Length];

        BData.CopyTo(AData, 0);

        for (int i = 0; i < BData.Length; i++)
        {
            for (int j = 0; j < Keys.Length; j++)
            {
                // XOR with every key byte in turn equals one XOR with their combined value. For
                // example, key bytes 0x01 and 0x02 act as 0x03, which turns 0x41 into 0x42.
                AData[i] ^= Keys[j];
            }
        }
        return System.Convert.ToBase64String(AData);
    }

    static public string Decrypt(string toDecrypt, string strPassword)
    {
        byte[] Keys = System.Text.Encoding.UTF8.GetBytes(strPassword);
        // Input that is not valid Base64 raises FormatException.
        byte[] BData = System.Convert.FromBase64String(toDecrypt);
        byte[] AData = new byte[BData.Length];

        BData.CopyTo(AData, 0);

        for (int i = 0; i < BData.Length; i++)
        {
            for (int j = 0; j < Keys.Length; j++)
            {
                AData[i] ^= Keys[j];
            }
        }

        return System.Text.Encoding.UTF8.GetString(AData);
    }
}
