// Stand-in for Unity's UnityEngine (built-in components, yield instructions, WWW, attributes), written for this project.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { componentMenu = menuName; }
		public string componentMenu { get; }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; } = true;
		public float progress { get { return isDone ? 1f : 0f; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal System.Collections.IEnumerator routine;
		internal bool done, eof;
		internal int readyFrame;
		internal double readyTime;
		internal Func<bool> until;
		internal AsyncOperation op;
		internal Coroutine() { }
	}

	public sealed class GUILayoutOption
	{
		internal readonly float value;
		internal GUILayoutOption(float value) { this.value = value; }
	}

	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;

		// The enabled camera on an active object tagged "MainCamera" or named "Main Camera", else the first enabled camera.
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (var r in Engine.Roots())
					foreach (var c in r.GetComponentsInChildren<Camera>())
					{
						if (!c.enabled) continue;
						if (c.gameObject.tag == "MainCamera" || c.gameObject.name == "Main Camera") return c;
						if (first == null) first = c;
					}
				// Unity returns null when no enabled camera is tagged MainCamera; this stub falls
				// back to the first enabled camera found.
				return first;
			}
		}
	}

	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public AnimationClip clip;
		// Host/test-readable: the clip names played, last one in lastPlayed.
		public string lastPlayed;
		public List<string> played = new List<string>();
		public bool isPlaying { get; private set; }

		internal override void OnCloned()
		{
			states = states.ToDictionary(kv => kv.Key, kv => new AnimationState { name = kv.Value.name, time = kv.Value.time, length = kv.Value.length, speed = kv.Value.speed, clip = kv.Value.clip });
			played = new List<string>();
			isPlaying = false;
		}

		public bool Play()
		{
			string n = clip != null ? clip.name : states.Keys.FirstOrDefault();
			return Play(n ?? "");
		}
		/// <summary>
		/// Nothing is animated here: the name is only recorded and true is returned even for an
		/// unknown clip, whereas Unity returns false when the animation cannot be played.
		/// </summary>
		public bool Play(string animation)
		{
			lastPlayed = animation;
			played.Add(animation);
			isPlaying = true;
			return true;
		}
		public void Stop() { isPlaying = false; }
		public void AddClip(AnimationClip clip, string newName)
		{
			states[newName] = new AnimationState { name = newName, clip = clip, length = clip != null ? clip.length : 0f };
		}
		public AnimationState this[string name]
		{
			get
			{
				if (name == null) return null;
				// An unknown name creates and stores an empty state here, whereas Unity returns
				// null for an animation that does not exist.
				if (!states.TryGetValue(name, out var s)) states[name] = s = new AnimationState { name = name };
				return s;
			}
		}
	}

	public class GUIText : Behaviour
	{
		public string text { get; set; } = "";
	}

	public class Renderer : Component
	{
		Material _material;
		public Material material { get { return _material ?? (_material = new Material { name = name + " (Instance)" }); } set { _material = value; } }
		internal override void OnCloned() { _material = null; }
	}

	public class LineRenderer : Renderer
	{
		List<Vector3> positions = new List<Vector3>();
		// Host/test-readable copy of the line's points.
		public Vector3[] Positions { get { return positions.ToArray(); } }
		internal override void OnCloned() { base.OnCloned(); positions = new List<Vector3>(positions); }
		public void SetVertexCount(int count)
		{
			if (count < 0) count = 0;
			while (positions.Count < count) positions.Add(Vector3.zero);
			if (positions.Count > count) positions.RemoveRange(count, positions.Count - count);
		}
		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= positions.Count) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
			positions[index] = position;
		}
	}

	public class Collider : Component { }

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = new Vector3(1, 1, 1);
	}

	public class ParticleEmitter : Component
	{
		/// <summary>
		/// The body is empty, so nothing is cleared, unlike Unity, which removes the emitter's live
		/// particles.
		/// </summary>
		public void ClearParticles() { }
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}

	public static class iPhoneUtils
	{
		/// <summary>
		/// Only a log line is written here; no device vibrates, unlike Unity on a phone.
		/// </summary>
		public static void Vibrate() { Debug.Log("iPhoneUtils.Vibrate"); }
	}

	public sealed class WWW : IDisposable
	{
		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		volatile bool done;
		byte[] data = new byte[0];
		string err;

		public WWW(string url)
		{
			this.url = url;
			Task.Run(async () =>
			{
				try
				{
					using var resp = await http.GetAsync(url);
					var b = await resp.Content.ReadAsByteArrayAsync();
					if (!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
					data = b ?? new byte[0];
				}
				catch (Exception e) { err = e.Message; }
				finally { done = true; }
			});
		}

		public string url { get; }
		public bool isDone { get { return done; } }
		public byte[] bytes { get { return done ? data : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public string error { get { return done ? err : null; } }
		public void Dispose() { }

		// Form encoding: space -> '+', unsafe and non-ASCII bytes -> lowercase %xx (UTF-8).
		public static string EscapeURL(string s)
		{
			if (s == null) return null;
			const string forbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";
			var sb = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(s))
			{
				if (b == ' ') sb.Append('+');
				else if (b < 32 || b > 126 || forbidden.IndexOf((char)b) >= 0) sb.Append('%').Append(b.ToString("x2"));
				else sb.Append((char)b);
			}
			return sb.ToString();
		}
	}
}
