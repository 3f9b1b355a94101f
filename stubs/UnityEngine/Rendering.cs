// Stand-in for the Unity engine (not the engine itself): camera, rendering, animation, sound and physics components.
// They draw, play and simulate nothing: each keeps the values set on it and answers plainly.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float orthographicSize { get; set; } = 5f;

        float Focal { get { return Screen.height / 2f / (float)Math.Tan(fieldOfView * Math.PI / 360.0); } }

        /// <summary>A perspective projection through the camera's transform, looking along its forward axis.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float z = Math.Abs(v.z) < 1e-6f ? 1e-6f : v.z;
            return new Vector3(Screen.width / 2f + v.x / z * Focal, Screen.height / 2f + v.y / z * Focal, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 v = new Vector3((position.x - Screen.width / 2f) / Focal * position.z, (position.y - Screen.height / 2f) / Focal * position.z, position.z);
            return transform.position + transform.rotation * v;
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 far = ScreenToWorldPoint(new Vector3(pos.x, pos.y, 1f));
            return new Ray(transform.position, far - transform.position);
        }
    }

    public class Canvas : Behaviour
    {
    }

    public class CanvasGroup : Component
    {
        public float alpha { get; set; } = 1f;
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new Shader here, unlike Unity, whose Shader.Find returns null when no
        /// shader of that name exists.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; }

        public Shader shader { get; private set; }
        public Texture mainTexture { get; set; }
        Vector2 _offset;

        /// <summary>
        /// Empty body: the colour is dropped, where Unity sets the named colour property on the
        /// material.
        /// </summary>
        public void SetColor(string name, Color value) { }
        public void SetTexture(string name, Texture value) { if (name == "_MainTex") mainTexture = value; }
        /// <summary>
        /// The name is ignored, so every texture property shares one offset, unlike Unity, which
        /// keeps an offset for each property.
        /// </summary>
        public Vector2 GetTextureOffset(string name) { return _offset; }
        public void SetTextureOffset(string name, Vector2 value) { _offset = value; }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        internal byte[] _data;

        /// <summary>Keeps the bytes; a PNG gives its width and height from its header, anything else is no picture.</summary>
        public bool LoadImage(byte[] data)
        {
            _data = data;
            // Only a PNG is recognised, by three header bytes, where Unity's LoadImage also
            // decodes JPG.
            bool png = data != null && data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
            width = png ? data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19] : 0;
            height = png ? data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23] : 0;
            return png;
        }
    }

    public static class ImageConversion
    {
        /// <summary>
        /// Hands back the bytes last given to LoadImage, or an empty array, instead of encoding the
        /// texture's pixels as Unity does.
        /// </summary>
        public static byte[] EncodeToPNG(this Texture2D tex) { return tex._data ?? new byte[0]; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture }; }
    }

    public class Mesh : Object
    {
        /// <summary>
        /// Empty body: nothing is combined, unlike Unity, which builds this mesh from the given
        /// instances.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes) { }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
        public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }
    }

    public class Renderer : Component
    {
        Material _material;

        public bool enabled { get; set; } = true;
        public Material material { get { return _material ?? (_material = new Material(Shader.Find("Standard"))); } set { _material = value; } }
        /// <summary>
        /// Same object as material, unlike Unity, where reading material makes a copy for this
        /// renderer and sharedMaterial is the shared one.
        /// </summary>
        public Material sharedMaterial { get { return material; } set { material = value; } }
        public int sortingOrder { get; set; }
        /// <summary>
        /// A zero-size box at the position, where Unity gives the world bounds of the drawn
        /// geometry.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
        public Sprite sprite { get; set; }
    }

    public class ParticleSystem : Component
    {
        public void Play() { }
    }

    public struct AnimatorStateInfo
    {
        internal string _name;

        /// <summary>
        /// Uses string.GetHashCode of the state name, not Unity's Animator.StringToHash, so hashes
        /// will not match Unity's values.
        /// </summary>
        public int fullPathHash { get { return (_name ?? "").GetHashCode(); } }
        public bool IsName(string name) { return _name == name; }
    }

    /// <summary>Plays nothing: it keeps the parameters and the state asked for.</summary>
    public class Animator : Behaviour
    {
        readonly System.Collections.Generic.Dictionary<string, bool> _bools = new System.Collections.Generic.Dictionary<string, bool>();
        string _state;

        public void SetBool(string name, bool value) { _bools[name] = value; }
        public void SetTrigger(string name) { }
        public void Play(string stateName) { _state = stateName; }
        /// <summary>
        /// Ignored, unlike Unity, which switches to the state with that hash.
        /// </summary>
        public void Play(int stateNameHash) { }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { _name = _state }; }
    }

    public class Animation : Behaviour
    {
        /// <summary>
        /// Always false, where Unity plays the named clip and returns true when it exists.
        /// </summary>
        public bool Play(string animation) { return false; }
        public void Stop() { }
    }

    public enum AudioDataLoadState
    {
        Unloaded,
        Loading,
        Loaded,
        Failed,
    }

    /// <summary>A sound with no data: it loads at once and lasts the length it was given.</summary>
    public class AudioClip : Object
    {
        public float length { get; set; }
        public AudioDataLoadState loadState { get; private set; } = AudioDataLoadState.Unloaded;

        public bool LoadAudioData()
        {
            loadState = AudioDataLoadState.Loaded;
            return true;
        }

        public bool UnloadAudioData()
        {
            loadState = AudioDataLoadState.Unloaded;
            return true;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
    }

    public enum CollisionDetectionMode
    {
        Discrete,
        Continuous,
        ContinuousDynamic,
    }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public float angularDrag { get; set; }
    }

    public class Collision
    {
        public GameObject gameObject { get; internal set; }
    }

    public enum FontStyle
    {
        Normal,
    }

    public enum HorizontalWrapMode
    {
        Wrap,
        Overflow,
    }

    public enum TextAnchor
    {
        MiddleCenter = 4,
    }
}

namespace UnityEngine
{
    /// <summary>Plays nothing: it keeps its clip, volume and loop, and whether it was told to play.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying never falls back to false when a clip would end, unlike Unity for a clip that
        /// does not loop.
        /// </summary>
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void UnPause() { isPlaying = clip != null; }
    }
}
