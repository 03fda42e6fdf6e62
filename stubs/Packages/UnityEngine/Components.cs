// Stand-in for UnityEngine: the built-in components (camera, renderers, canvas, audio, animation, physics). They keep state and draw nothing.
using System;
using System.Collections.Generic;
using UnityEngine.Host;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Takes the first Camera that FindObjectOfType returns and ignores tags. Unity returns the
        /// first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => FindObjectOfType<Camera>();
        /// <summary>
        /// Always the same camera as main. In Unity this is the camera that is rendering right now,
        /// and null outside rendering.
        /// </summary>
        public static Camera current => main;
        public float fieldOfView { get; set; } = 60f;
        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; }
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public float aspect => (float)Screen.width / Screen.height;
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; }
        public CameraClearFlags clearFlags { get; set; }
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public void Render() { }
        /// <summary>
        /// There is no projection, so field of view, orthographic size and clip planes are ignored.
        /// The point's local offset from the camera is added to the screen centre; for example, on
        /// an 800×600 screen a local (10, -5, 3) maps to (410, 295, 3).
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 p) { var l = transform.InverseTransformPoint(p); return new Vector3(Screen.width / 2f + l.x, Screen.height / 2f + l.y, l.z); }
        public Vector3 WorldToViewportPoint(Vector3 p) { var s = WorldToScreenPoint(p); return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
        public Vector3 ScreenToWorldPoint(Vector3 p) => transform.TransformPoint(new Vector3(p.x - Screen.width / 2f, p.y - Screen.height / 2f, p.z));
        public Vector3 ViewportToWorldPoint(Vector3 p) => ScreenToWorldPoint(new Vector3(p.x * Screen.width, p.y * Screen.height, p.z));
        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
        /// <summary>
        /// Both ray methods ignore the given point and always shoot straight along the camera's
        /// forward axis. Unity's rays pass through the given pixel or viewport point.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 p) => new Ray(transform.position, transform.forward);
        public Ray ViewportPointToRay(Vector3 p) => new Ray(transform.position, transform.forward);
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider != null ? collider.transform : null;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        /// <summary>
        /// Only "UI" maps to 5, and every other name maps to 0, the Default layer. Unity returns -1
        /// for undefined names and also defines built-in layers such as Water. As a result, GetMask
        /// here sets bit 0 for each unknown name, where Unity skips such names.
        /// </summary>
        public static int NameToLayer(string name) => name == "UI" ? 5 : 0;
        public static string LayerToName(int layer) => layer == 5 ? "UI" : "Default";
        public static int GetMask(params string[] names) { var m = 0; foreach (var n in names) m |= 1 << NameToLayer(n); return m; }
    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        /// <summary>
        /// There are no colliders to test, so every raycast and cast reports no hit and returns a
        /// default RaycastHit.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hit) { hit = default; return false; }
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) { hit = default; return false; }
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask) { hit = default; return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit) { hit = default; return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance) { hit = default; return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask) { hit = default; return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) => false;
        public static RaycastHit[] RaycastAll(Ray ray) => new RaycastHit[0];
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask) => new RaycastHit[0];
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) => new RaycastHit[0];
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        /// <summary>
        /// Always a one-unit box at the transform's position, whatever the size, radius or mesh.
        /// Unity computes the shape's world-space bounds.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, Vector3.one);
    }
    public class BoxCollider : Collider { public Vector3 size { get; set; } = Vector3.one; public Vector3 center { get; set; } }
    public class SphereCollider : Collider { public float radius { get; set; } = 0.5f; }
    public class MeshCollider : Collider { public Mesh sharedMesh { get; set; } }
    public class CapsuleCollider : Collider { }

    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;
        /// <summary>
        /// No physics runs, so forces do nothing and velocity keeps whatever was assigned.
        /// MovePosition and MoveRotation set the transform at once, rather than on the next physics
        /// step as in Unity.
        /// </summary>
        public void AddForce(Vector3 f) { }
        public void AddForce(Vector3 f, ForceMode mode) { }
        public void MovePosition(Vector3 p) => transform.position = p;
        public void MoveRotation(Quaternion r) => transform.rotation = r;
    }

    public class Renderer : Component
    {
        Material[] mats = { new Material((Shader)null) };
        public bool enabled { get; set; } = true;
        /// <summary>
        /// True whenever the renderer is enabled and active, where Unity's value means that some
        /// camera sees it. SetPropertyBlock and GetPropertyBlock ignore the block.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public Material material { get => mats.Length > 0 ? mats[0] : null; set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; } }
        public Material sharedMaterial { get => material; set => material = value; }
        public Material[] materials { get => mats; set => mats = value ?? new Material[0]; }
        public Material[] sharedMaterials { get => mats; set => mats = value ?? new Material[0]; }
        public Bounds bounds => new Bounds(transform.position, Vector3.one);
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool receiveShadows { get; set; }
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; }
        public void SetPropertyBlock(MaterialPropertyBlock block) { }
        public void GetPropertyBlock(MaterialPropertyBlock block) { }
    }

    public class MaterialPropertyBlock
    {
        public void SetColor(string n, Color c) { }
        public void SetFloat(string n, float f) { }
        public void SetTexture(string n, Texture t) { }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh { get; set; } public void SetBlendShapeWeight(int index, float value) { } }
    public class MeshFilter : Component { public Mesh mesh { get; set; } = new Mesh(); public Mesh sharedMesh { get => mesh; set => mesh = value; } }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public Vector2 size { get; set; }
    }
    public class ParticleSystemRenderer : Renderer { }
    public class TrailRenderer : Renderer { public float time { get; set; } public void Clear() { } }

    public enum LineAlignment { View, TransformZ }
    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];
        public int positionCount { get => points.Length; set => Array.Resize(ref points, value); }
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public bool useWorldSpace { get; set; } = true;
        public bool loop { get; set; }
        public LineAlignment alignment { get; set; }
        public AnimationCurve widthCurve { get; set; } = new AnimationCurve();
        public Gradient colorGradient { get; set; } = new Gradient();
        /// <summary>
        /// An index past the end grows positionCount to index + 1; for example, SetPosition(4, p)
        /// on an empty line gives five positions. Unity does not grow the line for an index out of
        /// range.
        /// </summary>
        public void SetPosition(int index, Vector3 position) { if (index >= points.Length) positionCount = index + 1; points[index] = position; }
        public Vector3 GetPosition(int index) => points[index];
        /// <summary>
        /// Replaces the whole array, so positionCount becomes positions.Length. Unity writes at
        /// most positionCount points and leaves the count unchanged.
        /// </summary>
        public void SetPositions(Vector3[] positions) { points = (Vector3[])positions.Clone(); }
        public int GetPositions(Vector3[] positions) { Array.Copy(points, positions, Math.Min(points.Length, positions.Length)); return points.Length; }
        public void SetVertexCount(int count) => positionCount = count;
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys { get; set; }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
        public int length => keys.Length;
        /// <summary>
        /// A key is added even when one already exists at that time. Unity refuses it and returns
        /// -1. The returned index is that of the first key at this time.
        /// </summary>
        public int AddKey(float time, float value) { var l = new List<Keyframe>(keys) { new Keyframe(time, value) }; l.Sort((a, b) => a.time.CompareTo(b.time)); keys = l.ToArray(); return l.FindIndex(k => k.time == time); }
        /// <summary>
        /// Interpolates linearly and ignores tangents, where Unity uses the tangents for a curved
        /// segment. For example, keys (0, 0) and (2, 10) give 2.5 at time 0.5, and times outside
        /// the keys clamp to the end values.
        /// </summary>
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (var i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                    return Mathf.Lerp(keys[i - 1].value, keys[i].value, Mathf.InverseLerp(keys[i - 1].time, keys[i].time, time));
            return keys[keys.Length - 1].value;
        }
        public static AnimationCurve Linear(float t0, float v0, float t1, float v1) => new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1));
        /// <summary>
        /// Identical to Linear here. Unity's EaseInOut has flat tangents, so it starts and ends
        /// smoothly.
        /// </summary>
        public static AnimationCurve EaseInOut(float t0, float v0, float t1, float v1) => Linear(t0, v0, t1, v1);
    }

    [Serializable]
    public struct GradientColorKey { public Color color; public float time; public GradientColorKey(Color c, float t) { color = c; time = t; } }
    [Serializable]
    public struct GradientAlphaKey { public float alpha; public float time; public GradientAlphaKey(float a, float t) { alpha = a; time = t; } }
    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys { get; set; } = { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) };
        public GradientAlphaKey[] alphaKeys { get; set; } = { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) };
        public void SetKeys(GradientColorKey[] c, GradientAlphaKey[] a) { colorKeys = c; alphaKeys = a; }
        /// <summary>
        /// Only colorKeys are read, so alphaKeys have no effect and alpha comes from the color
        /// keys. Unity applies the alpha keys as well. Before the second key the result lerps from
        /// the first; past the last key it is the last key's color.
        /// </summary>
        public Color Evaluate(float t)
        {
            var c = colorKeys[0].color;
            for (var i = 1; i < colorKeys.Length; i++)
                if (t <= colorKeys[i].time) { c = Color.Lerp(colorKeys[i - 1].color, colorKeys[i].color, Mathf.InverseLerp(colorKeys[i - 1].time, colorKeys[i].time, t)); break; }
                else c = colorKeys[i].color;
            return c;
        }
    }

    public enum LightType { Spot, Directional, Point, Area }
    public enum LightShadows { None, Hard, Soft }
    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Directional;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public LightShadows shadows { get; set; }
        public float shadowStrength { get; set; } = 1f;
        public int shadowCustomResolution { get; set; } = -1;
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public bool overrideSorting { get; set; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public float planeDistance { get; set; } = 100f;
        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;
        public Canvas rootCanvas { get { var c = this; for (var t = transform.parent; t != null; t = t.parent) { var p = t.GetComponent<Canvas>(); if (p != null) c = p; } return c; } }
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public sealed class CanvasRenderer : Component
    {
        public void SetAlpha(float alpha) { }
        /// <summary>
        /// Always 1, whatever SetAlpha was given. Unity returns the alpha that was last set.
        /// </summary>
        public float GetAlpha() => 1f;
        public void SetColor(Color c) { }
        public bool cull { get; set; }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float time { get; set; }
        public int timeSamples { get; set; }
        public float spatialBlend { get; set; }
        public int priority { get; set; } = 128;
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying becomes true only when a clip is set, and time never advances, so it stays
        /// true until Stop or Pause. The delay arguments are ignored and PlayOneShot plays nothing.
        /// </summary>
        public void Play() { isPlaying = clip != null; time = 0; }
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) => Play();
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;
        public void UnPause() => isPlaying = clip != null;
    }

    public class RuntimeAnimatorController : Object { }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public Avatar avatar { get; set; }
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public string CurrentState { get; private set; } = "";
        public void SetBool(string n, bool v) => parameters[n] = v;
        public bool GetBool(string n) => parameters.TryGetValue(n, out var v) && v is bool b && b;
        public void SetFloat(string n, float v) => parameters[n] = v;
        public void SetFloat(string n, float v, float dampTime, float deltaTime) => parameters[n] = v;
        public float GetFloat(string n) => parameters.TryGetValue(n, out var v) && v is float f ? f : 0f;
        public void SetInteger(string n, int v) => parameters[n] = v;
        public int GetInteger(string n) => parameters.TryGetValue(n, out var v) && v is int i ? i : 0;
        /// <summary>
        /// A trigger stays set until ResetTrigger, and GetBool reads it as true. Unity clears a
        /// trigger once a transition consumes it. There is no state machine, so Play and CrossFade
        /// just record the state name.
        /// </summary>
        public void SetTrigger(string n) => parameters[n] = true;
        public void ResetTrigger(string n) => parameters.Remove(n);
        /// <summary>
        /// The int overloads store under the id's decimal text, so an id from StringToHash names a
        /// different entry than the string it came from. For example, SetBool(StringToHash("run"),
        /// true) leaves GetBool("run") false.
        /// </summary>
        public void SetBool(int id, bool v) => parameters[id.ToString()] = v;
        public void SetFloat(int id, float v) => parameters[id.ToString()] = v;
        public void SetTrigger(int id) => parameters[id.ToString()] = true;
        public void Play(string stateName) => CurrentState = stateName;
        public void Play(string stateName, int layer) => CurrentState = stateName;
        public void Play(string stateName, int layer, float normalizedTime) => CurrentState = stateName;
        public void CrossFade(string stateName, float duration) => CurrentState = stateName;
        public void CrossFadeInFixedTime(string stateName, float duration) => CurrentState = stateName;
        public void Rebind() { }
        public void Update(float deltaTime) { }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo(CurrentState);
        /// <summary>
        /// Uses string.GetHashCode, which gives other values than Unity's hash. On .NET Core that
        /// value can also change between runs.
        /// </summary>
        public static int StringToHash(string name) => name.GetHashCode();
    }

    public struct AnimatorStateInfo
    {
        readonly string state;
        internal AnimatorStateInfo(string state) { this.state = state; }
        public bool IsName(string name) => state == name;
        /// <summary>
        /// A fixed value, whatever was played. Unity reports progress through the state, which here
        /// would always read as finished with zero length.
        /// </summary>
        public float normalizedTime => 1f;
        public float length => 0f;
        public float speed => 1f;
    }

    public class Avatar : Object { }

    public class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }
        public AnimationClip clip { get; set; }
        /// <summary>
        /// Returns true but leaves isPlaying false, and IsPlaying always returns false. In Unity,
        /// playback starts and isPlaying turns true.
        /// </summary>
        public bool Play() { isPlaying = false; return true; }
        public bool Play(string animation) { isPlaying = false; return true; }
        public void Stop() => isPlaying = false;
        public bool IsPlaying(string name) => false;
    }
    public class AnimationClip : Object { public float length { get; set; } }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool isStopped => !isPlaying;
        /// <summary>
        /// Each read returns a new MainModule whose setters drop the value and whose getters return
        /// fixed values. In Unity, writes through main change the particle system.
        /// </summary>
        public MainModule main => new MainModule();
        public float startLifetime { get; set; } = 1f;
        public void Play() => isPlaying = true;
        public void Play(bool withChildren) => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Stop(bool withChildren) => isPlaying = false;
        public void Pause() => isPlaying = false;
        public void Clear() { }
        public void Emit(int count) { }
        public void Simulate(float t) { }
        public struct MainModule
        {
            public float duration { get => 1f; set { } }
            public bool loop { get => false; set { } }
            public MinMaxGradient startColor { get => default; set { } }
            public MinMaxCurve startSize { get => default; set { } }
            public MinMaxCurve startSpeed { get => default; set { } }
            public float simulationSpeed { get => 1f; set { } }
        }
        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color c) { color = c; }
            public static implicit operator MinMaxGradient(Color c) => new MinMaxGradient(c);
        }
        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float v) { constant = v; }
            public static implicit operator MinMaxCurve(float v) => new MinMaxCurve(v);
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
        /// <summary>
        /// Returns one new group named after subPath, whatever the mixer holds. Unity returns only
        /// matching groups, and possibly none. GetFloat finds only names that were set before
        /// through SetFloat.
        /// </summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath) => new[] { new AudioMixerGroup { name = subPath } };
    }
    public class AudioMixerGroup : Object { public AudioMixer audioMixer { get; set; } }
}
