// Stand-in for the Unity engine, which runs only in the Unity editor: the members main.cs and the
// host call; the host plays the physics.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

        public static Vector3 zero => new Vector3();
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public static Quaternion identity => new Quaternion { w = 1f };
    }

    public static class Mathf
    {
        public static int FloorToInt(float f) => (int)Math.Floor(f);
    }

    public static class Random
    {
        public static float value => (float)System.Random.Shared.NextDouble();
    }

    public enum KeyCode { UpArrow, DownArrow, RightArrow, LeftArrow }

    public static class Input
    {
        // Set by the host.
        public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
    }

    public class Object
    {
        // What Instantiate made: prefabs are assets, not in the scene.
        protected static readonly List<GameObject> scene = new List<GameObject>();

        /// <summary>
        /// Copies only the tag, adds a Collider and ignores the rotation; Unity clones every
        /// component and names the copy with "(Clone)".
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            // Targets are trigger colliders.
            GameObject copy = new GameObject { tag = original.tag };
            copy.AddComponent<Collider>();
            copy.transform.position = position;
            scene.Add(copy);
            return copy;
        }

        /// <summary>
        /// Removes at once, where Unity destroys at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj) => scene.Remove(obj as GameObject);
    }

    public class GameObject : Object
    {
        public string name, tag;
        public readonly Transform transform;
        private readonly List<Component> components = new List<Component>();

        public GameObject() => transform = AddComponent<Transform>();

        /// <summary>
        /// Searches only Instantiate's copies; Unity also finds objects made with new GameObject,
        /// and throws on an undefined tag.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => scene.FindAll(found => found.tag == tag).ToArray();

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component => (T)components.Find(component => component is T);
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component { }

    public class Collider : Component { }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
    }

    public class Transform : Component
    {
        // No parents; the agent turns about y alone, and a yaw of 90 faces +x.
        public Vector3 position, eulerAngles;
        public Vector3 localPosition { get => position; set => position = value; }

        private float yaw => eulerAngles.y * (float)Math.PI / 180f;
        public Quaternion rotation => new Quaternion { y = (float)Math.Sin(yaw / 2f), w = (float)Math.Cos(yaw / 2f) };
        public Vector3 forward => new Vector3((float)Math.Sin(yaw), 0f, (float)Math.Cos(yaw));
    }
}
