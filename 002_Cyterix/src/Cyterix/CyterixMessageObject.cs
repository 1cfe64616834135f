/*
 * Turns message subclasses into key/value payloads and back by reflecting over their public
 * fields. ToNetworkObject and ToHashTable both run BeforeParseTo, stamp the class name, an
 * optional GUID and a rising message id, then write each field through an overridable hook.
 * ParseFromNetworkObject and ParseValue walk the keys the other way, building nested objects and
 * arrays. Every field name and primitive value passes through TransformMessageValue, so both sides
 * must share the same SmartFoxService encryption settings for received keys to map back to fields.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using SmartFoxClientAPI;
using SmartFoxClientAPI.Data;

using System.Text;
using System.Security.Cryptography;

namespace Cyterix
{
    public abstract class CyterixMessageObject
    {
        /// <summary>
        /// Reserved payload keys are written in plain form and never passed through
        /// TransformMessageValue; the decoders skip CLASS_STRING and GUID rather than looking them
        /// up as fields.
        /// </summary>
        public static readonly string CLASS_STRING = "_class";
        public static readonly string GUID = "_guid";
        public static readonly string MSGID = "_msgid";
        /// <summary>
        /// Shared by every message object and by both serializers; it is incremented before use, so
        /// the first message gets id 0 and ids keep rising across all subclasses.
        /// </summary>
        public static int Nonce = -1;

        public User Sender { set; get; }

        public string XtName
        {
            get
            {
                // Built from the subclass's GetXtType() result by
                // CyterixConvert.GetCustomEnumString.
                return CyterixConvert.GetCustomEnumString<SFSXtType>(GetXtType());
            }
        }

        /// <summary>
        /// Subclasses choose the extension type and the message type; a MessageType.NULL result
        /// makes both serializers log an error and return null.
        /// </summary>
        protected abstract SFSXtType GetXtType();

        public MessageType MSGType
        {
            get
            {
                return GetMessageType();
            }
        }

        protected abstract MessageType GetMessageType();


        public NetworkObject ToNetworkObject()
        {
            // Runs before the type check, so BeforeParseTo still executes when the method returns
            // null, while AfterParseTo does not.
            BeforeParseTo();
            if (MSGType == MessageType.NULL)
            {
                CyterixDebug.Log(CyterixDebug.Type.Network, CyterixDebug.Level.Error, "CyterixMessageObject has no message type");
                return null;
            }

            NetworkObject msg = new NetworkObject(SmartFoxService.MessageFormat);
            // The GUID key is written only after IsWaitForResponse was set to true; the
            // constructor and a false setter keep mGuid at the empty-GUID string.
            if (mGuid != System.Guid.Empty.ToString())
            {
                msg.Put(GUID, mGuid);
            }

            msg.Put(CLASS_STRING, GetType().Name);
            // Pre-increment: with Nonce still at -1 the first message carries 0.
            msg.Put(MSGID, ++Nonce);

            // Only fields matched by TableService.PublicFlag are sent, and null fields are skipped
            // entirely so they never appear as keys.
            FieldInfo[] fields = GetType().GetFields(TableService.PublicFlag);
            foreach (FieldInfo field in fields)
            {
                if (field.GetValue(this) != null)
                {
                    OnParseToSFSObj(ref msg, field);
                }
            }
            AfterParseTo();
            return msg;
        }


        protected virtual void BeforeParseTo()
        {

        }

        protected virtual void AfterParseTo()
        {

        }


        protected virtual void OnParseToSFSObj(ref NetworkObject no, FieldInfo field)
        {
            // Primitive fields become an encrypted key holding the encrypted ToString of the
            // value; anything else becomes a nested Hashtable from ParseToMap under the encrypted
            // key.
            if (CyterixConvert.IsPrimitive(field.FieldType))
            {
                string encryptKey = TransformMessageValue(field.Name, TransformType.Encrypt);
                string encryptVal = TransformMessageValue(field.GetValue(this).ToString(), TransformType.Encrypt);
                no.Put(encryptKey, encryptVal);
            }
            else
            {
                string encryptKey = TransformMessageValue(field.Name, TransformType.Encrypt);
                no.PutDictionary(encryptKey, ParseToMap(field.GetValue(this)));
            }
        }



        /// <summary>
        /// Same header as ToNetworkObject and consumes the same shared Nonce, but null fields are
        /// filtered per type inside OnParseToTable instead of up front.
        /// </summary>
        public Hashtable ToHashTable()
        {
            BeforeParseTo();
            if (MSGType == MessageType.NULL)
            {
                CyterixDebug.Log(CyterixDebug.Type.Network, CyterixDebug.Level.Error, "CyterixMessageObject has no message type");
                return null;
            }

            Hashtable msg = new Hashtable();
            if (mGuid != System.Guid.Empty.ToString())
            {
                msg.Add(GUID, mGuid);
            }
            msg.Add(CLASS_STRING, GetType().Name);
            msg.Add(MSGID, ++Nonce);

            FieldInfo[] fields = GetType().GetFields(TableService.PublicFlag);
            foreach (FieldInfo field in fields)
            {
                OnParseToTable(ref msg, field);
            }
            AfterParseTo();
            return msg;
        }


        protected virtual void OnParseToTable(ref Hashtable table, FieldInfo field)
        {
            // Null primitives are skipped, but a null non-primitive still adds its key, holding
            // the empty Hashtable that ParseToMap returns for null.
            if (CyterixConvert.IsPrimitive(field.FieldType))
            {
                if (field.GetValue(this) != null)
                {
                    // Routed through the static helper, which encrypts the key and dispatches on
                    // the runtime type of the value.
                    ParseToMap(ref table, field.Name, field.GetValue(this));
                }
            }
            else
            {
                string encryptKey = TransformMessageValue(field.Name, TransformType.Encrypt);
                table.Add(encryptKey, ParseToMap(field.GetValue(this)));
            }
        }


        /// <summary>
        /// Arrays become maps keyed by index, other objects maps keyed by their non-null public
        /// fields, and null yields an empty table. Example: an int array {5, 7} gives keys "0" and
        /// "1" holding the transformed strings of 5 and 7.
        /// </summary>
        public static Hashtable ParseToMap(object obj)
        {
            Hashtable retMap = new Hashtable();
            if (obj == null)
            {
                return retMap;
            }
            if (obj.GetType().IsArray)
            {
                // The cast relies on every array implementing IList.
                IList arr = (IList)obj;
                for (int i = 0; i < arr.Count; i++)
                {
                    ParseToMap(ref retMap, i, arr[i]);
                }
            }
            else
            {
                FieldInfo[] fields = obj.GetType().GetFields(TableService.PublicFlag);
                foreach (FieldInfo field in fields)
                {
                    if (field.GetValue(obj) != null)
                    {
                        ParseToMap(ref retMap, field.Name, field.GetValue(obj));
                    }
                }
            }
            return retMap;
        }

        /// <summary>
        /// value must not be null because GetType is called on it; the public callers check for
        /// null before getting here.
        /// </summary>
        private static void ParseToMap(ref Hashtable table, object key, object value)
        {
            Type valueType = value.GetType();

            // String keys are field names and get encrypted; other keys are array indexes and are
            // sent as plain decimal strings, which ParseValue reads back with
            // CyterixConvert.ToInt.
            if (key is string)
            {
                key = TransformMessageValue((string)key, TransformType.Encrypt);
            }
            else
            {
                key = key.ToString();
            }
            if (valueType == typeof(NetworkObject))
            {
                table.Add(key, ((NetworkObject)value).ToSmartfoxRequestObject());
                return;
            }
            // Only types whose direct base is TableService.TableRow match here; a deeper subclass
            // falls through to the later checks.
            if (valueType.BaseType == typeof(TableService.TableRow))
            {
                table.Add(key, ((TableService.TableRow)value).ToNetworkObject().ToSmartfoxRequestObject());
                return;
            }
            // Enums are sent by name, not by numeric value.
            if (valueType.IsEnum)
            {
                table.Add(key, TransformMessageValue(value.ToString(), TransformType.Encrypt));
                return;
            }
            if (CyterixConvert.IsPrimitive(valueType))
            {
                table.Add(key, TransformMessageValue(value.ToString(), TransformType.Encrypt));
                return;
            }
            // Any other reference or struct type recurses into a nested map.
            table.Add(key, ParseToMap(value));
        }


        public void ParseFromNetworkObject(NetworkObject no)
        {
            // A missing or empty GUID leaves the current mGuid unchanged.
            string guid = no.GetString(GUID);
            if (guid != null && guid != "")
            {
                mGuid = guid;
            }

            foreach (string key in no.Keys())
            {
                // MSGID is not in this skip list, so it is decrypted and looked up like any other
                // key.
                if (key == CLASS_STRING ||
                    key == GUID ||
                    key == TableService.TableRow.GuidFieldName)
                {
                    continue;
                }
                // Keys arrive encrypted, so they are decrypted before the field lookup; keys that
                // name no public field are ignored.
                string decryptKey = TransformMessageValue(key, TransformType.Decrypt);
                FieldInfo field = GetType().GetField(decryptKey, TableService.PublicFlag);

                if (field != null)
                {
                    OnParseValue(ref field, no.Get(key));
                }
            }

        }

        /// <summary>
        /// Override point for subclasses that need custom conversion of a single incoming value.
        /// </summary>
        protected virtual void OnParseValue(ref FieldInfo field, object val)
        {
            SimpleParseNetworkValue(this, ref field, val);
        }

        /// <summary>
        /// Three cases: a nested SmartFox object is rebuilt into the field's type with ParseValue
        /// unless the field itself is a NetworkObject; a string is decrypted and converted by
        /// CyterixConvert.ToProperty; anything else is assigned as is. A null value leaves the
        /// field untouched.
        /// </summary>
        public static void SimpleParseNetworkValue(object obj, ref FieldInfo field, object val)
        {
            if (val == null)
            {
                return;
            }
            if (NetworkObject.isNetworkObjectClass(val.GetType()) && (field.FieldType != typeof(NetworkObject)))
            {
                val = (ParseValue(field.FieldType, new NetworkObject(val)));
                field.SetValue(obj, val);
            }
            else if (val is string)
            {
                string decryptVal = TransformMessageValue(val.ToString(), TransformType.Decrypt);
                field.SetValue(obj, (CyterixConvert.ToProperty(field.FieldType, decryptVal)));
            }
            else
            {
                field.SetValue(obj, val);
            }
        }

        /// <summary>
        /// Holds the response-tracking GUID as a string; the empty-GUID string means no response is
        /// awaited.
        /// </summary>
        private string mGuid;

        public bool IsWaitForResponse
        {
            get
            {
                // The comparison is on the string form, so any other value, including one received
                // in ParseFromNetworkObject, reads as waiting.
                if (mGuid == System.Guid.Empty.ToString())
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            set
            {
                if (value)
                {
                    // Each set to true makes a fresh GUID, replacing any previous one.
                    mGuid = System.Guid.NewGuid().ToString();
                }
                else
                {
                    mGuid = System.Guid.Empty.ToString();
                }
            }
        }

        public string GetGuid()
        {
            return mGuid;
        }

        /// <summary>
        /// Rebuilds a value of the given type from a received object: arrays from their index keys,
        /// other types via Activator.CreateInstance, which needs a public parameterless
        /// constructor.
        /// </summary>
        public static object ParseValue(Type type, NetworkObject no)
        {
            object retVal;
            if (type.IsArray)
            {
                // Array length is the number of keys, not the largest index.
                Array arr = Array.CreateInstance(type.GetElementType(), no.Size());
                int[] indexs = new int[arr.Length];
                int n = 0;
                foreach (string s in no.Keys())
                {
                    int index = CyterixConvert.ToInt(s);
                    indexs[n] = index;
                    n++;
                }

                #region 排序
                // Ascending sort of the numeric keys so elements keep their sent order.
                for (int i = 0; i < indexs.Length - 1; i++)
                {
                    for (int j = 0; j < indexs.Length - 1 - i; j++)
                    {
                        int isGreater = indexs[j] > indexs[j + 1] ? 1 : 0;
                        if (isGreater > 0)
                        {
                            int temp = indexs[j + 1];
                            indexs[j + 1] = indexs[j];
                            indexs[j] = temp;
                        }
                    }
                }
                #endregion

                for (int i = 0; i < indexs.Length; i++)
                {
                    string keyStr = indexs[i].ToString();
                    // Slot i takes the i-th smallest key, so gaps close up: keys 0, 2 and 5 fill
                    // slots 0, 1 and 2.
                    int key = i;
                    // Element types: NetworkObject elements are wrapped as is, primitives
                    // decrypted and converted, anything else rebuilt recursively.
                    if (type.GetElementType() == typeof(NetworkObject))
                    {
                        arr.SetValue(new NetworkObject(no.GetObj(keyStr)), key);
                    }
                    else if (CyterixConvert.IsPrimitive(type.GetElementType()))
                    {
                        string decryptVal = TransformMessageValue(no.Get(keyStr).ToString(), TransformType.Decrypt);
                        object val = CyterixConvert.ToProperty(type.GetElementType(), decryptVal);
                        arr.SetValue(val, key);
                    }
                    else
                    {
                        try
                        {
                            object arrValue = ParseValue(type.GetElementType(), new NetworkObject(no.GetObj(keyStr)));
                            arr.SetValue(arrValue, key);
                        }
                        catch (Exception)
                        {
                            // A failing element is logged and left at the array's default value
                            // while the rest of the array is still filled.
                            Debug.LogError("error " + arr.Length + " " + key + " " + type.GetElementType());
                        }
                    }
                }
                retVal = arr;
            }
            else
            {
                retVal = Activator.CreateInstance(type);
                
                foreach (string key in no.Keys())
                {
                    if (key == CLASS_STRING ||
                        key == GUID ||
                        key == TableService.TableRow.GuidFieldName)
                    {
                        continue;
                    }
                    object val = no.Get(key);
                    string decryptKey = TransformMessageValue(key, TransformType.Decrypt);
                    FieldInfo field = type.GetField(decryptKey, TableService.PublicFlag);
                    if (field != null && val != null)
                    {
                        if (NetworkObject.isNetworkObjectClass(val.GetType()) && (field.FieldType != typeof(NetworkObject)))
                        {
                            object value = ParseValue(field.FieldType, new NetworkObject(val));
                            field.SetValue(retVal, value);
                        }
                        else if (val is string)
                        {
                            string decryptVal = TransformMessageValue(val.ToString(), TransformType.Decrypt);
                            field.SetValue(retVal, (CyterixConvert.ToProperty(field.FieldType, decryptVal)));
                        }
                        else
                        {
                            // Non-string leaf values are wrapped when the field is a NetworkObject
                            // and assigned directly otherwise.
                            field.SetValue(retVal, field.FieldType == typeof(NetworkObject) ? new NetworkObject(val) : val);
                        }
                    }
                }
            }

            return retVal;
        }
    


    /// <summary>
    /// Direction selector for TransformMessageValue.
    /// </summary>
    public enum TransformType
    {
        Encrypt,
        Decrypt,
    }

        public static string TransformMessageValue(string srcValue, TransformType type)
        {
            // With encryption off both directions return the input unchanged.
            if (!SmartFoxService._IsMessageEncrypt)
            {
                return srcValue;
            }

            // The cipher is chosen by SmartFoxService._MessageEncryptType: AES, DES, or XOR for
            // any other value; both directions use the same _EncryptPassword.
            if (type == TransformType.Encrypt)
            {
                if (SmartFoxService._MessageEncryptType == SmartFoxService.EncryptType.AES)
                {
                    return AES.Encrypt(srcValue, SmartFoxService._EncryptPassword);
                }
                else if (SmartFoxService._MessageEncryptType == SmartFoxService.EncryptType.DES)
                {
                    return CyterixDES.Encrypt(srcValue, SmartFoxService._EncryptPassword);
                }
                else
                {
                    return CyterixXOR.Encrypt(srcValue, SmartFoxService._EncryptPassword);
                }
            }
            else if (type == TransformType.Decrypt)
            {
                if (SmartFoxService._MessageEncryptType == SmartFoxService.EncryptType.AES)
                {
                    return AES.Decrypt(srcValue, SmartFoxService._EncryptPassword);
                }
                else if (SmartFoxService._MessageEncryptType == SmartFoxService.EncryptType.DES)
                {
                    return CyterixDES.Decrypt(srcValue, SmartFoxService._EncryptPassword);
                }
                else
                {
                    return CyterixXOR.Decrypt(srcValue, SmartFoxService._EncryptPassword);
                }
            }
            else
            {
                return srcValue;
            }
        }

        /// <summary>
        /// Starts at the empty-GUID string so a new message is not waiting for a response.
        /// </summary>
        protected CyterixMessageObject()
        {
            mGuid = Guid.Empty.ToString();
        }
    }
}
