/*
 * Binds one named field or property of an object through reflection, public or not and static or
 * instance, so it can be read, written or parsed from text by name.
 */
using UnityEngine;
using System;
using System.Reflection;

public class CyterixProperty {
	
	object obj;
	string name;
	
	Type objType;
	FieldInfo fieldInfo;
	PropertyInfo propertyInfo;
	static BindingFlags bFlags = BindingFlags.Static |
			BindingFlags.NonPublic |
			BindingFlags.Instance |
			BindingFlags.Public;
	bool mIsNull=false;

	public bool IsNull{
		get { return mIsNull; }
	}
	
	/// <summary>
	/// Throws if the name matches neither a field nor a property; a null o fails at GetType.
	/// </summary>
	public CyterixProperty(object o, string n)
	{
		obj = o;
		name = n;
		objType = obj.GetType();
		fieldInfo = objType.GetField( n, bFlags );
		propertyInfo = objType.GetProperty(n, bFlags );
		
		if (fieldInfo==null && propertyInfo==null) {
			mIsNull = true;
			throw new Exception("Property or field '" + n + "' not found on "+obj);
		}
	}

	public Type ValueType(){
		if (mIsNull) {
			return Type.Missing.GetType();
		}
		if( propertyInfo != null )
			return propertyInfo.PropertyType;
		return fieldInfo.FieldType;
	}

	public bool Is( object checkObj )
	{
		// Reference comparison, so a separately boxed value type never matches.
		return obj == checkObj;
	}
	
	public bool Is( object checkObject, string checkName )
	{
		return Is( checkObject ) && checkName == name;
	}
	
	public object Get()
	{
		if (mIsNull) {
			return Missing.Value;
		}
		// A property takes precedence over a field of the same name.
		if( propertyInfo != null )
			return propertyInfo.GetValue( obj, null );
		return fieldInfo.GetValue( obj );
	}
	
	/// <summary>
	/// Set the specified value.
	/// </summary>
	/// <param name="value">Value.</param>
	public void Set( object value )
	{
		if (mIsNull) {
			return;
		}
		// Failures are logged as System errors with the value and its type, then rethrown.
		try
		{
			if( propertyInfo != null )
				propertyInfo.SetValue( obj, value, null );
			else
				fieldInfo.SetValue( obj, value );
		}catch(Exception e)
		{
			CyterixDebug.Log(CyterixDebug.Type.System,CyterixDebug.Level.Error,
			              "Set property or field '"+name+" value "+value.GetType()+" "+value+"' exception: "+e.Message);
			throw e;
		}
	}

	public void Parse(string valueString){
		if (mIsNull) 
		{
			return;
		}
		// CyterixConvert turns the text into the member's declared type before it is assigned.
		object value = CyterixConvert.ToProperty (ValueType(),valueString);
		Set (value);
	}
	
}
