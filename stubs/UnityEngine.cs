// A plain stand-in of the Unity engine (a host, not rebuilt): only the members that the game's scripts
// and the example call, each doing plainly what the engine does. The host (the example) sets Time and
// builds the scene; there is no hierarchy maths, no physics step and no animation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        public override string ToString() => name + " (" + GetType().FullName + ")";

        // False for null and for what was destroyed, as the engine's Object is.
        public static implicit operator bool(Object o) => o is not null && !(o is Component c ? c.gameObject : o).destroyed;

        /// <summary>
        /// Unity destroys at the end of the current update loop and also removes a component passed
        /// in. Here a GameObject and its children leave the scene at once, and any other object is
        /// ignored.
        /// </summary>
        public static void Destroy(Object obj)
        {
            (obj as GameObject)?.Leave();
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            // Unity remaps references between copied objects so they point to the copy. Here each
            // component is a MemberwiseClone, so its reference fields still point at the
            // original's objects.
            GameObject copy = original.Copy(null);
            copy.name = original.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }
    }

    public class GameObject : Object
    {
        // The loaded scene: every GameObject made and not destroyed. The host clears it for a new scene.
        public static readonly List<GameObject> SceneObjects = new List<GameObject>();

        private readonly List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            SceneObjects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Unity also calls OnEnable or OnDisable on the components. Here only the flag changes.
        /// </summary>
        public void SetActive(bool value) => active = value;

        /// <summary>
        /// Unity runs Awake and OnEnable on an added component. Here nothing runs, so the host
        /// calls Start itself.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);
        public Component GetComponent(string type) => components.Find(c => c.GetType().Name == type);
        public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));

        public static GameObject Find(string name) => SceneObjects.Find(g => g.name == name && g.activeInHierarchy);

        internal GameObject Copy(Transform parent)
        {
            GameObject copy = new GameObject(name) { active = active };
            copy.transform.SetParent(parent);
            copy.transform.position = transform.position;
            copy.transform.localRotation = transform.localRotation;
            foreach (Component c in components)
                copy.components.Add(c.CopyTo(copy));
            foreach (Transform child in transform.children)
                child.gameObject.Copy(copy.transform);
            return copy;
        }

        internal void Leave()
        {
            destroyed = true;
            SceneObjects.Remove(this);
            foreach (Transform child in transform.children)
                child.gameObject.Leave();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public Component GetComponent(string type) => gameObject.GetComponent(type);
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

        internal Component CopyTo(GameObject owner)
        {
            Component c = (Component)MemberwiseClone();
            c.gameObject = owner;
            return c;
        }
    }

    public class MonoBehaviour : Component
    {
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }
        public Vector3 position;
        public Quaternion localRotation = Quaternion.identity;

        // No hierarchy maths: the world rotation is the local one.
        public Quaternion rotation { get => localRotation; set => localRotation = value; }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value.x, value.y, value.z); }

        public void SetParent(Transform value)
        {
            parent?.children.Remove(this);
            parent = value;
            value?.children.Add(this);
        }

        // Finds a child by a path such as "a/b/c", inactive ones too.
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
                if ((t = t.children.Find(c => c.name == part)) == null)
                    return null;
            return t;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 zero => new Vector3(0, 0, 0);
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    // Plain: it holds its Euler angles, each in 0 to 360 as the engine reports them.
    public struct Quaternion
    {
        private Vector3 angles;

        public static Quaternion identity => new Quaternion();
        public Vector3 eulerAngles => angles;

        public static Quaternion Euler(float x, float y, float z) => new Quaternion { angles = new Vector3(Wrap(x), Wrap(y), Wrap(z)) };

        private static float Wrap(float a) => (a % 360 + 360) % 360;
    }

    public struct Color
    {
        public float r, g, b, a;

        public static Color yellow => new Color { r = 1, g = 0.92156863f, b = 0.015686275f, a = 1 };

        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    public static class Mathf
    {
        public static float Round(float f) => MathF.Round(f);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Time
    {
        public static float deltaTime;
        public static float fixedDeltaTime = 0.02f;
    }

    public static class Gizmos
    {
        public static Color color;

        // What was drawn, for the host to read: the colour, centre and radius of each sphere.
        public static readonly List<(Color color, Vector3 center, float radius)> Drawn = new List<(Color, Vector3, float)>();

        public static void DrawSphere(Vector3 center, float radius) => Drawn.Add((color, center, radius));
    }

    public enum AvatarIKGoal { LeftFoot = 0, RightFoot = 1, LeftHand = 2, RightHand = 3 }

    public class Animator : Component
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly HashSet<string> triggers = new HashSet<string>();
        private readonly Dictionary<int, float> layerWeights = new Dictionary<int, float> { [0] = 1 };
        private readonly Dictionary<AvatarIKGoal, (float position, float rotation)> ikWeights = new Dictionary<AvatarIKGoal, (float, float)>();
        private readonly Dictionary<AvatarIKGoal, (Vector3 position, Quaternion rotation)> ikGoals = new Dictionary<AvatarIKGoal, (Vector3, Quaternion)>();

        public float speed = 1;
        public Vector3 lookAtPosition { get; private set; }
        public float lookAtWeight { get; private set; }

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.GetValueOrDefault(name);

        // A trigger stays set: there is no state machine here to use it up.
        public void SetTrigger(string name) => triggers.Add(name);
        public bool GetBool(string name) => triggers.Contains(name);

        public void SetLayerWeight(int layerIndex, float weight) => layerWeights[layerIndex] = weight;
        public float GetLayerWeight(int layerIndex) => layerWeights.GetValueOrDefault(layerIndex);

        public void SetIKPositionWeight(AvatarIKGoal goal, float value) => ikWeights[goal] = (value, GetIKRotationWeight(goal));
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) => ikWeights[goal] = (GetIKPositionWeight(goal), value);
        public float GetIKPositionWeight(AvatarIKGoal goal) => ikWeights.GetValueOrDefault(goal).position;
        public float GetIKRotationWeight(AvatarIKGoal goal) => ikWeights.GetValueOrDefault(goal).rotation;

        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) => ikGoals[goal] = (goalPosition, GetIKRotation(goal));
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) => ikGoals[goal] = (GetIKPosition(goal), goalRotation);
        public Vector3 GetIKPosition(AvatarIKGoal goal) => ikGoals.GetValueOrDefault(goal).position;
        public Quaternion GetIKRotation(AvatarIKGoal goal) => ikGoals.GetValueOrDefault(goal).rotation;

        public void SetLookAtPosition(Vector3 lookAtPosition) => this.lookAtPosition = lookAtPosition;
        public void SetLookAtWeight(float weight) => lookAtWeight = weight;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 centerOfMass;
        public float mass = 1;

        /// <summary>
        /// Unity applies a force at the next physics step. Here the velocity changes at once by
        /// force × fixedDeltaTime / mass, so up × 100 with mass 1 adds 2 to y.
        /// </summary>
        public void AddForce(Vector3 force) => velocity = velocity + force * (Time.fixedDeltaTime / mass);
    }

    public class AudioSource : Component
    {
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying never turns false again here, whereas Unity's does when playback ends.
        /// </summary>
        public void Play() => isPlaying = true;
    }
}
