// Plain stand-ins for Unity's animation, audio, rendering and camera components (there is no renderer, device or
// animation clip here): they keep what the game sets and read it back, and draw or play nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine {

	// Parameters and triggers are recorded; with no clips, animation events are sent by the host with SendMessage.
	public class Animator : Behaviour {
		[NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		[NonSerialized] public readonly List<string> triggerLog = new List<string>();
		public float speed = 1f;

		public void SetTrigger(string name) {
			parameters[name] = true;
			triggerLog.Add(name);
		}

		public void ResetTrigger(string name) {
			parameters[name] = false;
		}

		public void SetBool(string name, bool value) { parameters[name] = value; }
		public void SetInteger(string name, int value) { parameters[name] = value; }
		public void SetFloat(string name, float value) { parameters[name] = value; }

		public bool GetBool(string name) {
			return parameters.TryGetValue(name, out object v) && v is bool b && b;
		}

		public int GetInteger(string name) {
			return parameters.TryGetValue(name, out object v) && v is int i ? i : 0;
		}

		public float GetFloat(string name) {
			return parameters.TryGetValue(name, out object v) && v is float f ? f : 0f;
		}
	}

	public class AudioClip : Object {
		public float length = 1f;
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		[NonSerialized] public readonly List<AudioClip> played = new List<AudioClip>();
		/// <summary>
		/// In this stub it stays true after Play until Stop or Pause, unlike Unity, where it turns
		/// false once a non-looping clip ends.
		/// </summary>
		public bool isPlaying { get; private set; }

		public void Play() {
			isPlaying = true;
			played.Add(clip);
		}

		public void Stop() {
			isPlaying = false;
		}

		public void Pause() {
			isPlaying = false;
		}

		public void PlayOneShot(AudioClip clip) {
			played.Add(clip);
		}

		public void PlayOneShot(AudioClip clip, float volumeScale) {
			played.Add(clip);
		}

		/// <summary>
		/// Plays nothing in this stub, unlike Unity, which creates a temporary object to play the
		/// clip.
		/// </summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) {
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) {
		}
	}

	public static class AudioListener {
		public static float volume = 1f;
	}

	public class ParticleSystem : Component {
		public bool isPlaying { get; private set; }
		public float startRotation;

		public void Play() { isPlaying = true; }
		public void Play(bool withChildren) { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Stop(bool withChildren) { isPlaying = false; }
		public void Clear() { }
	}

	public class Texture : Object {
		public int width = 1;
		public int height = 1;
	}

	public class Texture2D : Texture {
	}

	public class Sprite : Object {
	}

	public class Mesh : Object {
	}

	public class Material : Object {
		[NonSerialized] readonly Dictionary<string, object> properties = new Dictionary<string, object>();
		public Color color = Color.white;
		public Texture mainTexture;

		public void SetFloat(string name, float value) { properties[name] = value; }
		public void SetColor(string name, Color value) { properties[name] = value; }

		public float GetFloat(string name) {
			return properties.TryGetValue(name, out object v) && v is float f ? f : 0f;
		}
	}

	public class Renderer : Component {
		[NonSerialized] internal bool enabledRaw = true;
		public Material sharedMaterial;

		public bool enabled {
			get { return enabledRaw; }
			set { enabledRaw = value; }
		}

		/// <summary>
		/// Returns the shared material in this stub, unlike Unity, which gives each renderer its
		/// own copy on first access, so changes here reach every renderer sharing it.
		/// </summary>
		public Material material {
			get { return sharedMaterial; }
			set { sharedMaterial = value; }
		}
	}

	public class MeshRenderer : Renderer {
	}

	public class SkinnedMeshRenderer : Renderer {
		public Mesh sharedMesh;
	}

	public class MeshFilter : Component {
		public Mesh sharedMesh;

		/// <summary>
		/// Returns the shared mesh in this stub, unlike Unity, which copies it for this filter on
		/// first access.
		/// </summary>
		public Mesh mesh {
			get { return sharedMesh; }
			set { sharedMesh = value; }
		}
	}

	public class Camera : Behaviour {
		public float fieldOfView = 60f;

		// The enabled camera tagged MainCamera, as in Unity.
		public static Camera main {
			get {
				foreach (Camera c in Object.FindObjectsOfType<Camera>())
					if (c.enabled && c.CompareTag("MainCamera"))
						return c;
				return null;
			}
		}
	}

	public static class Gizmos {
		public static Color color;
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}

	public static class Screen {
		public static int width = 1280;
		public static int height = 720;
	}

	public static class GUI {
		public static void Label(Rect position, string text) { }
	}
}
