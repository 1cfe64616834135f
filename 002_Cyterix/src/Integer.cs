/*
 * Wraps an int with implicit conversions both ways, addition, subtraction and comparison against
 * plain ints, and equality by value.
 */
using Cyterix;

public class Integer {
	private int mValue;

	public Integer(int v) {
		mValue = v;
	}

	public static int operator +(Integer lhs, int rhs) {
		return lhs.mValue + rhs;
	}

	public static int operator -(Integer lhs, int rhs) {
		return lhs.mValue - rhs;
	}

	public static bool operator == (Integer lhs, int rhs){
		return (lhs.mValue == rhs);
	}

	public static bool operator != (Integer lhs, int rhs){
		return (lhs.mValue != rhs);
	}

	/// <summary>
	/// Each implicit conversion from int creates a new Integer object.
	/// </summary>
	public static implicit operator Integer(int i) {
		return new Integer(i);
	}

	public static implicit operator int(Integer i) {
		return i.mValue;
	}

	public override string ToString(){
		return mValue.ToString();
	}

	public override bool Equals(object obj){
		return (((Integer)obj).mValue == this.mValue);
	}

	public override int GetHashCode(){
		return base.GetHashCode();
	}
}
