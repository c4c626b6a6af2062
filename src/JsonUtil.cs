/*
 * Thin JsonFx wrappers; the byte overload decodes UTF-8 and then uses the string overload.
 */
using JsonFx.Json;

public static class JsonUtil {

	public static T FromJson<T>(byte[] bytes)
	{
		string jsonString = System.Text.Encoding.UTF8.GetString(bytes);
		return JsonUtil.FromJson<T>(jsonString);
	}
	
	public static T FromJson<T>(string jsonString)
	{
		return JsonReader.Deserialize<T>(jsonString);
	}
	
	public static string ToJson(object obj)
	{
		return JsonWriter.Serialize(obj);
	}
}
