// Stand-in for the Unity engine, the host program these scripts run in; it is not rebuilt. This file
// holds its value types, its components without behaviour of their own (camera, audio, sprites) and
// its static services (time, screen, input, log, application), each with the members the game calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero { get { return new Vector2(0, 0); } }
        public static Vector2 one { get { return new Vector2(1, 1); } }

        public static Vector2 operator *(Vector2 a, float d)
        {
            return new Vector2(a.x * d, a.y * d);
        }

        public static implicit operator Vector3(Vector2 v)
        {
            return new Vector3(v.x, v.y, 0);
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 one { get { return new Vector3(1, 1, 1); } }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color black { get { return new Color(0, 0, 0, 1); } }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public class Camera : Behaviour
    {
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 1);
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }

    public class AudioClip : Object
    {
    }

    /// <summary>Keeps what it is told to play; there is no sound device.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class Texture2D : Object
    {
        public int width { get; private set; }
        public int height { get; private set; }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>The whole texture is shown; the engine would crop it to rect around pivot.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture };
        }
    }

    public static class Time
    {
        public static float time;
        public static float deltaTime;
        public static int frameCount;
        public static float fixedDeltaTime = 0.02f;
        public static float maximumDeltaTime = 0.3333333f;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public static class SystemInfo
    {
        public static string deviceModel = "PC";
    }

    /// <summary>Log lines go to the trace listeners, as the player log of the engine.</summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            System.Diagnostics.Trace.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            System.Diagnostics.Trace.WriteLine("Warning: " + message);
        }
    }

    public enum RuntimePlatform
    {
        OSXPlayer, IPhonePlayer, LinuxPlayer
    }

    public static class Application
    {
        public static string version = "1.0";
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static bool isMobilePlatform = false;
        public static bool isEditor = false;

        /// <summary>The last URL opened.</summary>
        public static string lastURL;

        /// <summary>Raised by Quit; the host ends on it.</summary>
        public static event Action quitting;

        /// <summary>Prints the URL, where a device would open it in its browser or store.</summary>
        public static void OpenURL(string url)
        {
            lastURL = url;
            Console.WriteLine("OpenURL " + url);
        }

        public static void Quit()
        {
            quitting?.Invoke();
        }
    }

    public enum TouchPhase
    {
        Began, Moved, Stationary, Ended, Canceled
    }

    public struct Touch
    {
        public TouchPhase phase;
    }

    /// <summary>
    /// The host presses and releases the primary button through mousePressed and puts fingers in
    /// touches; a press is "down" in the first frame that sees it, a release "up" likewise.
    /// </summary>
    public static class Input
    {
        public static bool mousePressed;
        public static List<Touch> touches = new List<Touch>();
        private static bool pressedLastFrame;

        public static int touchCount { get { return touches.Count; } }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && mousePressed && !pressedLastFrame;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && !mousePressed && pressedLastFrame;
        }

        internal static void EndFrame()
        {
            pressedLastFrame = mousePressed;
        }
    }
}
