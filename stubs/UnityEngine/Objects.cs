// A plain stand-in for the Unity engine: the objects and components that the scripts in src/ use.
// Nothing is drawn or heard; the player loop in Engine.cs runs them.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        public string tag = "Untagged";
        public readonly Transform transform = new Transform();

        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            PlayerLoop.all.Add(this);
        }

        // Deactivating an object stops its coroutines, as in Unity.
        public void SetActive(bool value)
        {
            activeSelf = value;
            if (!value) PlayerLoop.StopCoroutines(this);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        // Both find active objects only.
        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            PlayerLoop.all.Where(o => o.activeSelf && o.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform
    {
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Quaternion rotation = new Quaternion(0, 0, 0, 1);

        // Euler degrees, applied z, then x, then y, as Unity does.
        public void Rotate(float x, float y, float z) =>
            rotation = rotation * (Quaternion.Turn(0, 1, 0, y) * Quaternion.Turn(1, 0, 0, x) * Quaternion.Turn(0, 0, 1, z));
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public void StartCoroutine(string methodName) =>
            PlayerLoop.StartCoroutine(this, (IEnumerator)PlayerLoop.Send(this, methodName));
    }

    // A box centred on its transform, |localScale.x| wide and |localScale.y| high.
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D { }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1);
    }

    // A blank placeholder: only its name.
    public class Sprite : Object { }

    // There is no sound device here: Play only counts that it played.
    public class AudioSource : Behaviour
    {
        public float pitch = 1;
        public float maxDistance = 500;
        public int timesPlayed;

        public void Play() => timesPlayed++;
    }

    public class ParticleSystem : Component
    {
        float velocityX;

        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule(this);

        // A copy that writes through to its system, as Unity's modules do.
        public struct VelocityOverLifetimeModule
        {
            readonly ParticleSystem system;

            internal VelocityOverLifetimeModule(ParticleSystem system) => this.system = system;

            public float x
            {
                get => system.velocityX;
                set => system.velocityX = value;
            }
        }
    }
}
