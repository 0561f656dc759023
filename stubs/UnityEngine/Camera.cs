// Stand-in for the Unity engine: the camera is orthographic only, looks along +z, and maps world
// points to the pixels of its target texture (or of the screen) and back.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        public RenderTexture targetTexture { get; set; }

        private int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;

        private int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;

        // The first camera, in creation order, on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.objects)
                {
                    Camera camera = go.GetComponent<Camera>();
                    if (camera is not null && go.tag == "MainCamera" && go.activeInHierarchy)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        private float HalfWidthInWorld => orthographicSize * pixelWidth / pixelHeight;

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3(
                (position.x - c.x) / HalfWidthInWorld * pixelWidth / 2f + pixelWidth / 2f,
                (position.y - c.y) / orthographicSize * pixelHeight / 2f + pixelHeight / 2f,
                position.z - c.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3(
                (position.x - pixelWidth / 2f) / (pixelWidth / 2f) * HalfWidthInWorld + c.x,
                (position.y - pixelHeight / 2f) / (pixelHeight / 2f) * orthographicSize + c.y,
                c.z + position.z);
        }

        // Starts on the camera's plane and points along +z.
        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), Vector3.forward);
        }
    }
}
