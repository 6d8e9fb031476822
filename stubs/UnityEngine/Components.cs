// Stand-in for the Unity engine (UnityEngine), written for this project: the components that are not
// rebuilt (renderer, materials, particles, lights, audio device) keep or ignore what they are given;
// Rigidbody moves by its velocity; colliders only hear the contacts that the host reports.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public Material material { get; set; } = new Material();
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		public void SetColors(Color start, Color end) { }
		public void SetWidth(float start, float end) { }
	}

	public class Material : Object
	{
		readonly Dictionary<string, Vector4> properties = new Dictionary<string, Vector4>();

		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

		public void SetFloat(string property, float value) { properties[property] = new Vector4(value, 0, 0, 0); }
		public float GetFloat(string property) => GetVector(property).x;
		public void SetColor(string property, Color value) { properties[property] = value; }
		public Color GetColor(string property) => GetVector(property);
		public void SetVector(string property, Vector4 value) { properties[property] = value; }
		public Vector4 GetVector(string property) => properties.TryGetValue(property, out Vector4 v) ? v : new Vector4();
		public bool SetPass(int pass) => true;
	}

	public class ParticleSystem : Component
	{
		public bool enableEmission = true;
		public float startSize, startRotation;
		public Color startColor = Color.white;

		public void Play() { }
		public void Emit(int count) { }
	}

	public class Light : Behaviour { }

	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	public class AudioSource : Behaviour
	{
		bool playing;
		float startedAt;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1;
		public float pitch { get; set; } = 1;
		public bool loop { get; set; }

		// Plays from Play until Pause or Stop, or until a clip that does not loop has ended.
		public bool isPlaying => playing && clip != null && (loop || Engine.RealTime - startedAt < clip.length);

		public void Play() { playing = true; startedAt = Engine.RealTime; }
		public void Pause() { playing = false; }
		public void Stop() { playing = false; }
	}

	public enum ForceMode { Force, VelocityChange }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 centerOfMass;
		public float mass = 1, drag;

		public Vector3 position { get => transform.position; set => transform.position = value; }

		// A force in the body's own frame.
		public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			Vector3 world = transform.rotation * force;
			velocity += mode == ForceMode.VelocityChange ? world : world / mass * Time.fixedDeltaTime;
		}

		internal void Move(float step)
		{
			velocity *= Mathf.Max(0, 1 - drag * step);
			transform.position += velocity * step;
		}
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
	}

	public struct ContactPoint
	{
		public Vector3 point;
	}

	public class Collision
	{
		public ContactPoint[] contacts { get; }

		internal Collision(Vector3 point) { contacts = new[] { new ContactPoint { point = point } }; }
	}
}
