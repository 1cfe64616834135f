using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// String and enum conversions shared by the framework and the game.
///
/// Custom enums: the game declares Custom{Name} (CustomSceneConfig, CustomMessageType,
/// CustomSFSXtType, CustomAssetBundleType, CustomUnityLayerConfig) beside the framework's {Name}.
/// One rule maps a custom member to a framework value: a framework member of the same name is that
/// value; any other custom member n is the framework's highest value + 1 + n. The way back gives a
/// framework member's own name, or the custom name stored past that offset, so scene names and
/// server commands are the game's own names.
/// </summary>
public static class CyterixConvert
{
    public const int ZERO = 0;
    public const int ONE = 1;
    public const float Float_ZERO = 0.0f;

    private static string mDateFormat = "yyyy-MM-dd";
    private static string mTimeFormat = "HH:mm:ss";

    [AttributeUsage(AttributeTargets.Field)]
    public class Description : Attribute
    {
        private string mText;
        public Description(string text)
        {
            mText = text;
        }

        public string Text
        {
            get { return mText; }
        }
    }

    #region Enum
    /// <summary>
    /// The text of the member's Description attribute; string.Empty when it has none.
    /// </summary>
    public static string GetDescription(Enum value)
    {
        FieldInfo field = value.GetType().GetField(value.ToString());
        if (field == null)
            return string.Empty;

        Description[] attrs = (Description[])field.GetCustomAttributes(typeof(Description), false);
        return attrs.Length > 0 ? attrs[0].Text : string.Empty;
    }

    public static T ConvertCustomEnum<T>(this Enum value) where T : struct, Enum
    {
        if (value is T)
            return (T)(object)value;

        string name = value.ToString();
        if (Enum.IsDefined(typeof(T), name))
            return (T)Enum.Parse(typeof(T), name);

        return (T)Enum.ToObject(typeof(T), GetCustomOffset(typeof(T)) + Convert.ToInt64(value));
    }

    public static Cyterix.MessageType ConvertMessageType(this Enum value)
    {
        return ConvertCustomEnum<Cyterix.MessageType>(value);
    }

    /// <summary>
    /// The name a framework value stands for; string.Empty when neither T nor its custom enum
    /// declares it.
    /// </summary>
    public static string GetCustomEnumString<T>(this T value) where T : struct, Enum
    {
        string name = GetFirstName(typeof(T), value);
        if (name != null)
            return name;

        Type customType = GetCustomEnumType(typeof(T));
        if (customType == null)
            return string.Empty;

        name = GetFirstName(customType, Enum.ToObject(customType, Convert.ToInt64(value) - GetCustomOffset(typeof(T))));
        return name ?? string.Empty;
    }

    /// <summary>
    /// The first member declared with value, so an alias added later never renames it; null when
    /// none is.
    /// </summary>
    private static string GetFirstName(Type enumType, object value)
    {
        foreach (FieldInfo field in enumType.GetFields(BindingFlags.Public | BindingFlags.Static))
        {
            if (field.GetValue(null).Equals(value))
                return field.Name;
        }
        return null;
    }

    private static long GetCustomOffset(Type enumType)
    {
        long max = -1;
        foreach (object v in Enum.GetValues(enumType))
        {
            max = Math.Max(max, Convert.ToInt64(v));
        }
        return max + 1;
    }

    private static Type GetCustomEnumType(Type enumType)
    {
        return Type.GetType("Custom" + enumType.Name);
    }

    /// <summary>
    /// The enum member named value, or null when value names none.
    /// </summary>
    public static object ToEnum(Type type, string value)
    {
        if (string.IsNullOrEmpty(value))
            return null;

        object result;
        if (Enum.TryParse(type, value.Trim(), out result))
            return result;
        return null;
    }

    public static Enum[] ToEnumArray(Type type, string value)
    {
        string[] values = ToStringArray(value, ',');
        if (values == null)
            return null;

        List<Enum> list = new List<Enum>();
        foreach (string v in values)
        {
            object e = ToEnum(type, v);
            if (e != null)
                list.Add((Enum)e);
        }
        return list.ToArray();
    }
    #endregion

    #region Number
    public static int ToInt(this string value)
    {
        int result;
        int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
        return result;
    }

    public static int ToInt(bool value)
    {
        return value ? ONE : ZERO;
    }

    public static float ToFloat(string value)
    {
        float result;
        float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
        return result;
    }

    public static bool ToBool(string value)
    {
        if (string.IsNullOrEmpty(value))
            return false;

        bool result;
        if (bool.TryParse(value.Trim(), out result))
            return result;
        return ToInt(value.Trim()) != ZERO;
    }

    public static bool ToBool(int value)
    {
        return value != ZERO;
    }
    #endregion

    #region Array
    /// <summary>
    /// Null for a null or empty string.
    /// </summary>
    public static string[] ToStringArray(this string value, char separator = ';')
    {
        if (string.IsNullOrEmpty(value))
            return null;
        return value.Split(separator);
    }

    public static int[] ToIntArray(this string value, char separator = ',')
    {
        string[] values = ToStringArray(value, separator);
        if (values == null)
            return null;

        int[] result = new int[values.Length];
        for (int i = 0; i < values.Length; i++)
        {
            result[i] = ToInt(values[i].Trim());
        }
        return result;
    }

