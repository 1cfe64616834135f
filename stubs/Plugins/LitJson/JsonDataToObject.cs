// Stands in for JsonData.ToObject() of the LitJson copy the project was built with (LitJson 0.19 from NuGet lacks it):
// a scalar gives its value, an object or array gives the JsonData itself (an IDictionary or IList of JsonData).
using LitJson;

public static class JsonDataToObject
{
	public static object ToObject(this JsonData data)
	{
		if (data == null) return null;
		switch (data.GetJsonType())
		{
			case JsonType.String: return (string)data;
			case JsonType.Int: return (int)data;
			case JsonType.Long: return (long)data;
			case JsonType.Double: return (double)data;
			case JsonType.Boolean: return (bool)data;
			case JsonType.None: return null;
			default: return data;
		}
	}
}
