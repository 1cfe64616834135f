// Stands in for the game server's side of the message encoding: the client's CyterixMessageObject scheme (field names and values encrypted with XOR or AES when encryption is on).
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// Requests arrive as the client's CyterixMessageObject.ToHashTable() wrote them; responses are
    /// written the way CyterixMessageObject.ParseFromNetworkObject reads them: every scalar a
    /// string, arrays as objects keyed "0","1",..., keys and string values encrypted except
    /// _class, _guid, _msgid and Guid, and array index keys.
    /// </summary>
    public class MessageCodec
    {
        public bool Encrypt = true;
        /// <summary>XOR or AES, as SingletonService._EncryptType.</summary>
        public string EncryptType = "XOR";
        public string EncryptPassword = "ENCRYPT_PASSWORD_PLACEHOLDER";

        private static bool IsPlainKey(string key)
        {
            if (key == "_class" || key == "_guid" || key == "_msgid" || key == "Guid")
            {
                return true;
            }
            foreach (char c in key)
            {
                if (c < '0' || c > '9')
                {
                    return false;
                }
            }
            return key.Length > 0;
        }

        #region Decode (client to server)
        /// <summary>
        /// A copy with plain keys and plain string values; index-keyed objects stay objects.
        /// </summary>
        public JsonObject Decode(JsonObject obj)
        {
            JsonObject result = new JsonObject();
            foreach (var pair in obj)
            {
                bool plain = IsPlainKey(pair.Key);
                string key = plain ? pair.Key : Transform(pair.Key, false);
                JsonNode value = pair.Value;
                if (value is JsonObject child)
                {
                    result[key] = Decode(child);
                }
                else if (value != null && value.GetValueKind() == System.Text.Json.JsonValueKind.String)
                {
                    string s = value.GetValue<string>();
                    // An index key is sent plain, but its text value is encrypted like any other.
                    result[key] = plain && !char.IsDigit(pair.Key[0]) ? s : Transform(s, false);
                }
                else
                {
                    result[key] = value == null ? null : value.DeepClone();
                }
            }
            return result;
        }
        #endregion

        #region Encode (server to client)
        /// <summary>
        /// obj is written with plain names and values: arrays become index-keyed objects, numbers
        /// and booleans become their C# text ("True"/"False"), then names and texts are encrypted.
        /// </summary>
        public JsonObject Encode(JsonObject obj)
        {
            JsonObject result = new JsonObject();
            foreach (var pair in obj)
            {
                bool plain = IsPlainKey(pair.Key);
                result[plain ? pair.Key : Transform(pair.Key, true)] = EncodeValue(pair.Value, plain);
            }
            return result;
        }

        private JsonNode EncodeValue(JsonNode value, bool plain)
        {
            if (value is JsonObject obj)
            {
                return Encode(obj);
            }
            if (value is JsonArray array)
            {
                JsonObject result = new JsonObject();
                for (int i = 0; i < array.Count; i++)
                {
                    result[i.ToString(CultureInfo.InvariantCulture)] = EncodeValue(array[i], false);
                }
                return result;
            }
            string text = ToText(value);
            return plain ? text : Transform(text, true);
        }

        public static string ToText(JsonNode value)
        {
            if (value == null)
            {
                return "";
            }
            switch (value.GetValueKind())
            {
                case System.Text.Json.JsonValueKind.String:
                    return value.GetValue<string>();
                case System.Text.Json.JsonValueKind.True:
                    return "True";
                case System.Text.Json.JsonValueKind.False:
                    return "False";
                default:
                    return value.ToJsonString();
            }
        }
        #endregion

        #region Encryption
        public string Transform(string value, bool encrypt)
        {
            if (!Encrypt)
            {
                return value;
            }
            if (EncryptType == "AES")
            {
                return encrypt ? AesEncrypt(value) : AesDecrypt(value);
            }
            return encrypt ? XorEncrypt(value) : XorDecrypt(value);
        }

        /// <summary>Every byte is XORed with every byte of the password, then base64.</summary>
        private byte[] Xor(byte[] data)
        {
            byte[] keys = Encoding.UTF8.GetBytes(EncryptPassword);
            byte[] result = (byte[])data.Clone();
            for (int i = 0; i < result.Length; i++)
            {
                foreach (byte k in keys)
                {
                    result[i] ^= k;
                }
            }
            return result;
        }

        private string XorEncrypt(string value)
        {
            return Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(value)));
        }

        private string XorDecrypt(string value)
        {
            return Encoding.UTF8.GetString(Xor(Convert.FromBase64String(value)));
        }

        /// <summary>
        /// AES ECB PKCS7 with the 16-character key cut from the middle of base64(md5(password)).
        /// </summary>
        private Aes CreateAes()
        {
            string password = EncryptPassword == null ? "defaultpassword" : (EncryptPassword.Length < 1 ? "emptypassword" : EncryptPassword);
            string key = Convert.ToBase64String(MD5.HashData(Encoding.UTF8.GetBytes(password)));
            while (key.Length < 16)
            {
                key += "%";
            }
            if (key.Length > 16)
            {
                key = key.Substring((key.Length - 16) / 2, 16);
            }
            Aes aes = Aes.Create();
            aes.Key = Encoding.UTF8.GetBytes(key);
            aes.Mode = CipherMode.ECB;
            aes.Padding = PaddingMode.PKCS7;
            return aes;
        }

        private string AesEncrypt(string value)
        {
            using (Aes aes = CreateAes())
            {
                byte[] data = Encoding.UTF8.GetBytes(value);
                return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length));
            }
        }

        private string AesDecrypt(string value)
        {
            using (Aes aes = CreateAes())
            {
                byte[] data = Convert.FromBase64String(value);
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
            }
        }
        #endregion
    }
}
