// Stand-in for UnityEngine's Rect (the engine is not here): an axis-aligned rectangle.
namespace UnityEngine
{
    /// <summary>A rectangle by its corner, width and height.</summary>
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public Vector2 size
        {
            get { return new Vector2(width, height); }
        }
    }
}
