// Stand-in for the Unity engine (time, input, screen, application, prefs, web requests): not Unity itself; the host
// feeds time and touches, settings come from environment variables, and web requests are real HTTP.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		internal static float s_DeltaTime;
		internal static float s_Time;

		public static float deltaTime { get { return s_DeltaTime; } }
		public static float timeScale { get; set; } = 1f;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		TouchPhase m_Phase;
		Vector2 m_Position;

		internal Touch(TouchPhase phase, Vector2 position) { m_Phase = phase; m_Position = position; }

		public TouchPhase phase { get { return m_Phase; } }
		public Vector2 position { get { return m_Position; } }
	}

	public static class Input
	{
		internal static readonly List<Touch> s_Touches = new List<Touch>();

		public static int touchCount { get { return s_Touches.Count; } }
		public static Touch GetTouch(int index) { return s_Touches[index]; }
	}

	public static class Screen
	{
		public static int width { get { return Setting("SCREEN_WIDTH", 1280); } }
		public static int height { get { return Setting("SCREEN_HEIGHT", 720); } }

		static int Setting(string name, int fallback)
		{
			int v;
			return int.TryParse(Environment.GetEnvironmentVariable(name), out v) && v > 0 ? v : fallback;
		}
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish,
		Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown
	}

	public static class Application
	{
		// The language of the device: the SYSTEM_LANGUAGE setting, English when unset.
		public static SystemLanguage systemLanguage
		{
			get
			{
				SystemLanguage l;
				return Enum.TryParse(Environment.GetEnvironmentVariable("SYSTEM_LANGUAGE"), true, out l) ? l : SystemLanguage.English;
			}
		}

		// Takes effect at the end of the frame.
		public static void LoadLevel(int index) { Engine.s_PendingLevel = index; }

		public static AsyncOperation LoadLevelAsync(int index)
		{
			AsyncOperation op = new AsyncOperation();
			Engine.s_PendingLevel = index;
			Engine.s_PendingOperation = op;
			return op;
		}

		public static void Quit()
		{
			Console.WriteLine("Quit");
			PlayerPrefs.Save();
			Host.QuitRequested = true;
		}

		/// <summary>
		/// Only prints the address, unlike Unity, which opens it on the device.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
	}

	public static class SystemInfo
	{
		static string s_Id;

		// Stable on one machine: a hash of its machine id (or its name).
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (s_Id == null) {
					string seed = Environment.MachineName;
					try {
						if (File.Exists("/etc/machine-id"))
							seed = File.ReadAllText("/etc/machine-id").Trim();
					} catch (IOException) {
					}
					byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(seed));
					s_Id = Convert.ToHexString(hash).ToLowerInvariant();
				}
				return s_Id;
			}
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message == null ? "Null" : message.ToString()); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;
		static string s_Path;

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_Values == null)
					Open(Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "player.prefs");
				return s_Values;
			}
		}

		// Host-only: reads the prefs from that file (a missing file is an empty store).
		public static void Open(string path)
		{
			s_Path = path;
			s_Values = new Dictionary<string, object>();
			if (!File.Exists(path))
				return;
			foreach (string line in File.ReadAllLines(path)) {
				string[] p = line.Split('\t');
				if (p.Length < 3)
					continue;
				string key = Unescape(p[1]), value = Unescape(p[2]);
				if (p[0] == "i")
					s_Values[key] = int.Parse(value, CultureInfo.InvariantCulture);
				else if (p[0] == "f")
					s_Values[key] = float.Parse(value, CultureInfo.InvariantCulture);
				else
					s_Values[key] = value;
			}
		}

		// Host-only: every key, sorted.
		public static string[] AllKeys()
		{
			List<string> keys = new List<string>(Values.Keys);
			keys.Sort(StringComparer.Ordinal);
			return keys.ToArray();
		}

		// Host-only: the stored value of a key, whatever its type.
		public static object GetValue(string key)
		{
			object v;
			return Values.TryGetValue(key, out v) ? v : null;
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void SetString(string key, string value) { Values[key] = value ?? string.Empty; }
		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }

		public static string GetString(string key)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is string ? (string)v : string.Empty;
		}

		public static int GetInt(string key)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : 0;
		}

		public static float GetFloat(string key)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is float ? (float)v : 0f;
		}

		/// <summary>
		/// Writes one tab-separated line per key (type letter i, f or s, escaped key, escaped
		/// value) to the file Open read, instead of Unity's platform store; Open parses the same
		/// format back.
		/// </summary>
		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (string key in AllKeys()) {
				object v = s_Values[key];
				string type = v is int ? "i" : v is float ? "f" : "s";
				string text = v is float ? ((float)v).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(v, CultureInfo.InvariantCulture);
				sb.Append(type).Append('\t').Append(Escape(key)).Append('\t').Append(Escape(text)).Append('\n');
			}
			string dir = Path.GetDirectoryName(Path.GetFullPath(s_Path));
			if (!Directory.Exists(dir))
				Directory.CreateDirectory(dir);
			File.WriteAllText(s_Path, sb.ToString());
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++) {
				if (s[i] == '\\' && i + 1 < s.Length) {
					char c = s[++i];
					sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
				} else {
					sb.Append(s[i]);
				}
			}
			return sb.ToString();
		}
	}

	public class WaitForSeconds
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public class AsyncOperation
	{
		internal bool m_IsDone;

		public bool isDone { get { return m_IsDone; } }
	}

	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty)); }
	}

	// A real HTTP request, made when the object is created; the HTTP_PROXY setting points it at this machine.
	public class WWW
	{
		string m_Text = string.Empty;
		string m_Error;

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			try {
				HttpClientHandler handler = new HttpClientHandler();
				string proxy = Environment.GetEnvironmentVariable("HTTP_PROXY") ?? Environment.GetEnvironmentVariable("http_proxy");
				if (!string.IsNullOrEmpty(proxy)) {
					handler.Proxy = new WebProxy(proxy);
					handler.UseProxy = true;
				}
				using (HttpClient client = new HttpClient(handler)) {
					client.Timeout = TimeSpan.FromSeconds(10);
					HttpResponseMessage response = form == null
						? client.GetAsync(url).GetAwaiter().GetResult()
						: client.PostAsync(url, new FormUrlEncodedContent(form.m_Fields)).GetAwaiter().GetResult();
					m_Text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
					if (!response.IsSuccessStatusCode)
						m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			} catch (Exception e) {
				m_Error = e.GetBaseException().Message;
			}
		}

		/// <summary>
		/// True from the start because the constructor waits for the reply, unlike Unity, where
		/// isDone stays false until the download ends.
		/// </summary>
		public bool isDone { get { return true; } }
		public string text { get { return m_Text; } }

		// Null on success, as in Unity.
		public string error { get { return m_Error; } }

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
	}
}
