// Stand-in for Unity's UnityEngine: only the maths the mod calls. Rain World runs at 40 frames a second.
namespace UnityEngine
{
    public record struct Vector2(float x, float y)
    {
        public static Vector2 zero => new(0f, 0f);
        public float magnitude => (float)System.Math.Sqrt(x * x + y * y);
        public Vector2 normalized => magnitude > 1E-05f ? this * (1f / magnitude) : zero;
        public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => new(Mathf.Lerp(a.x, b.x, t), Mathf.Lerp(a.y, b.y, t));
        public static Vector2 Perpendicular(Vector2 v) => new(-v.y, v.x);
    }

    public record struct Color(float r, float g, float b, float a = 1f)
    {
        public static Color white => new(1f, 1f, 1f);
    }

    public static class Mathf
    {
        public static float Abs(float f) => System.Math.Abs(f);
        public static float Pow(float f, float p) => (float)System.Math.Pow(f, p);
        public static float Lerp(float a, float b, float t) => a + (b - a) * InverseLerp(0f, 1f, t);
        public static float InverseLerp(float a, float b, float value) => a == b ? 0f : System.Math.Min(System.Math.Max((value - a) / (b - a), 0f), 1f);
    }

    public static class Random
    {
        static readonly System.Random random = new();
        /// <summary>
        /// Never returns max here, while Unity's float Range can return max itself.
        /// </summary>
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
        public static int Range(int min, int max) => random.Next(min, max);
    }

    /// <summary>
    /// Fixed at 1/40 s here; in Unity it is the length of the last frame.
    /// </summary>
    public static class Time { public static float deltaTime = 1f / 40f; }
}
