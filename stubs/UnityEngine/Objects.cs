// Stand-in for the game engine's objects and components (UnityEngine), written for this project.
// Nothing is rendered or heard: sprites, textures, animators and sounds keep the state that the
// game sets, and the start (example/) reads it back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// A new active object with fresh components of the original's types; each component gets
        /// the original's public fields that hold values, strings or engine objects, so that lists
        /// and other references stay the clone's own.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            GameObject clone = new GameObject(original.name);
            clone.transform.parent = parent;
            clone.transform.localScale = original.transform.localScale;
            clone.transform.position = position;
            foreach (Component source in original.components)
            {
                if (source is Transform)
                    continue;
                Component copy = clone.AddComponent(source.GetType(), false);
                foreach (FieldInfo field in source.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (field.FieldType.IsValueType || field.FieldType == typeof(string) || typeof(Object).IsAssignableFrom(field.FieldType))
                        field.SetValue(copy, field.GetValue(source));
                }
            }
            foreach (Component copy in clone.components.ToArray())
                Engine.Awake(copy);
            return clone;
        }

        public static GameObject Instantiate(GameObject original)
        {
            return Instantiate(original, original.transform.position, Quaternion.identity);
        }

        /// <summary>The object leaves the scene at the end of the frame.</summary>
        public static void Destroy(GameObject obj) { Engine.destroyed.Add(obj); }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; private set; }
        public bool activeSelf { get; private set; }

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            activeSelf = true;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        /// <summary>An inactive object runs no script and shows nothing; the start keeps its prefabs so.</summary>
        public void SetActive(bool value) { activeSelf = value; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T), true); }

        internal Component AddComponent(Type type, bool awake)
        {
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            component.name = name;
            if (component is Transform && transform != null)
            {
                ((Transform)component).CopyFrom(transform);
                components.Remove(transform);
                transform = (Transform)component;
            }
            components.Add(component);
            if (awake)
                Engine.Awake(component);
            return component;
        }

        public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }

        public Component GetComponent(Type type) { return components.Find(type.IsInstanceOfType); }

        public List<T> GetComponents<T>() where T : class
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
                if (c is T)
                    found.Add(c as T);
            return found;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) { Console.WriteLine(message); }

        public void StartCoroutine(IEnumerator routine) { Engine.coroutines.Add(new Engine.Coroutine(this, routine)); }

        /// <summary>Stops the run of this same enumerator only.</summary>
        public void StopCoroutine(IEnumerator routine) { Engine.coroutines.RemoveAll(c => c.routine == routine); }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
        public Transform parent;

        /// <summary>The place in the world: the parent's place plus this local offset.</summary>
        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : new Vector3(value.x - parent.position.x, value.y - parent.position.y, value.z - parent.position.z); }
        }

        internal void CopyFrom(Transform other)
        {
            localPosition = other.localPosition;
            localScale = other.localScale;
            parent = other.parent;
        }
    }

    public class RectTransform : Transform { }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        public int width { get; private set; }
        public int height { get; private set; }
        readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && x < width && y >= 0 && y < height)
                pixels[y * width + x] = color;
        }

        public Color GetPixel(int x, int y) { return pixels[y * width + x]; }

        /// <summary>Pixels are kept as they are set; nothing is uploaded.</summary>
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, name = texture.name }; }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
        public int sortingOrder;
    }

    public class Canvas : Behaviour { }

    public class Animator : Behaviour
    {
        public readonly SortedDictionary<string, bool> flags = new SortedDictionary<string, bool>();
        public void SetBool(string flagName, bool value) { flags[flagName] = value; }
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public bool loop;
        public bool isPlaying { get; private set; }
        /// <summary>How often Play was called since the start last read and cleared it.</summary>
        public int timesPlayed;

        public void Play() { isPlaying = true; timesPlayed++; }
        public void Stop() { isPlaying = false; }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