    public static float[] ToFloatArray(this string value, char separator = ',')
    {
        string[] values = ToStringArray(value, separator);
        if (values == null)
            return null;

        float[] result = new float[values.Length];
        for (int i = 0; i < values.Length; i++)
        {
            result[i] = ToFloat(values[i].Trim());
        }
        return result;
    }
    #endregion

    #region Unity
    /// <summary>
    /// "x,y", with or without brackets.
    /// </summary>
    public static Vector2 ToVector2(string value)
    {
        float[] v = ToFloatArray(value.Trim('(', ')', ' '), ',');
        return new Vector2(v[0], v[1]);
    }

    public static Vector3 ToVector3(string value)
    {
        float[] v = ToFloatArray(value.Trim('(', ')', ' '), ',');
        return new Vector3(v[0], v[1], v.Length > 2 ? v[2] : Float_ZERO);
    }

    /// <summary>
    /// "r,g,b[,a]" in 0..1.
    /// </summary>
    public static Color ToColor(string value)
    {
        float[] v = ToFloatArray(value.Trim('(', ')', ' '), ',');
        return new Color(v[0], v[1], v[2], v.Length > 3 ? v[3] : 1.0f);
    }

    /// <summary>
    /// "x,y,width,height".
    /// </summary>
    public static Rect ToRect(string value)
    {
        float[] v = ToFloatArray(value.Trim('(', ')', ' '), ',');
        return new Rect(v[0], v[1], v[2], v[3]);
    }
    #endregion

    #region Date
    public static void SetDateTimeStringFormat(string dateFormat, string timeFormat)
    {
        mDateFormat = dateFormat;
        mTimeFormat = timeFormat;
    }

    public static DateTime ToDateTime(string value)
    {
        DateTime result;
        string[] formats = { mDateFormat + " " + mTimeFormat, mDateFormat };
        if (DateTime.TryParseExact(value, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
            return result;
        return DateTime.Parse(value, CultureInfo.InvariantCulture);
    }
    #endregion

    #region Reflection
    /// <summary>
    /// A type whose value a message carries as its text (CyterixMessageObject): .NET's primitives, enums,
    /// strings, decimals, dates, and the framework's Integer (a private int and its ToString).
    /// </summary>
    public static bool IsPrimitive(Type type)
    {
        return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(Integer);
    }

    /// <summary>
    /// A type by its name: full name, a System type's short name, or a type of this game.
    /// </summary>
    public static Type GetType(string typeName)
    {
        Type t = Type.GetType(typeName);
        if (t == null)
            t = Type.GetType("System." + typeName);
        if (t == null)
            t = typeof(CyterixConvert).Assembly.GetType(typeName);
        return t;
    }

    /// <summary>
    /// Parses value into a value of type: the one string-to-field parser behind tables, layouts
    /// and messages.
    /// </summary>
    public static object ToProperty(Type type, string value)
    {
        if (type == typeof(string))
            return value;
        if (type.IsEnum)
            return ToEnum(type, value);
        if (type == typeof(bool))
            return ToBool(value);
        if (type == typeof(int))
            return ToInt(value);
        if (type == typeof(float))
            return ToFloat(value);
        if (type == typeof(DateTime))
            return ToDateTime(value);
        if (type == typeof(Vector2))
            return ToVector2(value);
        if (type == typeof(Vector3))
            return ToVector3(value);
        if (type == typeof(Color))
            return ToColor(value);
        if (type == typeof(Rect))
            return ToRect(value);
        if (type.IsArray)
        {
            string[] values = ToStringArray(value, ',');
            Array array = Array.CreateInstance(type.GetElementType(), values == null ? 0 : values.Length);
            for (int i = 0; i < array.Length; i++)
            {
                array.SetValue(ToProperty(type.GetElementType(), values[i]), i);
            }
            return array;
        }
        if (type.IsPrimitive || type == typeof(decimal))
        {
            if (string.IsNullOrEmpty(value))
                return Activator.CreateInstance(type);
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
        return value;
    }
    #endregion

    #region String
    public static string StringFormat(string format, params object[] args)
    {
        return string.Format(format, args);
    }

    /// <summary>
    /// Lower-case hex MD5 of the UTF-8 bytes.
    /// </summary>
    public static string Md5Sum(string value)
    {
        using (MD5 md5 = MD5.Create())
        {
            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(value));
            StringBuilder sb = new StringBuilder();
            foreach (byte b in hash)
            {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// Turns the written escapes \n, \r and \t of a text into the characters.
    /// </summary>
    public static void RevertEscape(ref string text)
    {
        if (string.IsNullOrEmpty(text))
            return;
        text = text.Replace("\\n", "\n").Replace("\\r", "\r").Replace("\\t", "\t");
    }

    /// <summary>
    /// Puts suffix before the extension of fileName.
    /// </summary>
    public static string FileNameAddSuffix(string fileName, string suffix)
    {
        int dot = fileName.LastIndexOf('.');
        if (dot < 0 || dot < fileName.LastIndexOf('/'))
            return fileName + suffix;
        return fileName.Substring(0, dot) + suffix + fileName.Substring(dot);
    }
    #endregion
}
