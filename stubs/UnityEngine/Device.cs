// A plain stand-in for the device under Unity 4 and for the game's Android activity (not Unity):
// sound, music, URLs, quit and activity calls are printed; PlayerPrefs are kept in a file.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {

	public class AudioClip : Object {
	}

	public class AudioSource : Component {
		public AudioClip clip;

		public bool isPlaying { get; private set; }

		public void Play(){
			isPlaying = true;
			System.Console.WriteLine("play " + clip.name);
		}

		public void Pause(){
			isPlaying = false;
			System.Console.WriteLine("pause " + clip.name);
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position){
			System.Console.WriteLine("sound " + clip.name);
		}
	}

	public static class PlayerPrefs {
		static string file = "PlayerPrefs.txt";
		static Dictionary<string, string> values;

		// The host or a test may point the store at another file; it is read on first use.
		public static string path {
			get { return file; }
			set {
				file = value;
				values = null;
			}
		}

		static Dictionary<string, string> stored {
			get {
				if(values == null){
					values = new Dictionary<string, string>();
					if(File.Exists(file))
						foreach(string line in File.ReadAllLines(file)){
							string[] pair = line.Split(new char[]{'\t'}, 2);
							values[pair[0]] = pair[1];
						}
				}
				return values;
			}
		}

		public static int GetInt(string key, int defaultValue = 0){
			string value;
			return stored.TryGetValue(key, out value) ? int.Parse(value) : defaultValue;
		}

		public static string GetString(string key, string defaultValue = ""){
			string value;
			return stored.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value){
			stored[key] = "" + value;
		}

		public static void SetString(string key, string value){
			stored[key] = value;
		}

		public static void Save(){
			List<string> lines = new List<string>();
			foreach(KeyValuePair<string, string> pair in stored)
				lines.Add(pair.Key + "\t" + pair.Value);
			File.WriteAllLines(file, lines);
		}
	}

	public static class Application {
		// The host registers the loader of each scene by name.
		public static Dictionary<string, System.Action> levels = new Dictionary<string, System.Action>();
		public static bool hasQuit;
		internal static string level;

		// The scene is replaced at the end of the frame.
		public static void LoadLevel(string name){
			level = name;
		}

		public static void OpenURL(string url){
			System.Console.WriteLine("open URL " + url);
		}

		public static void Quit(){
			hasQuit = true;
			System.Console.WriteLine("quit");
		}
	}

	// Every call reaches the one activity, which answers the type's default: no ad shown, offline.
	public class AndroidJavaObject {
		public AndroidJavaObject(string className){
		}

		public T GetStatic<T>(string fieldName){
			return (T)(object)new AndroidJavaObject(fieldName);
		}

		public void CallStatic(string methodName, params object[] args){
			System.Console.WriteLine("activity " + methodName + "(" + string.Join(", ", args) + ")");
		}

		public T CallStatic<T>(string methodName, params object[] args){
			CallStatic(methodName, args);
			return default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) : base(className){
		}
	}
}
