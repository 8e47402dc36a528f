// Stand-in for the engine's Application: persistentDataPath is the folder in GAME_DATA_DIR, else a folder under the
// user's home; OpenURL prints the address and opens nothing; Quit ends the host's loop; LoadLevel asks the host to load
// the blank scene again. Log messages reach logMessageReceived as in the engine.
using System;
using System.IO;

namespace UnityEngine {
	public enum LogType { Error, Warning, Log, Exception }

	public static class Application {
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		public static string persistentDataPath {
			get {
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "arena-game");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		public static void OpenURL(string url) => Console.WriteLine("[open url] " + url);

		public static void Quit() {
			Console.WriteLine("[quit]");
			Engine.QuitRequested = true;
		}

		[Obsolete("Use SceneManager.LoadScene")]
		public static void LoadLevel(string name) => Engine.PendingSceneLoad = name;

		internal static void raiseLog(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
	}

	public static class Debug {
		public static void Log(object message) => write("[log] ", message, LogType.Log);
		public static void LogWarning(object message) => write("[warning] ", message, LogType.Warning);
		public static void LogError(object message) => write("[error] ", message, LogType.Error);

		public static void LogException(Exception exception) {
			Console.Error.WriteLine("[exception] " + exception);
			Application.raiseLog(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
		}

		private static void write(string prefix, object message, LogType type) {
			Console.WriteLine(prefix + message);
			Application.raiseLog(message?.ToString() ?? "Null", "", type);
		}
	}
}
