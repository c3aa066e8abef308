// Stand-in for the Unity engine's value types and maths: the members that the game's scripts use.
namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public float magnitude
        {
            get { return (float)System.Math.Sqrt(x * x + y * y); }
        }

        public static Vector2 operator -(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x - b.x, a.y - b.y);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }
    }

    public struct Quaternion
    {
        public static Quaternion identity
        {
            // The stub holds no components here, unlike Unity's identity, which is (0, 0, 0, 1).
            get { return new Quaternion(); }
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Mathf
    {
        public const float Rad2Deg = (float)(180.0 / System.Math.PI);

        public static float Atan2(float y, float x)
        {
            return (float)System.Math.Atan2(y, x);
        }

        public static float Max(float a, float b)
        {
            return System.Math.Max(a, b);
        }
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        public static float Range(float min, float max)
        {
            // NextDouble never reaches 1, so max is never returned, unlike Unity's float Range,
            // which includes max.
            return min + (float)random.NextDouble() * (max - min);
        }
    }

    public class SerializeField : System.Attribute
    {
    }
}
