namespace TalreBex.UI.Sprite
{
    /// <summary>
    /// One swipe: how far the finger moved, in screen pixels, and when it went down and up, in
    /// seconds of Time.time.
    /// </summary>
    public class GestureEventInfo
    {
        public enum EGestureType
        {
            /// <summary>Any direction.</summary>
            Any
        }

        public float Length;
        public float StartTime;
        public float EndTime;
    }
}
