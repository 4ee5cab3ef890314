// Stand-in for Unity's core engine (UnityEngine): Camera, Canvas, CanvasGroup, renderers, Material, Sprite, Texture.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    // An orthographic camera looking down +z: the screen spans 2*orthographicSize world units in height.
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5;
        public bool orthographic { get; set; } = true;
        public Color backgroundColor { get; set; }
        [NonSerialized] float _aspect;

        public float aspect { get => _aspect > 0 ? _aspect : (float)Screen.width / Screen.height; set => _aspect = value; }
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        public static Camera main => (Camera)Object.FindObjectsOfType(typeof(Camera)).FirstOrDefault(c => ((Camera)c).enabled && ((Camera)c).CompareTag("MainCamera"));

        /// <summary>
        /// Always maps as an orthographic camera facing +z, ignoring the orthographic flag and the
        /// camera's rotation; Unity uses a perspective projection when orthographic is false and
        /// applies the rotation.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (position.x / Screen.width - 0.5f) * 2 * orthographicSize * aspect,
                c.y + (position.y / Screen.height - 0.5f) * 2 * orthographicSize, c.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3(((position.x - c.x) / (2 * orthographicSize * aspect) + 0.5f) * Screen.width,
                ((position.y - c.y) / (2 * orthographicSize) + 0.5f) * Screen.height, position.z - c.z);
        }
    }

    public class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Material material { get; set; }
        /// <summary>
        /// Reads and writes the same field as material; in Unity, reading material gives the
        /// renderer its own copy of the shared one.
        /// </summary>
        public Material sharedMaterial { get => material; set => material = value; }
        /// <summary>
        /// True whenever the renderer is on and its object active; Unity's isVisible asks whether
        /// any camera sees the renderer.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];

        public int positionCount
        {
            get => points.Length;
            set => Array.Resize(ref points, value);
        }
        public Vector3 GetPosition(int index) => points[index];
        public void SetPosition(int index, Vector3 position) => points[index] = position;
        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < positions.Length && i < points.Length; i++)
            {
                points[i] = positions[i];
            }
        }
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public float startWidth { get; set; } = 1;
        public float endWidth { get; set; } = 1;
    }

    public class Material : Object
    {
        public Material() { }
        public Material(Material source) { name = source.name; mainTextureOffset = source.mainTextureOffset; color = source.color; }
        public Vector2 mainTextureOffset { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    // A sprite without art: a name and a size only.
    public class Sprite : Object
    {
        public Rect rect { get; set; } = new Rect(0, 0, 100, 100);
        public Texture2D texture { get; set; }
        public float pixelsPerUnit { get; set; } = 100;
    }
}
