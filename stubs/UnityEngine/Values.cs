// Stand-in for the Unity engine (no registry serves it): its value types and static services,
// with only the members that the game, its plug-ins and the host use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public static Vector2 zero { get { return new Vector2(0, 0); } }

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector3(Vector2 v)
        {
            return new Vector3(v.x, v.y, 0);
        }

        public static implicit operator Vector2(Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Quaternion
    {
        public static Quaternion identity { get { return new Quaternion(); } }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Random
    {
        private static System.Random random = new System.Random();

        public static void InitState(int seed)
        {
            random = new System.Random(seed);
        }

        /// <summary>The upper bound is left out, as in Unity.</summary>
        public static int Range(int min, int max)
        {
            return random.Next(min, max);
        }
    }

    public static class Time
    {
        /// <summary>
        /// A writable field here, unlike Unity, where Time.time is read-only and advanced by the
        /// engine.
        /// </summary>
        public static float time;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Application
    {
        public static void OpenURL(string url)
        {
            // This stub only logs the address, while Unity opens it in the browser.
            Debug.Log("OpenURL " + url);
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier = "device";
    }

    /// <summary>The host presses and releases; a press or release counts for one frame.</summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        private static bool down;
        private static bool up;

        public static bool GetMouseButtonDown(int button)
        {
            // The button number is ignored here, unlike Unity, which reports each mouse button on
            // its own.
            return down;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return up;
        }

        public static void press(Vector3 position)
        {
            mousePosition = position;
            down = true;
        }

        public static void release()
        {
            up = true;
        }

        internal static void endFrame()
        {
            down = up = false;
        }
    }

    public struct RaycastHit2D
    {
        public Transform transform;

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.transform != null;
        }
    }

    public static class Physics2D
    {
        /// <summary>With a zero direction: the active object whose enabled BoxCollider2D holds the point.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            // The direction is ignored and only BoxCollider2D boxes around active objects'
            // positions are tested, whereas Unity casts along the direction against every 2D
            // collider.
            foreach (GameObject o in GameObject.scene.Where(o => o.activeInHierarchy))
            {
                BoxCollider2D box = o.GetComponent<BoxCollider2D>();
                Vector3 p = o.transform.position;
                if (box != null && box.enabled && Math.Abs(origin.x - p.x) <= box.size.x / 2 && Math.Abs(origin.y - p.y) <= box.size.y / 2)
                {
                    return new RaycastHit2D { transform = o.transform };
                }
            }
            return new RaycastHit2D();
        }
    }

    /// <summary>Values are kept in a file (path), so that they last from one start to the next.</summary>
    public static class PlayerPrefs
    {
        public static string path = "PlayerPrefs.txt";

        private static Dictionary<string, string> read()
        {
            return File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
        }

        public static int GetInt(string key, int defaultValue)
        {
            string value;
            return read().TryGetValue(key, out value) ? int.Parse(value) : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Dictionary<string, string> values = read();
            values[key] = value.ToString();
            File.WriteAllLines(path, values.Select(p => p.Key + "=" + p.Value));
        }
    }
}
