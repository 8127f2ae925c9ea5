// Stand-in for the Unity engine (UnityEngine.dll), which can't be had here: only the members that the plugins
// and the game's stand-ins call, plus what the host (stubs/ValheimHost) needs to set them up. There is no
// renderer: the screen has a fixed size, a window only calls its window function, and no button is ever clicked.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class GameObject
    {
    }

    public class MonoBehaviour
    {
        /// <summary>
        /// Unity gives no GameObject to a MonoBehaviour made with new; here each one gets its own.
        /// </summary>
        public GameObject gameObject { get; } = new GameObject();
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public static class Screen
    {
        public static int width = 1920;
        public static int height = 1080;
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            func(id);
            return clientRect;
        }

        public static void Label(Rect position, string text)
        {
        }

        public static bool Button(Rect position, string text)
        {
            return false;
        }
    }

    public static class Application
    {
        /// <summary>
        /// Ends the game's process with the given exit code.
        /// </summary>
        public static void Quit(int exitCode)
        {
            Environment.Exit(exitCode);
        }
    }

    public enum KeyCode
    {
        LeftAlt,
        RightAlt
    }

    public static class Input
    {
        /// <summary>
        /// The keys that the player holds down; the host fills it.
        /// </summary>
        public static readonly HashSet<KeyCode> KeysHeld = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key)
        {
            return KeysHeld.Contains(key);
        }
    }
}
