// Stand-in for Unity 4's UnityEngine assets: Resources, TextAsset, Texture, Texture2D, AudioClip.
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly string[] s_exts = { ".txt", ".json", ".png", ".jpg", ".wav", ".mp3", ".ogg" };

		public static Object Load(string path)
		{
			GameObject view = Engine.View(path);
			if (view != null) return view;
			foreach (string ext in s_exts)
			{
				string file = Path.Combine(Engine.ResourcesPath, path + ext);
				if (!File.Exists(file)) continue;
				byte[] bytes = File.ReadAllBytes(file);
				string name = Path.GetFileName(path);
				switch (ext)
				{
					case ".txt":
					case ".json": return new TextAsset(name, bytes);
					case ".png":
					case ".jpg": return Texture2D.FromBytes(name, bytes);
					// An audio file gives a clip holding only a name and no sample data, unlike a
					// Unity AudioClip.
					default: return new AudioClip(name);
				}
			}
			return null;
		}

		public static void UnloadUnusedAssets() { }
	}

	public class TextAsset : Object
	{
		readonly byte[] m_bytes;
		internal TextAsset(string name, byte[] bytes) { this.name = name; m_bytes = bytes; }
		public byte[] bytes { get { return m_bytes; } }
		public string text { get { return WWW.Decode(m_bytes); } }
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		internal static Texture2D FromBytes(string name, byte[] bytes)
		{
			// The texture keeps only the name and the image size that LoadImage reads from the
			// header, and no pixels, whereas Unity's LoadImage decodes the whole image into the
			// texture; a header it cannot read leaves the size at 8 by 8.
			Texture2D t = new Texture2D(8, 8);
			t.name = name;
			t.LoadImage(bytes);
			return t;
		}

		// reads the size from a PNG IHDR or a JPEG SOF header
		internal bool LoadImage(byte[] b)
		{
			if (b == null) return false;
			if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
			{
				width = Int(b, 16, 4);
				height = Int(b, 20, 4);
				return true;
			}
			if (b.Length < 4 || b[0] != 0xFF || b[1] != 0xD8) return false;
			int i = 2;
			while (i + 9 < b.Length && b[i] == 0xFF)
			{
				int marker = b[i + 1];
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
				{
					height = Int(b, i + 5, 2);
					width = Int(b, i + 7, 2);
					return true;
				}
				i += 2 + Int(b, i + 2, 2);
			}
			return false;
		}

		static int Int(byte[] b, int at, int len)
		{
			int v = 0;
			for (int i = 0; i < len; i++) v = (v << 8) | b[at + i];
			return v;
		}
	}

	public class AudioClip : Object
	{
		internal AudioClip(string name) { this.name = name; }
	}
}
