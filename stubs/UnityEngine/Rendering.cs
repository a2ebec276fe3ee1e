// Stand-in for the Unity engine's animation and rendering components (Animator, Camera, Material, Renderer, SpriteRenderer,
// Canvas, RectTransform) and ScriptableObject: they keep their values and draw nothing (written for this project).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Keeps parameters and layer weights; plays no clip. Its only motion is rootMotion, a constant
    /// motion per second in the object's own space that the host gives; while it is set, states are tagged Motion.</summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        private readonly HashSet<string> _triggers = new HashSet<string>();
        private readonly Dictionary<int, float> _layerWeights = new Dictionary<int, float> { { 0, 1f } };

        public bool applyRootMotion;
        public Vector3 rootMotion;

        public float GetFloat(string name) => _floats.TryGetValue(name, out var v) ? v : 0f;
        public void SetFloat(string name, float value) => _floats[name] = value;
        public void SetBool(string name, bool value) => _bools[name] = value;
        public void SetTrigger(string name) => _triggers.Add(name);
        public float GetLayerWeight(int layerIndex) => _layerWeights.TryGetValue(layerIndex, out var v) ? v : 0f;
        public void SetLayerWeight(int layerIndex, float weight) => _layerWeights[layerIndex] = weight;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { motion = rootMotion != Vector3.zero };
        public void ApplyBuiltinRootMotion() => transform.position += transform.rotation * rootMotion * Time.deltaTime;
    }

    public struct AnimatorStateInfo
    {
        internal bool motion;
        public bool IsTag(string tag) => motion && tag == "Motion";
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
    }

    public class Material
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        private Material _material;
        public Material material => _material ??= new Material();
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay, ScreenSpaceCamera
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
    }

    public class RectTransform : Component
    {
        public Vector2 sizeDelta;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }
}
