// Стоит вместо значений Unity: векторы, повороты, Mathf и Random.
namespace UnityEngine {

	public struct Vector2 {
		public float x;
		public float y;

		public Vector2 (float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3 {
		public float x;
		public float y;
		public float z;

		public Vector3 (float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator + (Vector3 a, Vector3 b)
		{
			return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator - (Vector3 a, Vector3 b)
		{
			return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator * (Vector3 a, float d)
		{
			return new Vector3 (a.x * d, a.y * d, a.z * d);
		}

		// Равны с точностью, как в Unity
		public static bool operator == (Vector3 a, Vector3 b)
		{
			Vector3 d = a - b;
			return d.x * d.x + d.y * d.y + d.z * d.z < 1e-10f;
		}

		public static bool operator != (Vector3 a, Vector3 b)
		{
			return !(a == b);
		}

		public override bool Equals (object other)
		{
			return other is Vector3 && this == (Vector3) other;
		}

		public override int GetHashCode ()
		{
			return x.GetHashCode () ^ y.GetHashCode () ^ z.GetHashCode ();
		}

		public static Vector3 MoveTowards (Vector3 current, Vector3 target, float maxDistanceDelta)
		{
			Vector3 d = target - current;
			float length = (float) System.Math.Sqrt (d.x * d.x + d.y * d.y + d.z * d.z);
			if (length <= maxDistanceDelta || length == 0) {
				return target;
			}
			return current + d * (maxDistanceDelta / length);
		}
	}

	// Поворот хранит свои углы
	public struct Quaternion {
		public Vector3 eulerAngles;

		public static Quaternion Euler (float x, float y, float z)
		{
			// Angles are kept as given: Euler(0, 0, -30).eulerAngles.z stays -30 here, where Unity
			// normalizes it to 330.
			return new Quaternion { eulerAngles = new Vector3 (x, y, z) };
		}
	}

	public static class Mathf {
		// 1 для нуля и больше, как в Unity
		public static float Sign (float f)
		{
			return f >= 0 ? 1 : -1;
		}

		public static float Abs (float f)
		{
			return System.Math.Abs (f);
		}

		public static float MoveTowards (float current, float target, float maxDelta)
		{
			return Abs (target - current) <= maxDelta ? target : current + Sign (target - current) * maxDelta;
		}
	}

	public static class Random {
		private static System.Random random = new System.Random ();

		// Без максимума
		public static int Range (int min, int max)
		{
			return random.Next (min, max);
		}
	}
}
