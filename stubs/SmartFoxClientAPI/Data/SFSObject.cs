// Stands in for SmartFoxClientAPI.Data.SFSObject: a key/value object backed by a Hashtable.
using System.Collections;

namespace SmartFoxClientAPI.Data
{
    public class SFSObject
    {
        private Hashtable mData = new Hashtable();

        public void Put(object key, object value)
        {
            mData[key] = value;
        }

        /// <summary>
        /// The dictionary is kept as it is, so GetHashtable hands out nested dictionaries that a
        /// JSON writer can write.
        /// </summary>
        public void PutDictionary(object key, IDictionary collection)
        {
            mData[key] = collection;
        }

        public object Get(string key)
        {
            return mData[key];
        }

        public object GetObj(object key)
        {
            return mData[key];
        }

        public string GetString(string key)
        {
            object value = mData[key];
            return value == null ? null : value.ToString();
        }

        public ICollection Keys()
        {
            return mData.Keys;
        }

        public int Size()
        {
            return mData.Count;
        }

        public Hashtable GetHashtable()
        {
            return mData;
        }
    }
}
