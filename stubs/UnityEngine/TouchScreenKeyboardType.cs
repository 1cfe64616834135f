// Stand-in for UnityEngine.TouchScreenKeyboardType (on-screen keyboard layouts).
namespace UnityEngine
{
	public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }
}
