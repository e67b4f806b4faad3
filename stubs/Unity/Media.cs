// Стоит вместо звука, картинок, террейна и анимаций Unity: ничего не звучит и не рисуется.
using System.Collections;

namespace UnityEngine {

	public class AudioClip : Object {
		public float length;
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public bool loop;
		public float volume = 1;
		private bool playing;
		private float played;

		public bool isPlaying { get { return playing; } }

		public void Play ()
		{
			playing = true;
			played = 0;
		}

		public void Stop ()
		{
			playing = false;
		}

		public void Pause ()
		{
			playing = false;
		}

		// Звук без повтора кончается сам
		internal void frame (float deltaTime)
		{
			played += deltaTime;
			if (!loop && played >= clip.length) {
				playing = false;
			}
		}
	}

	// Пустая картинка с именем
	public class Sprite : Object {
	}

	public struct Bounds {
		public Vector3 size;
	}

	public class SpriteRenderer : Component {
		public Bounds bounds;
	}

	public class TerrainData : Object {
		public Vector3 size;
	}

	public class Terrain : Behaviour {
		public TerrainData terrainData;
	}

	public class AnimationState {
		public float speed = 1;
	}

	// Один клип, как у дворников
	public class Animation : Behaviour, IEnumerable {
		private AnimationState[] states = { new AnimationState () };

		public bool isPlaying { get; private set; }

		public void Play ()
		{
			isPlaying = true;
		}

		public void Stop ()
		{
			isPlaying = false;
		}

		public IEnumerator GetEnumerator ()
		{
			return states.GetEnumerator ();
		}
	}
}
