// Stand-in for the Unity engine's UI, events, event system and scene manager, with the members the
// game calls. Nothing is drawn: a Text keeps its text and an Image its sprite, for the host to show.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class Text : Graphic
    {
        public string text;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Button : Behaviour
    {
        public void Select()
        {
            EventSystems.EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    public class InputField : Behaviour
    {
        public string text = string.Empty;
    }

    public class LayoutGroup : Behaviour
    {
    }

    public class ContentSizeFitter : Behaviour
    {
    }

    public class LayoutElement : Behaviour
    {
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        private readonly List<Action> listeners = new List<Action>();

        public void AddListener(Action call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (var call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current = new EventSystem();

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected)
        {
            currentSelectedGameObject = selected;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single, Additive
    }

    public static class SceneManager
    {
        /// <summary>
        /// Single first destroys every object not kept with DontDestroyOnLoad; the scene the host
        /// registered under sceneName is built at the end of the frame.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Engine.LoadScene(sceneName, mode == LoadSceneMode.Single);
        }
    }
}

// Imported by the game's scripts, which use nothing of it.
namespace UnityEngine.Networking
{
}
