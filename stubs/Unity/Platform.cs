// Стоит вместо платформы Unity на телефоне: время кадра, кнопка назад, сохранение, приложение, экран и лог.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;

namespace UnityEngine {

	public static class Time {
		public static float deltaTime;
	}

	public enum KeyCode { Escape }

	public static class Input {
		private static KeyCode? pressed;
		private static KeyCode? down;

		// Нажатие видно один следующий кадр
		public static void PressKey (KeyCode key)
		{
			pressed = key;
		}

		public static bool GetKeyDown (KeyCode key)
		{
			return down == key;
		}

		internal static void frame ()
		{
			down = pressed;
			pressed = null;
		}
	}

	// Хранится в маленьком текстовом файле, строка "ключ=число"
	public static class PlayerPrefs {
		public static string file = "playerprefs.txt";
		// Прочитанный файл, чтобы не читать его каждый кадр
		private static string loaded;
		private static Dictionary<string, int> prefs;

		private static Dictionary<string, int> read ()
		{
			if (loaded != file) {
				loaded = file;
				prefs = File.Exists (file) ? File.ReadAllLines (file).Select (line => line.Split ('=')).ToDictionary (pair => pair [0], pair => int.Parse (pair [1])) : new Dictionary<string, int> ();
			}
			return prefs;
		}

		public static int GetInt (string key)
		{
			int value;
			read ().TryGetValue (key, out value);
			return value;
		}

		public static void SetInt (string key, int value)
		{
			read () [key] = value;
			File.WriteAllLines (file, prefs.Select (pair => pair.Key + "=" + pair.Value));
		}
	}

	public enum SystemLanguage { English, Russian }

	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

	public static class Application {
		// Игра идет как на телефоне
		public static readonly bool isEditor = false;

		// Сеть по интерфейсам этой машины; тест может поставить свою
		public static NetworkReachability internetReachability = NetworkInterface.GetIsNetworkAvailable () ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;

		public static event Action quitting;

		public static SystemLanguage systemLanguage {
			get { return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ru" ? SystemLanguage.Russian : SystemLanguage.English; }
		}

		public static void Quit ()
		{
			if (quitting != null) {
				quitting ();
			}
		}

		// Адрес, который открыл бы телефон
		public static void OpenURL (string url)
		{
			Console.WriteLine ("phone: open " + url);
		}
	}

	// Телефон 1920x1080, положен набок
	public static class Screen {
		public static int width { get { return 1920; } }
		public static int height { get { return 1080; } }
	}

	public static class Debug {
		public static void Log (object message)
		{
			Console.WriteLine (message);
		}
	}
}
