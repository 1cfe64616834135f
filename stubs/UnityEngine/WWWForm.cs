// Stand-in for UnityEngine.WWWForm: form fields that WWW posts as application/x-www-form-urlencoded.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly StringBuilder mData = new StringBuilder();

		public void AddField(string fieldName, string value)
		{
			if (mData.Length > 0) mData.Append('&');
			// A null value posts as an empty field in this stub, where Unity's AddField throws.
			mData.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? ""));
		}
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		public Dictionary<string, string> headers { get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
		public byte[] data { get { return Encoding.UTF8.GetBytes(mData.ToString()); } }
	}
}
