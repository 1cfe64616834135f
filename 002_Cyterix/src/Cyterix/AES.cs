/*
 * Provides static string helpers for symmetric encryption and hashing. Encrypt and Decrypt both
 * derive a 16-character key from the password through generateKey. They then run Rijndael in ECB
 * mode with PKCS7 padding, so a string round-trips only when both calls pass the same password.
 * Encrypt outputs Base64 text, while Decrypt expects Base64 and returns an empty string on any
 * failure. GetMd5Hash stands apart and yields a lowercase hex digest.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace Cyterix
{
    /// <summary>
    /// RijndaelManaged加密算法是现代AES（Advanced Encryption Standard）加密算法的前身。
    /// 一个对称分组密码算法，旨在处理128比特，192比特和256比特的分组，并使用长度相应的密钥。
    /// AES密钥256比特（32字节）长，但是已存在攻击可以利用弱密钥攻破到256比特密钥一半的轮数（7轮中的6轮，14轮中的9轮）。
    /// 
    /// 高级加密标准（AES，Advanced Encryption Standard）为最常见的对称加密算法（微软提供三种对称算法，DES、3DES和RC2）。
    /// 属于对称加密算法，也就是加密和解密用相同的密钥。
    /// 微软在.NET Framework中提供托管类SymmetricAlgorithm来进行对称加密，它是一个抽象基类
    /// </summary>
    public class AES
    {
        //Encrypt
        private static string generateKey(string str)
        {
            // Null and empty passwords are each replaced by a different fixed phrase, so both
            // still produce a usable key, but not the same key.
            if (str == null)
                str = "defaultpassword";
            else if (str.Length < 1)
                str = "emptypassword";

            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();

            byte[] data = System.Text.Encoding.UTF8.GetBytes(str);
            // MD5 always yields 16 bytes, and their Base64 form is 24 characters long including
            // trailing padding, which the trimming below cuts down.
            data = md5.ComputeHash(data);
            md5.Clear();

            string strRet = Convert.ToBase64String(data);
            while (strRet.Length < 16)
            {
                strRet += "%";
            }

            if (strRet.Length > 16)
            {
                // With 24 characters the offset is (24 - 16) / 2 = 4, so characters 4 to 19 are
                // kept. The key is then 16 ASCII characters, which is 16 bytes, selecting a
                // 128-bit key size.
                int nOffset = (strRet.Length - 16) / 2;
                strRet = strRet.Substring(nOffset, 16);
            }

            return strRet;
        }

        /// <summary>
        /// 加密解密只需提供相同的密钥
        /// </summary>
        public static string Encrypt(string toEncrypt, string strPassword)
        {
            strPassword = generateKey(strPassword);

            byte[] key = System.Text.Encoding.UTF8.GetBytes(strPassword);
            byte[] toEncryptArray = System.Text.Encoding.UTF8.GetBytes(toEncrypt);

            RijndaelManaged rDel = new RijndaelManaged();
            //设置填充字节,必需用当时加密使用的填充字节
            rDel.Key = key;
            // Mode and padding must match those set in Decrypt. ECB uses no IV, so the same
            // plaintext and password always produce the same ciphertext.
            rDel.Mode = CipherMode.ECB;
            rDel.Padding = PaddingMode.PKCS7;


            ICryptoTransform cTransform = null;
            cTransform = rDel.CreateEncryptor();

            byte[] resultArray = cTransform.TransformFinalBlock(
                    toEncryptArray, 0, toEncryptArray.Length);

            return Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }

        public static string Decrypt(string toDecrypt, string strPassword)
        {
            // A null input comes back as null. Any other failure, such as invalid Base64 or a
            // wrong password breaking the padding, is logged and yields an empty string.
            if (toDecrypt == null) return toDecrypt;

            try
            {
                strPassword = generateKey(strPassword);
                byte[] key = System.Text.Encoding.UTF8.GetBytes(strPassword);
                byte[] toEncryptArray = Convert.FromBase64String(toDecrypt);

                RijndaelManaged rDel = new RijndaelManaged();

                
                //设置填充字节,必需用当时加密使用的填充字节
                
                rDel.Key = key;
                rDel.Mode = CipherMode.ECB;
                rDel.Padding = PaddingMode.PKCS7;
                
                
                ICryptoTransform cTransform = null;

                cTransform = rDel.CreateDecryptor();

                byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

                return System.Text.Encoding.UTF8.GetString(resultArray);

            }
            catch (System.Exception ex)
            {
                CyterixDebug.Log(CyterixDebug.Type.Network, CyterixDebug.Level.Warning, "Decrypt '" + toDecrypt + "' error; \n" + ex.Message);
            }
            return "";
        }





        /// <summary>
        /// 创建 MD5 值
        /// </summary>
        public static string GetMd5Hash(string input)
        {
            var md5 = System.Security.Cryptography.MD5.Create();
            // Input bytes come from Encoding.Default rather than the UTF-8 used elsewhere in this
            // class. Each of the 16 hash bytes becomes two lowercase hex digits, giving 32
            // characters.
            byte[] data = md5.ComputeHash(System.Text.Encoding.Default.GetBytes(input));
            var sBuilder = new System.Text.StringBuilder();
            for (var i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("x2"));
            }
            return sBuilder.ToString();
        }
    }
}
