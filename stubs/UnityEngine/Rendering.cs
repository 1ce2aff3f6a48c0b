// Part of the plain stand-in of the Unity engine: rendering types, cameras, the screen and UI layout; nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] materials = new Material[0];
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public void SetBlendShapeWeight(int index, float value)
        {
        }
    }

    // Shaders do not run: a material only takes the values that are set on it.
    public class Material : Object
    {
        /// <summary>
        /// The shader argument is ignored, where Unity makes it the material's shader.
        /// </summary>
        public Material(Shader shader)
        {
        }

        public void SetFloat(string name, float value)
        {
        }

        public void SetColor(string name, Color value)
        {
        }

        public void SetTexture(string name, Texture value)
        {
        }

        public void SetTextureOffset(string name, Vector2 value)
        {
        }
    }

    public class Shader : Object
    {
    }

    public class Texture : Object
    {
    }

    public enum TextureFormat
    {
        ARGB32 = 5
    }

    public enum TextureWrapMode
    {
        Clamp = 1
    }

    public class Texture2D : Texture
    {
        readonly int w;
        readonly int h;
        public TextureWrapMode wrapMode;

        public Texture2D(int width, int height)
        {
            w = width;
            h = height;
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
        {
        }

        public int width
        {
            get { return w; }
        }

        public int height
        {
            get { return h; }
        }

        /// <summary>
        /// The colour is dropped, where Unity stores the pixel in the texture.
        /// </summary>
        public void SetPixel(int x, int y, Color color)
        {
        }

        public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
        {
        }
    }

    public class Sprite : Object
    {
        Texture2D spriteTexture;
        internal Rect rect;

        public Texture2D texture
        {
            get { return spriteTexture; }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The pivot argument is dropped, where Unity keeps it as the sprite's pivot.
            return new Sprite { spriteTexture = texture, rect = rect };
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float orthographicSize = 5f;

        // The camera of the object tagged "MainCamera"; null when there is none (no scene is loaded).
        public static Camera main
        {
            get
            {
                GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
                return go != null ? go.GetComponent<Camera>() : null;
            }
        }

        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }
    }

    // A screen of a fixed plain size.
    public static class Screen
    {
        public static int sleepTimeout;

        public static int width
        {
            get { return 1280; }
        }

        internal static int height
        {
            get { return 720; }
        }
    }

    public enum TextAnchor
    {
        MiddleCenter = 4
    }

    public class Font : Object
    {
    }

    public class TextAsset : Object
    {
    }

    public class GUIContent
    {
        public string text;

        public GUIContent()
        {
            text = "";
        }

        public GUIContent(string text)
        {
            this.text = text;
        }
    }

    // Immediate-mode GUI: nothing is shown and no input arrives, so controls keep their values.
    public static class GUI
    {
        public static bool Button(Rect position, string text)
        {
            return false;
        }

        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
        {
            return value;
        }
    }

    public static class Gizmos
    {
        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }

    public class Canvas : Behaviour
    {
        public int sortingOrder;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    public class ParticleSystem : Component
    {
        public Color startColor = Color.white;
    }

    // A UI transform: a box of sizeDelta around its pivot, placed by anchoredPosition from its anchors in the parent's box.
    public class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta;

        public Rect rect
        {
            get
            {
                Vector2 parentSize = ParentRect().size;
                Vector2 size = new Vector2(sizeDelta.x + (anchorMax.x - anchorMin.x) * parentSize.x,
                                           sizeDelta.y + (anchorMax.y - anchorMin.y) * parentSize.y);
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 anchoredPosition
        {
            get { return (Vector2)localPosition - AnchorPoint(); }
            set
            {
                Vector2 p = value + AnchorPoint();
                localPosition = new Vector3(p.x, p.y, localPosition.z);
            }
        }

        Rect ParentRect()
        {
            RectTransform p = parent as RectTransform;
            return p != null ? p.rect : new Rect(0f, 0f, 0f, 0f);
        }

        // The point in the parent's box that anchoredPosition is measured from.
        Vector2 AnchorPoint()
        {
            Rect r = ParentRect();
            return new Vector2(r.x + (anchorMin.x + (anchorMax.x - anchorMin.x) * pivot.x) * r.width,
                               r.y + (anchorMin.y + (anchorMax.y - anchorMin.y) * pivot.y) * r.height);
        }
    }

    // With no camera (a screen-space overlay canvas) screen points are world points.
    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            // The camera argument is ignored, so the world point comes back unchanged even when a
            // camera is given, where Unity projects the point through that camera.
            return worldPoint;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 s = rect.lossyScale;
            Vector3 p = Quaternion.Inverse(rect.rotation).Rotate(new Vector3(screenPoint.x, screenPoint.y, rect.position.z) - rect.position);
            localPoint = new Vector2(s.x == 0f ? 0f : p.x / s.x, s.y == 0f ? 0f : p.y / s.y);
            // This stub always returns true and never uses the camera, where Unity casts a ray
            // through a given camera and returns false when the ray misses the rectangle's plane.
            return true;
        }
    }
}
