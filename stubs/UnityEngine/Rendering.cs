// Stand-in for the Unity engine (renderers, cameras, lights, sound, animation): not Unity itself; nothing is drawn or
// heard, each part keeps what the scripts read back or a run shows (the start's `show`); the rest is not kept.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object { }

	public class AudioClip : Object { }

	public class GUISkin : Object { }

	public class AnimationClip : Object
	{
		[SerializeField] float m_Length;

		public float length { get { return m_Length; } set { m_Length = value; } }
	}

	public class Material : Object
	{
		[SerializeField] List<int> m_TextureIds = new List<int>();
		[SerializeField] List<Texture> m_Textures = new List<Texture>();

		public Material() { }

		public Material(Material source)
		{
			name = source.name;
			m_TextureIds = new List<int>(source.m_TextureIds);
			m_Textures = new List<Texture>(source.m_Textures);
		}

		/// <summary>
		/// The offset is dropped and cannot be read back, unlike Unity, which stores it and shifts
		/// the main texture.
		/// </summary>
		public Vector2 mainTextureOffset { set { } }

		public Texture GetTexture(int nameID)
		{
			int i = m_TextureIds.IndexOf(nameID);
			return i < 0 ? null : m_Textures[i];
		}

		public void SetTexture(int nameID, Texture value)
		{
			int i = m_TextureIds.IndexOf(nameID);
			if (i < 0) {
				m_TextureIds.Add(nameID);
				m_Textures.Add(value);
			} else {
				m_Textures[i] = value;
			}
		}
	}

	public class Mesh : Object
	{
		[SerializeField] Vector3[] m_Vertices = new Vector3[0];

		// A copy, as in Unity.
		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
		}
	}

	public class MeshFilter : Component
	{
		[SerializeField] Mesh m_Mesh;
		bool m_Owned;

		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; m_Owned = false; } }

		// The filter's own copy of the shared mesh, made on first use.
		public Mesh mesh
		{
			get
			{
				if (m_Mesh != null && !m_Owned) {
					Mesh copy = new Mesh();
					copy.name = m_Mesh.name + " Instance";
					copy.vertices = m_Mesh.vertices;
					m_Mesh = copy;
					m_Owned = true;
				}
				return m_Mesh;
			}
			set { m_Mesh = value; m_Owned = true; }
		}
	}

	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] Bounds m_LocalBounds;
		[SerializeField] Material m_Material;
		bool m_Owned;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		// Host-only: the box of the blank art in local space.
		public Bounds localBounds { set { m_LocalBounds = value; } }

		public Bounds bounds
		{
			get
			{
				Bounds local = m_LocalBounds;
				MeshFilter filter = GetComponent<MeshFilter>();
				if (local.size == Vector3.zero && filter != null && filter.sharedMesh != null) {
					Vector3[] v = filter.sharedMesh.vertices;
					if (v.Length > 0) {
						local = new Bounds(v[0], Vector3.zero);
						foreach (Vector3 p in v)
							local.Encapsulate(p);
					}
				}
				return Physics.WorldBox(transform, local);
			}
		}

		public Material sharedMaterial { get { return m_Material; } set { m_Material = value; m_Owned = false; } }

		// The renderer's own copy of its material, made on first use.
		public Material material
		{
			get
			{
				if (m_Material != null && !m_Owned) {
					Material copy = new Material(m_Material);
					copy.name = m_Material.name + " (Instance)";
					m_Material = copy;
					m_Owned = true;
				}
				return m_Material;
			}
			set { m_Material = value; m_Owned = false; }
		}
	}

	public class Camera : Behaviour
	{
		[SerializeField] Rect m_PixelRect;
		[SerializeField] float m_FarClipPlane = 1000f;
		[SerializeField] bool m_Orthographic;
		[SerializeField] float m_OrthographicSize = 5f;
		[SerializeField] float m_FieldOfView = 60f;

		public Rect pixelRect { get { return m_PixelRect.width > 0 ? m_PixelRect : new Rect(0, 0, Screen.width, Screen.height); } set { m_PixelRect = value; } }
		public float farClipPlane { get { return m_FarClipPlane; } set { m_FarClipPlane = value; } }
		/// <summary>
		/// These two only store values for the screen mapping and have no getters, unlike Unity,
		/// where both can be read.
		/// </summary>
		public bool orthographic { set { m_Orthographic = value; } }
		public float orthographicSize { set { m_OrthographicSize = value; } }

		// The enabled camera tagged MainCamera.
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.SceneObjects(false))
					if (go.tag == "MainCamera") {
						Camera c = go.GetComponent<Camera>();
						if (c != null && c.enabled)
							return c;
					}
				return null;
			}
		}

		// The point in the camera's own space that a screen position shows, at distance z.
		Vector3 Local(Vector3 p, bool forRay)
		{
			// Maps through the whole screen even when pixelRect is set, unlike Unity, which uses
			// the camera's pixel rectangle.
			float w = Screen.width, h = Screen.height;
			if (m_Orthographic) {
				float unit = 2f * m_OrthographicSize / h;
				return new Vector3((p.x - w / 2f) * unit, (p.y - h / 2f) * unit, p.z);
			}
			float tan = (float)Math.Tan(m_FieldOfView * Math.PI / 360.0);
			Vector3 d = new Vector3((p.x / w * 2f - 1f) * tan * (w / h), (p.y / h * 2f - 1f) * tan, 1f);
			return forRay ? d : d * p.z;
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			// Both kinds of ray start in the camera's own plane, unlike Unity, where
			// ScreenPointToRay starts on the near clip plane.
			Vector3 local = Local(position, true);
			if (m_Orthographic)
				return new Ray(transform.TransformPoint(new Vector3(local.x, local.y, 0f)), transform.forward);
			return new Ray(transform.position, transform.rotation * local);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 local = Local(position, false);
			return transform.position + transform.rotation * local;
		}
	}

	public enum LightShadows { None, Hard, Soft }

	public class Light : Behaviour
	{
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] float m_Intensity = 1f;
		[SerializeField] LightShadows m_Shadows = LightShadows.Soft;

		public Color color { get { return m_Color; } set { m_Color = value; } }
		public float intensity { get { return m_Intensity; } set { m_Intensity = value; } }
		public LightShadows shadows { get { return m_Shadows; } set { m_Shadows = value; } }
	}

	public static class RenderSettings
	{
		public static bool fog { get; set; }
	}

	public class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_Clip;
		[SerializeField] float m_MaxDistance = 500f;

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		/// <summary>
		/// Pitch is ignored and cannot be read back, unlike Unity, where it changes the playback
		/// speed.
		/// </summary>
		public float pitch { set { } }
		public float maxDistance { get { return m_MaxDistance; } set { m_MaxDistance = value; } }

		// What it was told to play, last.
		public AudioClip lastPlayed;
		/// <summary>
		/// Only Play changes it and nothing ends playback, unlike Unity, where it turns false when
		/// the clip finishes.
		/// </summary>
		public bool isPlaying;
		public int playCount;

		public void Play()
		{
			lastPlayed = m_Clip;
			isPlaying = m_Clip != null;
			playCount++;
		}

		public void PlayOneShot(AudioClip clip)
		{
			lastPlayed = clip;
			playCount++;
		}
	}

	public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

	public class Animation : Behaviour
	{
		/// <summary>
		/// Ignored here, unlike Unity, where it sets how clips end or loop.
		/// </summary>
		public WrapMode wrapMode { set { } }

		// The clip it was last told to cross-fade to.
		public string lastCrossFaded;

		public void CrossFade(string animation) { lastCrossFaded = animation; }
	}
}
