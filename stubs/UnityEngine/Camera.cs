// Stand-in for UnityEngine.Camera: settings kept, and screen/viewport/world points mapped orthographically
// (orthographicSize world units per half screen height) around the camera's position and rotation. Nothing is drawn.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        Rect? m_pixelRect;

        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float fov { get { return fieldOfView; } set { fieldOfView = value; } }
        public float farClipPlane { get; set; } = 1000f;
        public RenderTexture targetTexture { get; set; }

        public Rect pixelRect
        {
            get { return m_pixelRect ?? new Rect(0f, 0f, Screen.width, Screen.height); }
            set { m_pixelRect = value; }
        }

        public float aspect { get { Rect r = pixelRect; return r.height > 0f ? r.width / r.height : 1f; } }

        public float GetScreenWidth() => pixelRect.width;
        public float GetScreenHeight() => pixelRect.height;

        // The enabled camera on an active object named "MainCamera", else the first enabled one.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera c in FindSceneObjectsOfType(typeof(Camera)))
                {
                    if (!c.enabled || !c.gameObject.activeInHierarchy) continue;
                    // Unity finds the main camera by the MainCamera tag; this stub tests the
                    // object's name instead.
                    if (c.gameObject.name == "MainCamera") return c;
                    if (first == null) first = c;
                }
                return first;
            }
        }

        float UnitsPerPixel { get { Rect r = pixelRect; return r.height > 0f ? 2f * orthographicSize / r.height : 0f; } }

        /// <summary>
        /// Always maps orthographically, with fieldOfView unused; Unity projects in perspective
        /// unless the camera is set orthographic.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect r = pixelRect;
            float k = UnitsPerPixel;
            Vector3 local = new Vector3((position.x - r.x - r.width / 2f) * k, (position.y - r.y - r.height / 2f) * k, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            float k = UnitsPerPixel;
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            if (k == 0f) return new Vector3(r.x + r.width / 2f, r.y + r.height / 2f, local.z);
            return new Vector3(local.x / k + r.x + r.width / 2f, local.y / k + r.y + r.height / 2f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return ScreenToWorldPoint(new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z));
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            Vector3 s = WorldToScreenPoint(position);
            return new Vector3(r.width != 0f ? (s.x - r.x) / r.width : 0f, r.height != 0f ? (s.y - r.y) / r.height : 0f, s.z);
        }

        public Ray ScreenPointToRay(Vector3 position) =>
            new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), transform.rotation * Vector3.forward);
    }
}
