// Stand-in for the Unity engine: renderer and animation components that only hold state for the
// host to read; nothing is drawn or animated here.
namespace UnityEngine
{
    // Stores no trail points: the host paints from the transform's position while emitting.
    public class TrailRenderer : Component
    {
        public bool emitting { get; set; } = true;

        public AnimationCurve widthCurve { get; set; } = new AnimationCurve();

        public void Clear()
        {
        }
    }

    public class SpriteRenderer : Component
    {
        public Vector2 size { get; set; }
    }

    public class Animation : Behaviour
    {
        private string playing;

        public bool Play(string animation)
        {
            playing = animation;
            return true;
        }

        public bool IsPlaying(string name)
        {
            return playing == name;
        }
    }
}
