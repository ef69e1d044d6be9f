// Stand-in for LitJson (JsonMapper): maps plain classes' public fields to and from JSON through System.Text.Json.
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace LitJson
{
	public static class JsonMapper
	{
		static readonly JsonSerializerOptions s_pOptions = new JsonSerializerOptions
		{
			IncludeFields = true,
			NumberHandling = JsonNumberHandling.AllowReadingFromString,
			Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
		};

		public static T ToObject<T>(string json)
		{
			return JsonSerializer.Deserialize<T>(json, s_pOptions);
		}

		public static string ToJson(object obj)
		{
			return JsonSerializer.Serialize(obj, obj == null ? typeof(object) : obj.GetType(), s_pOptions);
		}
	}
}
