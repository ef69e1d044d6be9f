// Stand-in for the Unity player: the console player of README.md. It runs Engine.Frame() about 30 times a second
// in real time and, between frames, one command a frame read from the input (click, press, tap, key, type, slide,
// gui, wait, screen, quit).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	public static class Player
	{
		const double FramePeriod = 1.0 / 30;
		static Stopwatch s_pClock;
		static double s_dWaitUntil;
		static GameObject s_pPressed;

		public static void Run(TextReader input)
		{
			BlockingCollection<string> commands = new BlockingCollection<string>();
			Thread reader = new Thread(() =>
			{
				string line;
				while ((line = input.ReadLine()) != null) commands.Add(line);
				commands.CompleteAdding();
			});
			reader.IsBackground = true;
			reader.Start();

			s_pClock = Stopwatch.StartNew();
			s_dWaitUntil = 0;
			s_pPressed = null;
			double next = 0;
			while (!Engine.QuitRequested)
			{
				Engine.Frame();
				if (s_pPressed != null)
				{
					Engine.Send(s_pPressed, "OnPress", false);
				}
				s_pPressed = null;

				next += FramePeriod;
				double now = s_pClock.Elapsed.TotalSeconds;
				if (next > now) Thread.Sleep(TimeSpan.FromSeconds(next - now));
				else next = now;

				if (s_pClock.Elapsed.TotalSeconds < s_dWaitUntil) continue;
				string command;
				while (commands.TryTake(out command))
				{
					command = command.Trim();
					if (command == "" || command.StartsWith("#")) continue;
					Console.WriteLine("> " + command);
					if (!execute(command)) return;
					break;
				}
				if (command == null && commands.IsCompleted && s_pPressed == null) return;
			}
		}

		// 1 コマンドを実行する。quit なら false
		static bool execute(string line)
		{
			int sp = line.IndexOf(' ');
			string cmd = sp < 0 ? line : line.Substring(0, sp);
			string rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
			GameObject go;
			try
			{
				switch (cmd)
				{
				case "click":
					if ((go = find(rest)) != null) Engine.Send(go, "OnClick", null);
					break;
				case "press":
					if ((go = find(rest)) != null)
					{
						Engine.Send(go, "OnPress", true);
						s_pPressed = go;
					}
					break;
				case "tap":
					Input.SimulateTap();
					break;
				case "key":
					Input.SimulateKey(Enum.Parse<KeyCode>(rest, true));
					break;
				case "type":
					sp = rest.IndexOf(' ');
					if ((go = find(sp < 0 ? rest : rest.Substring(0, sp))) == null) break;
					UIInput field = go.GetComponent<UIInput>();
					string text = sp < 0 ? "" : rest.Substring(sp + 1);
					if (field == null) Console.WriteLine("no input " + go.name);
					else
					{
						if (field.label != null) field.label.text = text;
						field.value = text;
					}
					break;
				case "slide":
					sp = rest.LastIndexOf(' ');
					if (sp < 0 || (go = find(rest.Substring(0, sp))) == null) break;
					UISlider slider = go.GetComponent<UISlider>();
					if (slider == null) Console.WriteLine("no slider " + go.name);
					else slider.value = float.Parse(rest.Substring(sp + 1), CultureInfo.InvariantCulture);
					break;
				case "gui":
					GUI.SimulateButton(rest.Trim('"'));
					break;
				case "wait":
					s_dWaitUntil = s_pClock.Elapsed.TotalSeconds + double.Parse(rest, CultureInfo.InvariantCulture);
					break;
				case "screen":
					printScreen();
					break;
				case "quit":
					return false;
				default:
					Console.WriteLine("unknown command " + cmd);
					break;
				}
			}
			catch (Exception e)
			{
				Debug.LogError(e is FormatException || e is ArgumentException ? e.Message : (e.InnerException ?? e).ToString());
			}
			return true;
		}

		// その名前の、いちばん新しいアクティブなオブジェクト
		static GameObject find(string name)
		{
			GameObject found = null;
			foreach (GameObject go in Engine.Objects)
			{
				if (go.name == name && go.activeInHierarchy) found = go;
			}
			if (found == null) Console.WriteLine("no object " + name);
			return found;
		}

		static void printScreen()
		{
			List<GameObject> active = new List<GameObject>();
			foreach (GameObject go in Engine.Objects)
			{
				if (go.activeInHierarchy) active.Add(go);
			}
			foreach (GameObject go in active)
			{
				if (go.transform.parent == null) printTree(go, active, 0);
			}
			Console.WriteLine("top: " + (newest(active, "Popup") ?? newest(active, "Page") ?? "none"));
		}

		static string newest(List<GameObject> active, string part)
		{
			for (int i = active.Count - 1; i >= 0; i--)
			{
				string name = active[i].name;
				if (name.Contains(part) && !name.Contains("Controller")) return name;
			}
			return null;
		}

		static void printTree(GameObject go, List<GameObject> active, int depth)
		{
			StringBuilder sb = new StringBuilder(new string(' ', depth * 2)).Append(go.name);
			UILabel label = go.GetComponent<UILabel>();
			if (label != null && label.enabled) sb.Append(" \"").Append((label.text ?? "").Replace("\n", "\\n")).Append('"');
			UITexture tex = go.GetComponent<UITexture>();
			if (tex != null && tex.mainTexture != null) sb.Append(" [tex ").Append(tex.mainTexture.name).Append(']');
			UISlider slider = go.GetComponent<UISlider>();
			if (slider != null) sb.Append(" (value ").Append(slider.value.ToString("0.00", CultureInfo.InvariantCulture)).Append(')');
			Console.WriteLine(sb.ToString());
			foreach (GameObject child in active)
			{
				if (child.transform.parent == go.transform) printTree(child, active, depth + 1);
			}
		}
	}
}
