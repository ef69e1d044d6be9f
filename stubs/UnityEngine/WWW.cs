// Stand-in for Unity 4's UnityEngine.WWW and WWWForm: real HTTP GET/POST through one HttpClient, and file:// reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient s_http = new HttpClient(new HttpClientHandler { UseProxy = false });

		readonly string m_url;
		volatile bool m_done;
		string m_error;
		byte[] m_bytes = new byte[0];
		Texture2D m_texture;

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			m_url = url;
			if (url.StartsWith("file://"))
			{
				try { m_bytes = File.ReadAllBytes(url.Substring(7)); }
				catch (Exception e) { m_error = e.Message; }
				m_done = true;
				return;
			}
			Task.Run(() => Fetch(form));
		}

		async Task Fetch(WWWForm form)
		{
			try
			{
				HttpResponseMessage resp;
				if (form == null) resp = await s_http.GetAsync(m_url);
				else
				{
					ByteArrayContent content = new ByteArrayContent(form.data);
					content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
					resp = await s_http.PostAsync(m_url, content);
				}
				using (resp)
				{
					m_bytes = await resp.Content.ReadAsByteArrayAsync();
					if (!resp.IsSuccessStatusCode) m_error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
				}
			}
			catch (Exception e) { m_error = e.GetBaseException().Message; }
			m_done = true;
		}

		public bool isDone { get { return m_done; } }
		public string error { get { return m_error; } }
		public byte[] bytes { get { return m_bytes; } }
		public string text { get { return Decode(m_bytes); } }

		internal static string Decode(byte[] b)
		{
			int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
			return Encoding.UTF8.GetString(b, skip, b.Length - skip);
		}

		string FileName
		{
			get
			{
				string path = m_url;
				int q = path.IndexOf('?');
				if (q >= 0) path = path.Substring(0, q);
				return path.Substring(path.LastIndexOf('/') + 1);
			}
		}

		public Texture2D texture
		{
			get
			{
				if (m_texture == null) m_texture = Texture2D.FromBytes(FileName, m_bytes);
				return m_texture;
			}
		}

		public AudioClip audioClip { get { return new AudioClip(Path.GetFileNameWithoutExtension(FileName)); } }

		/// <summary>
		/// Disposing does nothing here; Unity's Dispose aborts an unfinished download and frees its
		/// data.
		/// </summary>
		public void Dispose() { }
	}

	public class WWWForm
	{
		readonly List<string> m_fields = new List<string>();

		public void AddField(string fieldName, string value)
		{
			m_fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value ?? ""));
		}

		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", m_fields)); } }
	}
}
