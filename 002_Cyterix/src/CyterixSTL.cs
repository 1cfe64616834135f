/**
 * 
 * 因为 Unity 是用mono 来实现的，是.net的一个实现版本。所以，对c#的stl支持不够。很多库都没有实现。
 * 为了弥补部分缺失的功能，添加YeckSTL类库。
 * 包括了  ArrayList  MultiHashtable  等类库。
 * 
 **/
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

    namespace CyterixSTL
    {

        /// <summary>
        /// 二元组
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="U"></typeparam>
        public class Pair<T, U>
        {
            /// <summary>
            /// Backing fields for First and Second; the parameterless constructor leaves them at
            /// default(T) and default(U), e.g. null for reference types and 0 for int.
            /// </summary>
            private T mFirst;
            private U mSecond;
            public Pair()
            {

            }
            /// <summary>
            /// Assigns through the public properties rather than the fields; the result is the same
            /// because the setters only store the value.
            /// </summary>
            public Pair(T first, U second)
            {
                this.First = first;
                this.Second = second;
            }
            public T First
            {
                get
                {
                    return mFirst;
                }
                set
                {
                    mFirst = value;
                }
            }
            public U Second
            {
                get
                {
                    return mSecond;
                }
                set
                {
                    mSecond = value;
                }
            }
        }

        /// <summary>
        /// List 对应 c# 中的 list 这个主要是多了一个 删除列表、新增列表的时候调用的回调函数 OnListItemChanged。
        /// 我们要做成什么效果，就直接在回调函数里搞就行了。这个回调函数主要是视图相关的。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public class List<T> : System.Collections.Generic.List<T>
        {
            /// <summary>
            /// The callback receives the list itself, so a handler can read the new contents
            /// directly. It runs after the base operation has finished.
            /// </summary>
            public delegate void OnListItemChangedFunPtr(CyterixSTL.List<T> list);
            /// <summary>
            /// Public field, null by default, so every mutator checks it before invoking it.
            /// Assigning with = replaces any earlier handler, while += chains handlers.
            /// </summary>
            public CyterixSTL.List<T>.OnListItemChangedFunPtr OnListItemChanged;
            public List()
            { }
            public List(IEnumerable<T> collection)
                : base(collection)
            {

            }
            /// <summary>
            /// 返回当前列表的一个快照，遍历时可以安全地修改原列表
            /// </summary>
            public IEnumerable<T> CloneList
            {
                // This is an iterator, so ToArray runs on the first MoveNext, not when the
                // property is read. From then on, adding or removing items on the list does not
                // break the loop, because the loop walks the copied array.
                get
                {
                    foreach (var v in this.ToArray()) yield return v;
                }
            }

            public List<T> Clone()
            {
                // Shallow copy: the elements are shared, but OnListItemChanged is not copied, so
                // the clone starts with no callback.
                return new List<T>(this);
            }
            /// <summary>
            /// These methods hide the base List&lt;T&gt; members with new instead of overriding
            /// them. The callback therefore fires only when the call is made through a
            /// CyterixSTL.List reference, not through a System.Collections.Generic.List&lt;T&gt; or
            /// interface reference.
            /// </summary>
            public new void Add(T item)
            {
                base.Add(item);

                if (OnListItemChanged != null)
                {
                    OnListItemChanged(this);
                }
            }
            public new void AddRange(IEnumerable<T> collection)
            {
                // The callback fires once for the whole range, not once per element, and it fires
                // even when the collection is empty.
                base.AddRange(collection);
                if (OnListItemChanged != null)
                {
                    OnListItemChanged(this);
                }
            }
            public new void Clear()
            {
                base.Clear();
                if (OnListItemChanged != null)
                {
                    OnListItemChanged(this);
                }
            }
            /// <summary>
            /// The callback fires whether or not an item was actually removed, so a handler cannot
            /// rely on ret being true.
            /// </summary>
            public new bool Remove(T item)
            {
                bool ret = base.Remove(item);
                if (OnListItemChanged != null)
                {
                    OnListItemChanged(this);
                }
                return ret;
            }
            public new int RemoveAll(Predicate<T> match)
            {
                // Returns the number of removed items, and notifies even when that number is 0.
                int ret = base.RemoveAll(match);
                if (OnListItemChanged != null)
                {
                    OnListItemChanged(this);
                }
                return ret;
            }
            public new void RemoveAt(int index)
            {
                // If the index is out of range, base.RemoveAt throws before the callback line is
                // reached, so no notification is sent for a failed removal.
                base.RemoveAt(index);
                if (OnListItemChanged != null)
                {
                    OnListItemChanged(this);
                }
            }
            public new void RemoveRange(int index, int count)
            {
                base.RemoveRange(index, count);
                if (OnListItemChanged != null)
                {
                    OnListItemChanged(this);
                }
            }

            /// <summary>
            /// 拷贝一个新的YeckSTL.List  此函数不改变this列表，拷贝一个新的对象
            /// </summary>
            /// <param name="index"></param>
            /// <param name="count"></param>
            /// <returns></returns>
            public List<T> GetRange(int index, int count)
            {
                // The result is built with Add on a new list whose callback is null, so no
                // notifications fire. The base GetRange throws on an invalid index/count before
                // anything is added. Example: [a,b,c,d].GetRange(1,2) gives a new CyterixSTL.List
                // [b,c].
                List<T> ret = new List<T>();
                foreach (T v in base.GetRange(index, count))
                {
                    ret.Add(v);
                }
                return ret;
            }
        }

        /// <summary>
        /// dictionary
        /// </summary>
        /// <typeparam name="TKey"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        public class Dictionary<TKey, TValue> : System.Collections.Generic.Dictionary<TKey, TValue>
        {
            public Dictionary()
            { }
            /// <summary>
            /// Copies the entries into the base dictionary only; this constructor never calls the
            /// Add overload below, so nothing is placed in mKeyList.
            /// </summary>
            public Dictionary(IDictionary<TKey, TValue> dictionary)
                : base(dictionary)
            { }
            /// <summary>
            /// Records keys in the order they were added, or at the position requested in Add. Only
            /// Add, Remove and Clear declared in this class keep it in step with the base
            /// dictionary.
            /// </summary>
            private CyterixSTL.List<TKey> mKeyList = new List<TKey>();
            public new void Clear()
            {
                base.Clear();
                mKeyList.Clear();
            }
            /// <summary>
            /// 添加 dictionary 这个map 在U3d 中很常用
            /// </summary>
            /// <param name="key"></param>
            /// <param name="value"></param>
            /// <param name="index">index 为插入的位置 默认为-1 表示插入尾部</param>
            public void Add(TKey key, TValue value, int index = -1)
            {
                // base.Add runs first, so a duplicate key throws before mKeyList is touched, and
                // the list never holds a key twice through this path.
                base.Add(key, value);
                // An out-of-range index, including the default -1, appends. Example: with keys
                // [a,b,c], index 1 gives [a,key,b,c]; index 3 or -1 gives [a,b,c,key].
                if (index >= 0 && index < mKeyList.Count)
                {
                    mKeyList.Insert(index, key);
                }
                else
                {
                    mKeyList.Add(key);
                }
            }
            /// <summary>
            /// Hides the base Remove, so the key list is updated only when the call goes through a
            /// CyterixSTL.Dictionary reference. The bool result comes from the base dictionary.
            /// Removing a missing key from mKeyList simply does nothing.
            /// </summary>
            public new bool Remove(TKey key)
            {
                mKeyList.Remove(key);
                return base.Remove(key);
            }
            /// <summary>
            /// 返回 dictionary 的key 的列表，按添加的顺序
            /// </summary>
            public CyterixSTL.List<TKey> SortedKey
            {
                get
                {
                    // Returns the live internal list, not a copy, so a caller that adds to or
                    // removes from it changes the recorded order. Despite the name, it is not
                    // sorted; it keeps insertion or requested position order.
                    return mKeyList;
                }
            }
        }

        /// <summary>
        /// MultiMap
        /// </summary>
        /// <typeparam name="TKey"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        public class MultiMap<TKey, TValue>
        {
            /// <summary>
            /// contain key
            /// </summary>
            /// <param name="key"></param>
            /// <returns></returns>
            public bool ContainsKey(TKey key)
            {
                // True even when the key's value list is empty, for example after AddKey or after
                // its last value was removed.
                return mMultiMap.ContainsKey(key);
            }
            /// <summary>
            /// contain key value
            /// </summary>
            /// <param name="key"></param>
            /// <param name="value"></param>
            /// <returns></returns>
            public bool Contains(TKey key, TValue value)
            {
                if (mMultiMap.ContainsKey(key) == false)
                {
                    return false;
                }
                // Uses the List<T> Contains of the value list, which compares with the default
                // equality comparer.
                return mMultiMap[key].Contains(value);
            }
            /// <summary>
            /// add key
            /// </summary>
            /// <param name="key"></param>
            public void AddKey(TKey key)
            {
                // Registers a key with an empty value list. The key then counts in KeyCount, adds
                // 0 to Count, and appears in Keys and FindKey scans.
                if (mMultiMap.ContainsKey(key) == false)
                {
                    List<TValue> valuelist = new List<TValue>();
                    mMultiMap.Add(key, valuelist);
                }
            }

            /// <summary>
            /// add key value
            /// </summary>
            /// <param name="key"></param>
            /// <param name="value"></param>
            public void Add(TKey key, TValue value)
            {
                // if there exists key in MultiMap
                List<TValue> valuelist;
                // TryGetValue needs only one lookup to either reach the existing list or learn
                // that the key is new. Duplicate values under one key are kept, so Add(k,1) twice
                // gives k:[1,1].
                if (mMultiMap.TryGetValue(key, out valuelist))
                {
                    valuelist.Add(value);
                }
                // else the key is not exist
                else
                {
                    //  create new Value list
                    valuelist = new List<TValue>();
                    //  add value
                    valuelist.Add(value);
                    //  add (key, valuelist) to MultiMap
                    mMultiMap.Add(key, valuelist);
                }
            }

            /// <summary>
            /// add key value
            /// </summary>
            /// <param name="key"></param>
            /// <param name="value"></param>
            public void Add(TKey key, IEnumerable<TValue> value)
            {
                // if there exists key in MultiMap
                List<TValue> valuelist;
                // The incoming values are appended in enumeration order. An empty sequence still
                // creates the key with an empty list.
                if (mMultiMap.TryGetValue(key, out valuelist))
                {
                    valuelist.AddRange(value);
                }
                // else the key is not exist
                else
                {
                    //  create new Value list
                    valuelist = new List<TValue>();
                    //  add value
                    valuelist.AddRange(value);
                    //  add (key, valuelist) to MultiMap
                    mMultiMap.Add(key, valuelist);
                }
            }

            /// <summary>
            /// remove key
            /// </summary>
            /// <param name="key"></param>
            public void Remove(TKey key)
            {
                // Drops the key together with all of its values. Because mMultiMap is declared as
                // CyterixSTL.Dictionary, this call uses its Remove, which also takes the key out
                // of its key list.
                if (mMultiMap.ContainsKey(key))
                {
                    mMultiMap.Remove(key);
                }
            }
            /// <summary>
            /// remove key value
            /// </summary>
            /// <param name="key"></param>
            /// <param name="value"></param>
            public void Remove(TKey key, TValue value)
            {
                // Removes only the first equal value, so k:[1,2,1] becomes k:[2,1]. The key stays
                // present even when its list becomes empty.
                if (mMultiMap.ContainsKey(key) && mMultiMap[key].Contains(value))
                {
                    mMultiMap[key].Remove(value);
                }
            }

            /// <summary>
            /// remove key value at valuematch[index]
            /// </summary>
            /// <param name="key"></param>
            /// <param name="index"></param>
            public void RemoveAt(TKey key, int index)
            {
                // A missing key is ignored, but an index outside the key's list makes
                // List.RemoveAt throw ArgumentOutOfRangeException.
                if (mMultiMap.ContainsKey(key))
                {
                    mMultiMap[key].RemoveAt(index);
                }
            }

            /// <summary>
            /// clear Multimap table
            /// </summary>
            public void Clear()
            {
                mMultiMap.Clear();
            }
            /// <summary>
            /// return the count of all values
            /// </summary>
            public int Count
            {
                // Sums the value lists through the public indexer. Example: a:[1,2], b:[], c:[5]
                // gives 3, while KeyCount gives 3 as well because the empty key still counts.
                get
                {
                    int num = 0;
                    foreach (TKey key in this.Keys)
                    {
                        num += this[key].Count;
                    }
                    return num;
                }
            }
            /// <summary>
            /// return the count of all keys
            /// </summary>
            public int KeyCount
            {
                get
                {
                    return mMultiMap.Count;
                }
            }
            /// <summary>
            /// return all keys
            /// </summary>
            public System.Collections.Generic.IEnumerable<TKey> Keys
            {
                get
                {
                    // This is the base dictionary's key collection, so its order is the
                    // dictionary's own order and not the recorded key list. Changing the map while
                    // enumerating it throws an InvalidOperationException.
                    return mMultiMap.Keys;
                }
            }

            /// <summary>
            /// Non-generic: each element is the CyterixSTL.List&lt;TValue&gt; stored for one key,
            /// not the individual values, so callers must cast.
            /// </summary>
            public IEnumerable Values
            {
                get
                {
                    return mMultiMap.Values;
                }
            }

            /// <summary>
            /// get Value list by key
            /// </summary>
            /// <param name="key"></param>
            /// <returns></returns>
            public List<TValue> this[TKey key]
            {
                get
                {
                    List<TValue> value;
                    // When the key exists, the live stored list is returned, so changes to it
                    // change the map.
                    if (mMultiMap.TryGetValue(key, out value))
                    {
                        return value;
                    }
                    else
                    {
                        // For a missing key, a fresh empty list is returned and not stored, so
                        // adding to it does not create the key in the map.
                        return new List<TValue>();
                    }
                }
            }

            /// <summary>
            /// find first key by value 
            /// </summary>
            /// <param name="value"></param>
            /// <returns></returns>
            public TKey FindKey(TValue value)
            {
                // Linear scan over keys and their lists. The first match in the dictionary's
                // enumeration order wins when a value sits under several keys.
                foreach (TKey key in mMultiMap.Keys)
                {
                    if (mMultiMap[key].Contains(value))
                    {
                        return key;
                    }
                }
                // Returned when no list holds the value; for int keys this is 0, which cannot be
                // told apart from a real key 0.
                return default(TKey);
            }
            public bool TryGetValue(TKey key, out List<TValue> value)
            {
                // Hands out the stored list itself on success, or null with false when the key is
                // absent.
                return mMultiMap.TryGetValue(key, out value);
            }//获得一个key对应的Value列表

            public bool TryGetValue(TKey key, int idx, out TValue value)  //获得key对应的一个具体的ID的Value
            {
                value = default(TValue);
                List<TValue> valuelist;
                if (mMultiMap.TryGetValue(key, out valuelist))
                {
                    // An index at or past the end gives false with value left at default(TValue),
                    // instead of throwing. Example: k:[7,8] with idx 2 returns false, and idx 1
                    // gives 8.
                    if (idx >= valuelist.Count)
                    {
                        return false;
                    }
                    value = valuelist[idx];
                    return true;
                }
                return false;
            }
            /// <summary>
            /// Dictionary<TKey, List<TValue>> 的含义是一个Key对应着一个List队列
            /// </summary>
            private CyterixSTL.Dictionary<TKey, List<TValue>> mMultiMap = new Dictionary<TKey, List<TValue>>();
        }

        /// <summary>
        /// Hashtable 对c# 的哈希表的扩展， 主要是对add 、Remove函数的处理，记录key的添加顺序
        /// </summary>
        public class Hashtable : System.Collections.Hashtable
        {
            public bool TryGetValue(object key, out object value)
            {
                // Two lookups, ContainsKey and then the indexer. A key stored with a null value
                // still returns true with value null, which a plain indexer read cannot tell apart
                // from a missing key.
                if (base.ContainsKey(key) == true)
                {
                    value = base[key];
                    return true;
                }
                else
                {
                    value = null;
                    return false;
                }
            }
            /// <summary>
            /// Holds keys in the order Add was called. Only Add, Remove and Clear update it; these
            /// are overrides, so they run even through a System.Collections.Hashtable reference.
            /// </summary>
            private CyterixSTL.ArrayList mKeyList = new ArrayList();
            public override void Clear()
            {
                base.Clear();
                mKeyList.Clear();
            }
            public override void Add(object key, object value)
            {
                // base.Add runs first, so a duplicate key throws before it is recorded a second
                // time.
                base.Add(key, value);
                mKeyList.Add(key);
            }
            public override void Remove(object key)
            {
                // Removing a missing key is a no-op in both collections. ArrayList.Remove uses
                // Equals and removes only the first match.
                base.Remove(key);
                mKeyList.Remove(key);
            }
            /// <summary>
            /// 返回 key 数组，用户按照key序列进行顺序循环遍历
            /// </summary>
            public CyterixSTL.ArrayList SortedKey
            {
                get
                {
                    // Live internal list in insertion order, not sorted and not a copy; changes
                    // made to it by a caller change this order.
                    return mKeyList;
                }
            }
        }

        /// <summary>
        /// 
        /// this is ArrayList
        /// 
        /// </summary>
        public class ArrayList : System.Collections.ArrayList
        {
            public ArrayList()
            { }
            public ArrayList(System.Collections.ICollection c)
                : base(c)
            { }

            /// <summary>
            /// Predicate for Find and FindAll; it receives each element as object.
            /// </summary>
            public delegate bool FunPtr(object v);
            public object Find(CyterixSTL.ArrayList.FunPtr funPtr)
            {
                // Scans by index from the front and returns the first element for which funPtr is
                // true.
                for (int index = 0; index < this.Count; index++)
                {
                    if (funPtr(this[index]) == true)
                    {
                        return this[index];
                    }
                }
                // Returned when nothing matches. A matching null element also yields null, so the
                // two cases look the same.
                return null;
            }

            public CyterixSTL.ArrayList FindAll(CyterixSTL.ArrayList.FunPtr funPtr)
            {
                // Matches are collected into a new list in original order; an empty list, not
                // null, means there were no matches.
                CyterixSTL.ArrayList templist = new CyterixSTL.ArrayList();
                for (int index = 0; index < this.Count; index++)
                {
                    if (funPtr(this[index]) == true)
                    {
                        templist.Add(this[index]);
                    }
                }
                return templist;
            }
            public delegate object OnConvertFunPtr(string s);
            public static CyterixSTL.ArrayList Parse(string s, CyterixSTL.ArrayList.OnConvertFunPtr OnConvert)
            {
                // Comma is the default separator.
                return Parse(s, ',', OnConvert);
            }
            public static CyterixSTL.ArrayList Parse(string s, char step, CyterixSTL.ArrayList.OnConvertFunPtr OnConvert)
            {
                CyterixSTL.ArrayList list = new CyterixSTL.ArrayList();
                // Example: "1,,2," split on ',' gives ["1","","2",""]. The empty pieces are
                // skipped below, so two items remain. Spaces are not trimmed, so "1, 2" keeps "
                // 2".
                string[] sl = s.Split(step);
                foreach (string v in sl)
                {
                    if (v == "") continue;
                    object obj = v;
                    if (OnConvert != null)
                    {
                        // Without a converter, each piece is stored as its string. With one,
                        // whatever OnConvert returns is stored, including null.
                        obj = OnConvert(v);
                    }
                    list.Add(obj);
                }
                return list;
            }
            public static bool IsNullOrEmpty(System.Collections.ICollection list)
            {
                // The null check comes first, so a null list never reaches the Count read.
                return list == null || list.Count == 0;
            }
            public override object Clone()
            {
                // This is a shallow copy typed as CyterixSTL.ArrayList, so the result can be cast
                // back to this class.
                CyterixSTL.ArrayList list = new ArrayList();
                list.AddRange(this);
                return list;
            }
        }
        /// <summary>
        /// MultiHashtable
        /// 简单的,Hashtable就是一个key对应着单个value,MultiHashtable就是一个key需要对应多个value的高级结构.
        /// </summary>
        public class MultiHashtable
        {
            public bool ContainsKey(object key)
            {
                // True for a key added by AddKey even though its value list is empty.
                return mMultiHashtable.ContainsKey(key);
            }
            public bool Contains(object key, object value)
            {
                if (!mMultiHashtable.Contains(key))
                {
                    return false;
                }
                // Every value stored in mMultiHashtable is created here as a CyterixSTL.ArrayList,
                // so the as cast yields the list. Contains compares with Equals.
                return (mMultiHashtable[key] as CyterixSTL.ArrayList).Contains(value);
            }
            /// <summary>
            /// add key
            /// </summary>
            /// <param name="key"></param>
            public void AddKey(object key)
            {
                // Creates an empty value list for the key so that it shows in Keys, KeyCount and
                // SortedKey before any value exists.
                if (mMultiHashtable.ContainsKey(key) == false)
                {
                    CyterixSTL.ArrayList valuelist = new CyterixSTL.ArrayList();
                    mMultiHashtable.Add(key, valuelist);
                }
            }
            /// <summary>
            /// add key value
            /// </summary>
            /// <param name="key"></param>
            /// <param name="value"></param>
            public void Add(object key, object value)
            {
                // Duplicate values under one key are kept. A new key goes through
                // CyterixSTL.Hashtable.Add, which also records it in SortedKey.
                if (mMultiHashtable.ContainsKey(key))
                {
                    (mMultiHashtable[key] as CyterixSTL.ArrayList).Add(value);
                }
                else
                {
                    CyterixSTL.ArrayList valuelist = new CyterixSTL.ArrayList();
                    valuelist.Add(value);
                    mMultiHashtable.Add(key, valuelist);
                }
            }
            /// <summary>
            /// remove key
            /// </summary>
            /// <param name="key"></param>
            public void Remove(object key)
            {
                // Drops the key with all of its values. The overridden Remove also takes it out of
                // SortedKey.
                if (mMultiHashtable.ContainsKey(key))
                {
                    mMultiHashtable.Remove(key);
                }
            }
            /// <summary>
            /// remove key value
            /// </summary>
            /// <param name="key"></param>
            /// <param name="value"></param>
            public void Remove(object key, object value)
            {
                // Removes only the first equal value. The key and its possibly empty list remain.
                if (mMultiHashtable.ContainsKey(key) && (mMultiHashtable[key] as CyterixSTL.ArrayList).Contains(value))
                {
                    (mMultiHashtable[key] as CyterixSTL.ArrayList).Remove(value);
                }
            }
            /// <summary>
            /// remove key value at valuematch[tableindex]
            /// </summary>
            /// <param name="key"></param>
            /// <param name="index"></param>
            public void RemoveAt(object key, int index)
            {
                // A missing key is ignored, but a bad index makes ArrayList.RemoveAt throw
                // ArgumentOutOfRangeException.
                if (mMultiHashtable.ContainsKey(key))
                {
                    (mMultiHashtable[key] as CyterixSTL.ArrayList).RemoveAt(index);
                }
            }
            /// <summary>
            /// clear multiTable
            /// </summary>
            public void Clear()
            {
                mMultiHashtable.Clear();
            }
            /// <summary>
            /// return the count of all values
            /// </summary>
            public int Count
            {
                get
                {
                    // Adds up every key's list length through the indexer. Example: a:[x,y] and
                    // b:[] gives 2, while KeyCount is 2.
                    int num = 0;
                    foreach (object key in this.Keys)
                    {
                        num += this[key].Count;
                    }
                    return num;
                }
            }
            /// <summary>
            /// return the count of all keys
            /// </summary>
            public int KeyCount
            {
                get
                {
                    return mMultiHashtable.Count;
                }
            }
            /// <summary>
            /// return all keys
            /// </summary>
            public System.Collections.IEnumerable Keys
            {
                get
                {
                    // Enumerates in hash table order, which is unordered; use SortedKey for
                    // insertion order.
                    return mMultiHashtable.Keys;
                }
            }
            public CyterixSTL.ArrayList SortedKey
            {
                get
                {
                    // This gives insertion order only because mMultiHashtable is a
                    // CyterixSTL.Hashtable whose Add records the key. It is the live list.
                    return mMultiHashtable.SortedKey;
                }
            }

            /// <summary>
            /// get value list by key
            /// </summary>
            /// <param name="key"></param>
            /// <returns></returns>
            public CyterixSTL.ArrayList this[object key]
            {
                get
                {
                    // The existing list is returned live. For a missing key, a new empty list is
                    // returned but not stored, so adding to it does not create the key.
                    if (mMultiHashtable.ContainsKey(key))
                    {
                        return mMultiHashtable[key] as CyterixSTL.ArrayList;
                    }
                    return new CyterixSTL.ArrayList();
                }
            }

            /// <summary>
            /// find first key by value 
            /// </summary>
            /// <param name="value"></param>
            /// <returns></returns>
            public object FindKey(object value)
            {
                // Linear scan in hash table order, returning the first key whose list contains the
                // value, or null when none does.
                foreach (object key in mMultiHashtable.Keys)
                {
                    if ((mMultiHashtable[key] as CyterixSTL.ArrayList).Contains(value))
                    {
                        return key;
                    }
                }
                return null;
            }
            /// <summary>
            /// Declared as CyterixSTL.Hashtable so that Add, Remove and Clear also maintain the
            /// insertion-ordered key list that SortedKey exposes.
            /// </summary>
            private CyterixSTL.Hashtable mMultiHashtable = new Hashtable();

        }


    }
