/*
 * Encrypts a string's UTF-8 bytes with DES and returns base64, and reverses that. Both directions
 * build the cipher the same way in CreateDES, so both ends must use the same password.
 */
using System;
using System.Text;
using System.Security.Cryptography;

/// <summary>
/// DES message encryption, beside CyterixXOR and AES: ECB with PKCS7 padding, the key taken from
/// the MD5 of the password, the result in base64.
/// </summary>
public class CyterixDES
{
    private static byte[] generateKey(string strPassword)
    {
        byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(strPassword));
        byte[] key = new byte[8];
        // Only the first 8 of the 16 MD5 bytes are kept, because DES takes an 8-byte key.
        Array.Copy(hash, key, key.Length);
        return key;
    }

    private static DES CreateDES(string strPassword)
    {
        DES des = DES.Create();
        des.Key = generateKey(strPassword);
        des.Mode = CipherMode.ECB;
        des.Padding = PaddingMode.PKCS7;
        return des;
    }

    static public string Encrypt(string toEncrypt, string strPassword)
    {
        byte[] data = Encoding.UTF8.GetBytes(toEncrypt);
        using (DES des = CreateDES(strPassword))
        {
            byte[] result = des.CreateEncryptor().TransformFinalBlock(data, 0, data.Length);
            return Convert.ToBase64String(result);
        }
    }

    static public string Decrypt(string toDecrypt, string strPassword)
    {
        // Null comes back as null. Bad base64, or any decryption that throws, is logged and gives
        // an empty string, so an empty result can mean either an empty message or a failure.
        if (toDecrypt == null) return toDecrypt;

        try
        {
            byte[] data = Convert.FromBase64String(toDecrypt);
            using (DES des = CreateDES(strPassword))
            {
                byte[] result = des.CreateDecryptor().TransformFinalBlock(data, 0, data.Length);
                return Encoding.UTF8.GetString(result);
            }
        }
        catch (Exception ex)
        {
            CyterixDebug.Log(CyterixDebug.Type.Network, CyterixDebug.Level.Warning, "Decrypt '" + toDecrypt + "' error; \n" + ex.Message);
        }
        return "";
    }
}
