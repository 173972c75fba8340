// Stand-in for Unity's UI, event system and scene manager (UnityEngine.UI, UnityEngine.EventSystems,
// UnityEngine.SceneManagement): only what the game's scripts and the start program use. Nothing is
// drawn; a button's action and its pointer events are plain callbacks that the start program wires.
using System;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = string.Empty;
    }

    public class CanvasScaler : Behaviour
    {
        public float matchWidthOrHeight;
    }

    public class Button : Behaviour
    {
        public Action onClick;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public void Reset()
        {
        }
    }

    /// <summary>
    /// Runs the callbacks wired for pointer down and pointer up.
    /// </summary>
    public class EventTrigger : MonoBehaviour
    {
        public Action pointerDown;
        public Action pointerUp;

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            pointerDown?.Invoke();
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            pointerUp?.Invoke();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// The named scene is laid out at the end of the frame, after every object that
    /// DontDestroyOnLoad did not keep is destroyed.
    /// </summary>
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Engine.sceneToLoad = sceneName;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            LoadScene(sceneName);
            return new AsyncOperation();
        }
    }
}
