// Stand-in for Unity's built-in components (camera, physics, rendering, light, particles, audio): not Unity's code.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60.0f;
		public float farClipPlane = 1000.0f;

		public static Camera main { get { return allCameras.FirstOrDefault(c => c.CompareTag("MainCamera")); } }
		public static Camera[] allCameras { get { return Engine.LiveComponents().OfType<Camera>().Where(c => c.enabled).ToArray(); } }
		public static int allCamerasCount { get { return allCameras.Length; } }
		/// <summary>
		/// Read-only here and always the screen's width over height, whereas Unity also lets a
		/// script set a camera's aspect.
		/// </summary>
		public float aspect { get { return Screen.width / (float)Screen.height; } }

		private float Tan()
		{
			return Mathf.Sin(fieldOfView * Mathf.PI / 360.0f) / Mathf.Cos(fieldOfView * Mathf.PI / 360.0f);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3(0.5f + v.x / (v.z * Tan() * aspect) * 0.5f, 0.5f + v.y / (v.z * Tan()) * 0.5f, v.z);
		}

		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 v = new Vector3((position.x - 0.5f) * 2.0f * Tan() * aspect, (position.y - 0.5f) * 2.0f * Tan(), 1.0f);
			return new Ray(transform.position, transform.rotation * v);
		}
	}

	public class PhysicMaterial : Object
	{
		public float dynamicFriction = 0.6f;
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public PhysicMaterial material = new PhysicMaterial();

		public Rigidbody attachedRigidbody { get { return GetComponent<Rigidbody>(); } }

		internal override void OnCloned()
		{
			material = new PhysicMaterial();
		}

		internal virtual Vector3 Min() { return transform.position; }
		internal virtual Vector3 Max() { return transform.position; }

		internal bool Overlaps(Collider other)
		{
			Vector3 a = Min(), b = Max(), c = other.Min(), d = other.Max();
			return a.x < d.x && c.x < b.x && a.y < d.y && c.y < b.y && a.z < d.z && c.z < b.z;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		public Vector3 center;

		private Vector3 Extents()
		{
			Vector3 s = Vector3.Scale(size, transform.lossyScale) * 0.5f;
			return new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
		}

		/// <summary>
		/// The box here is axis-aligned and ignores the transform's rotation, unlike Unity's
		/// BoxCollider, which turns with its transform.
		/// </summary>
		internal override Vector3 Min() { return transform.position + Vector3.Scale(center, transform.lossyScale) - Extents(); }
		internal override Vector3 Max() { return transform.position + Vector3.Scale(center, transform.lossyScale) + Extents(); }
	}

	public class Rigidbody : Component
	{
		public bool isKinematic;
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }

		/// <summary>
		/// Empty in this stub, so no force is applied, whereas Unity pushes the body away from the
		/// explosion point.
		/// </summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
		{
		}

		/// <summary>
		/// Empty here too, while Unity adds the torque to the body's angular velocity.
		/// </summary>
		public void AddTorque(Vector3 torque)
		{
		}
	}

	public static class Physics
	{
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			hitInfo.distance = maxDistance;
			Vector3 d = direction.normalized;
			foreach (Collider c in Engine.LiveComponents().OfType<Collider>().Where(c => c.enabled).ToArray())
			{
				Vector3 a = c.Min(), b = c.Max();
				if (origin.x >= a.x && origin.x <= b.x && origin.y >= a.y && origin.y <= b.y && origin.z >= a.z && origin.z <= b.z)
				{
					continue;
				}
				float fNear = 0.0f, fFar = maxDistance;
				for (int i = 0; i < 3 && fNear <= fFar; i++)
				{
					if (Mathf.Abs(d[i]) < 1e-6f)
					{
						fFar = origin[i] < a[i] || origin[i] > b[i] ? -1.0f : fFar;
						continue;
					}
					float t1 = (a[i] - origin[i]) / d[i], t2 = (b[i] - origin[i]) / d[i];
					fNear = Mathf.Max(fNear, Mathf.Min(t1, t2));
					fFar = Mathf.Min(fFar, Mathf.Max(t1, t2));
				}
				if (fNear <= fFar && fNear < hitInfo.distance)
				{
					hitInfo.collider = c;
					hitInfo.distance = fNear;
					hitInfo.point = origin + d * fNear;
				}
			}
			return hitInfo.collider != null;
		}
	}

	public class Material : Object
	{
		private Dictionary<string, object> values = new Dictionary<string, object>();
		public Color color = Color.white;

		public Material()
		{
		}

		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			values = new Dictionary<string, object>(source.values);
		}

		public void SetColor(string propertyName, Color value) { values[propertyName] = value; }
		public void SetFloat(string propertyName, float value) { values[propertyName] = value; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material[] materials = { new Material() };

		public Material material { get { return materials[0]; } set { materials[0] = value; } }

		internal override void OnCloned()
		{
			materials = materials.Select(m => new Material(m)).ToArray();
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public enum LightType { Spot, Directional, Point, Area }
	public enum LightRenderMode { Auto, ForcePixel, ForceVertex }

	public class Light : Behaviour
	{
		public LightType type;
		public LightRenderMode renderMode;
		public Color color = Color.white;
		public float intensity = 1.0f;
		public float range = 10.0f;
	}

	public class ParticleSystem : Component
	{
		public bool enableEmission = true;
		public bool isPlaying;

		public void Play() { isPlaying = true; }
	}

	public class AudioClip : Object
	{
		public float length = 1.0f;
	}

	public class Sprite : Object
	{
	}

	// Plays nothing: a clip "plays" for its length and the Player's log shows it.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1.0f;
		public bool loop;
		public bool playOnAwake = true;
		public float spatialBlend;
		public float spread;
		private float fEnd = -1.0f;

		public bool isPlaying { get { return fEnd >= Time.time; } }

		public void Play()
		{
			fEnd = clip == null ? -1.0f : loop ? float.MaxValue : Time.time + clip.length;
			if (clip != null)
			{
				Debug.Log("Sound: " + clip.name);
			}
		}

		public void Stop()
		{
			fEnd = -1.0f;
		}
	}
}
