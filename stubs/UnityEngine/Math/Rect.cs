// Stand-in for Unity's Rect: an axis-aligned 2D rectangle (x, y, width, height) with its derived edges.
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace UnityEngine
{
    [Serializable]
    public struct Rect : IEquatable<Rect>
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }

        [JsonIgnore]
        public Vector2 size
        {
            get { return new Vector2(width, height); }
            set { width = value.x; height = value.y; }
        }

        [JsonIgnore]
        public Vector2 center
        {
            get { return new Vector2(x + width / 2f, y + height / 2f); }
            set { x = value.x - width / 2f; y = value.y - height / 2f; }
        }

        [JsonIgnore]
        public float xMin
        {
            get { return Math.Min(x, x + width); }
            set { float max = xMax; x = value; width = max - x; }
        }

        [JsonIgnore]
        public float yMin
        {
            get { return Math.Min(y, y + height); }
            set { float max = yMax; y = value; height = max - y; }
        }

        [JsonIgnore]
        public float xMax
        {
            get { return Math.Max(x, x + width); }
            set { width = value - x; }
        }

        [JsonIgnore]
        public float yMax
        {
            get { return Math.Max(y, y + height); }
            set { height = value - y; }
        }

        public static bool operator ==(Rect a, Rect b) { return a.Equals(b); }
        public static bool operator !=(Rect a, Rect b) { return !a.Equals(b); }

        public bool Equals(Rect other) { return x.Equals(other.x) && y.Equals(other.y) && width.Equals(other.width) && height.Equals(other.height); }
        public override bool Equals(object other) { return other is Rect && Equals((Rect)other); }
        public override int GetHashCode() { return x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1); }

        public override string ToString()
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            return "(x:" + x.ToString("F2", c) + ", y:" + y.ToString("F2", c) + ", width:" + width.ToString("F2", c) + ", height:" + height.ToString("F2", c) + ")";
        }
    }
}
