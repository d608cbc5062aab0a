// Stand-in for the Unity engine (not rebuilt): game objects holding components, whose Awake runs
// when they are added, and a scene whose only colliders are flat floors at the listed heights.
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { HideAndDontSave = 61 }
    public enum QueryTriggerInteraction { Ignore = 1 }

    public class Object
    {
        public string name;
        public HideFlags hideFlags;
        public bool keptOnLoad; // what DontDestroyOnLoad marks

        public static void DontDestroyOnLoad(Object target) => target.keptOnLoad = true;

        /// <summary>
        /// Only the component types are copied here, as new instances with default fields. Unity
        /// clones the whole object, including field values and children.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var clone = new GameObject(original.name + "(Clone)");
            clone.transform.position = position;
            foreach (var component in original.components) clone.AddComponent(component.GetType());
            return clone;
        }
    }

    public class GameObject : Object
    {
        public GameObject(string name) => this.name = name;
        internal readonly List<Component> components = new();
        public Transform transform = new();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        internal Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            type.GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
    }

    public class MonoBehaviour : Component;

    public class Transform
    {
        public Vector3 position;
    }

    public struct Vector3(float x, float y, float z)
    {
        public float x = x, y = y, z = z;
        public static Vector3 down => new(0, -1, 0);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        public static Quaternion identity => new();
    }

    public struct RaycastHit
    {
        public Vector3 point;
    }

    public static class Physics
    {
        public static readonly List<float> floorHeights = new();

        /// <summary>
        /// The layer mask and trigger option are ignored here, and only horizontal floors can be
        /// hit, whereas Unity tests against the scene's colliders filtered by both. For example,
        /// from y 5 straight down with floor 0, the distance is (0 - 5) / -1 = 5, and the hit point
        /// is at y 0.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            var distance = floorHeights.Select(h => (h - origin.y) / direction.y).Where(d => d >= 0 && d <= maxDistance).DefaultIfEmpty(float.NaN).Min();
            hitInfo = new RaycastHit { point = origin + direction * distance };
            return !float.IsNaN(distance);
        }
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
    }

    public static class Random
    {
        public static float Range(float min, float max) => min + System.Random.Shared.NextSingle() * (max - min);
    }
}
