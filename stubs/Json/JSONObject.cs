// Stand-in for JSONObject (Matt Schoen's JSON library for Unity): a settable tree parsed with System.Text.Json.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

public class JSONObject
{
	enum Kind { Null, String, Number, Bool, Object, Array }

	public List<JSONObject> list = new List<JSONObject>();	// array items, or object values in key order
	public List<string> keys = new List<string>();
	Kind m_eKind;
	string m_sText;		// string value, or the number's JSON text
	bool m_bValue;

	/// <summary>
	/// maxDepth, storeExcessLevels and strict are ignored here, while the JSONObject library uses
	/// maxDepth to stop parsing below a given depth.
	/// </summary>
	public JSONObject(string json, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
	{
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(json ?? ""))
			{
				read(doc.RootElement);
			}
		}
		catch (JsonException e)
		{
			UnityEngine.Debug.LogWarning("JSONObject: " + e.Message);
		}
	}

	JSONObject(JsonElement e)
	{
		read(e);
	}

	void read(JsonElement e)
	{
		switch (e.ValueKind)
		{
		case JsonValueKind.Object:
			m_eKind = Kind.Object;
			foreach (JsonProperty p in e.EnumerateObject())
			{
				keys.Add(p.Name);
				list.Add(new JSONObject(p.Value));
			}
			break;
		case JsonValueKind.Array:
			m_eKind = Kind.Array;
			foreach (JsonElement item in e.EnumerateArray()) list.Add(new JSONObject(item));
			break;
		case JsonValueKind.String:
			m_eKind = Kind.String;
			m_sText = e.GetString();
			break;
		case JsonValueKind.Number:
			m_eKind = Kind.Number;
			m_sText = e.GetRawText();
			break;
		case JsonValueKind.True:
		case JsonValueKind.False:
			m_eKind = Kind.Bool;
			m_bValue = e.GetBoolean();
			break;
		}
	}

	// 文字列の値（文字列でなければ null）。代入するとその文字列になる
	public string str
	{
		get { return m_eKind == Kind.String ? m_sText : null; }
		set { m_eKind = Kind.String; m_sText = value; }
	}

	// 数値（数字だけの文字列も読む）
	public float n
	{
		get
		{
			float f;
			return (m_eKind == Kind.Number || m_eKind == Kind.String) && float.TryParse(m_sText, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0f;
		}
	}

	public int Count { get { return list.Count; } }

	public JSONObject this[int index] { get { return list[index]; } }

	public JSONObject this[string key]
	{
		get
		{
			int i = m_eKind == Kind.Object ? keys.IndexOf(key) : -1;
			return i < 0 ? null : list[i];
		}
	}

	public override string ToString()
	{
		using (MemoryStream ms = new MemoryStream())
		{
			using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
			{
				write(w);
			}
			return System.Text.Encoding.UTF8.GetString(ms.ToArray());
		}
	}

	void write(Utf8JsonWriter w)
	{
		switch (m_eKind)
		{
		case Kind.Object:
			w.WriteStartObject();
			for (int i = 0; i < list.Count; i++)
			{
				w.WritePropertyName(keys[i]);
				list[i].write(w);
			}
			w.WriteEndObject();
			break;
		case Kind.Array:
			w.WriteStartArray();
			foreach (JSONObject item in list) item.write(w);
			w.WriteEndArray();
			break;
		case Kind.String:
			if (m_sText == null) w.WriteNullValue(); else w.WriteStringValue(m_sText);
			break;
		case Kind.Number:
			w.WriteRawValue(m_sText);
			break;
		case Kind.Bool:
			w.WriteBooleanValue(m_bValue);
			break;
		default:
			w.WriteNullValue();
			break;
		}
	}
}
