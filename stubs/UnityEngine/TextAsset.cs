// Stand-in for UnityEngine.TextAsset: a text file loaded from Resources/ (text and raw bytes).
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] mBytes;

		public TextAsset() : this(new byte[0]) { }
		internal TextAsset(byte[] bytes) { mBytes = bytes; }
		public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text)) { }

		public string text
		{
			get
			{
				int skip = mBytes.Length >= 3 && mBytes[0] == 0xEF && mBytes[1] == 0xBB && mBytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(mBytes, skip, mBytes.Length - skip);
			}
		}
		public byte[] bytes { get { return mBytes; } }
		public override string ToString() { return text; }
	}
}
