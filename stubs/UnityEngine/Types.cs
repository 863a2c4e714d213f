// A plain stand-in for Unity 4's value types, time, random numbers, input, camera and assets (not
// Unity). The screen is in world units: the camera maps a point to itself.
using System.Collections.Generic;

namespace UnityEngine {

	public struct Vector2 {
		public float x, y;

		public Vector2(float x, float y){
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z){
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }

		public static Vector3 operator +(Vector3 a, Vector3 b){
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b){
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 Scale(Vector3 a, Vector3 b){
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t){
			return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}
	}

	public struct Color {
		public float r, g, b, a;

		public Color(float r, float g, float b, float a){
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color Lerp(Color a, Color b, float t){
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}
	}

	public static class Mathf {
		public static int RoundToInt(float f){
			return (int)System.Math.Round(f);
		}
	}

	public static class Random {
		static System.Random random = new System.Random();

		public static int seed { set { random = new System.Random(value); } }

		// The maximum is exclusive.
		public static int Range(int min, int max){
			return max <= min ? min : random.Next(min, max);
		}
	}

	// Frames are 1/32 s of game time, so that tween and wait times add up exactly.
	public static class Time {
		public static float time;
		public static float deltaTime = 1f / 32;
	}

	public enum KeyCode { Escape = 27 }

	// The host sets the pointer, held state, keys and typed text for the next frame.
	public static class Input {
		public static Vector3 mousePosition;
		public static bool mouseHeld;
		public static List<KeyCode> keysDown = new List<KeyCode>();
		public static string inputString = string.Empty;

		public static bool GetKeyDown(KeyCode key){
			return keysDown.Contains(key);
		}
	}

	public class Camera {
		public static Camera main = new Camera();

		public Vector3 ScreenToWorldPoint(Vector3 position){
			return position;
		}
	}

	public class Sprite : Object {
	}

	public class TextAsset : Object {
		public string text;
	}

	public class SpriteRenderer : Component {
		public Sprite sprite;
		public Color color = new Color(1, 1, 1, 1);
	}

	// The host registers each resource under the path it is loaded by.
	public static class Resources {
		public static Dictionary<string, Object> assets = new Dictionary<string, Object>();

		public static T Load<T>(string path) where T : Object {
			Object asset;
			return assets.TryGetValue(path, out asset) ? asset as T : null;
		}
	}
}
