/*
 * Wraps a SmartFox SFSObject or a LitJson JsonData behind one read interface, so message data is
 * read the same way whichever form arrived. Every getter tries the SFSObject first, then the
 * JsonData, and returns null or 0 when neither is set. Writing and ToSmartfoxRequestObject work
 * only on the SFSObject, which the format constructor creates empty. The wrapping constructor
 * leaves the format field at its default value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SmartFoxClientAPI;
using SmartFoxClientAPI.Data;
using LitJson;

namespace Cyterix
{
    public class NetworkObject
    {
        SFSObject mAoObject = null;
        JsonData mJoObject = null;

        SmartFoxService.MessageFormatType mMessageFormatType;

        /// <summary>
        /// Exact type match: subclasses of either type return false, just as the constructor's
        /// exact GetType checks reject them.
        /// </summary>
        public static bool isNetworkObjectClass( System.Type type )
        {
            if ( type == typeof( SFSObject ) || type == typeof( JsonData ) )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// An unsupported type is only logged, leaving both fields null so every getter returns
        /// null or 0; a null argument throws on GetType.
        /// </summary>
        public NetworkObject( Object no )
        {
            if ( no.GetType() == typeof( SFSObject ) )
            {
                mAoObject = ( SFSObject )no;
            }
            else if ( no.GetType() == typeof( JsonData ) )
            {
                mJoObject = ( JsonData )no;
            }
            else
            {
                CyterixDebug.Log( CyterixDebug.Type.Network, CyterixDebug.Level.Error, "NetworkObject not support this type: " + no.GetType() );
            }
        }

        public NetworkObject( SmartFoxService.MessageFormatType type )
        {
            mAoObject = new SFSObject();
            mMessageFormatType = type;
        }

        /// <summary>
        /// AMF sends the SFSObject itself, JSON sends its hashtable, and any other format yields
        /// null.
        /// </summary>
        public System.Object ToSmartfoxRequestObject()
        {
            if ( mMessageFormatType == SmartFoxService.MessageFormatType.AMF )
            {
                return mAoObject;
            }
            else if ( mMessageFormatType == SmartFoxService.MessageFormatType.JSON )
            {
                return mAoObject.GetHashtable();
            }
            return null;
        }

        public SmartFoxClientAPI.Data.SFSObject ToSFSObject()
        {
            return mAoObject;
        }

        public void Put( System.Object key, System.Object value )
        {
            // Writes are silently dropped when the object wraps JsonData.
            if ( mAoObject != null )
            {
                mAoObject.Put( key, value );
            }
        }

        public void PutDictionary( System.Object key, System.Collections.IDictionary collection )
        {
            if ( mAoObject != null )
            {
                mAoObject.PutDictionary( key, collection );
            }
        }

        public string GetString( string key )
        {
            if ( mAoObject != null )
            {
                return mAoObject.GetString( key );
            }
            else if ( mJoObject != null )
            {
                // Contains is checked first, so a missing key yields null instead of reaching the
                // JsonData indexer.
                JsonData value = ( ( IDictionary )mJoObject ).Contains( key ) ? mJoObject[key] : null;
                if ( value == null )
                {
                    return null;
                }
                else
                {
                    return value.ToString();
                }
            }

            return null;
        }

        public System.Object Get( string key )
        {
            if ( mAoObject != null )
            {
                return mAoObject.Get( key );
            }
            else if ( mJoObject != null )
            {
                JsonData value = ( ( IDictionary )mJoObject ).Contains( key ) ? mJoObject[key] : null;
                if ( value == null )
                {
                    return null;
                }
                else
                {
                    // JsonData values are converted with ToObject here, while GetString above uses
                    // ToString on the same value.
                    return value.ToObject();
                }
            }
            return null;
        }

        public System.Object GetObj( System.Object key )
        {
            if ( mAoObject != null )
            {
                return mAoObject.GetObj( key );
            }
            else if ( mJoObject != null )
            {
                // The JSON path accepts a key of any type by turning it into its string form and
                // going through Get.
                return Get( key.ToString() );
            }

            return null;
        }

        public ICollection Keys()
        {
            if ( mAoObject != null )
            {
                return mAoObject.Keys();
            }
            else if ( mJoObject != null )
            {
                return ((IDictionary)mJoObject).Keys;
            }
            return null;
        }

        public int Size()
        {
            if ( mAoObject != null )
            {
                return mAoObject.Size();
            }
            else if ( mJoObject != null )
            {
                // Counts the JsonData entries; Size returns 0 when nothing is wrapped.
                return mJoObject.Count;
            }
            return 0;
        }
    }
}
