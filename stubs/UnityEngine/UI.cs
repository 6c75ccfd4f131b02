// Stand-in for the Unity engine's UI, event system and scene loading (not Unity): widgets keep
// their values, and a Text prints each change so a run shows what a player would read.
using System;

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        private string shown = string.Empty;

        public string text
        {
            get { return shown; }
            set
            {
                shown = value;
                Console.WriteLine("[" + gameObject.name + "] " + value);
            }
        }
    }

    public class Image : MonoBehaviour
    {
        public Color color = new Color(1f, 1f, 1f);
        public float fillAmount = 1f;
        public Sprite sprite;
    }

    public class Slider : MonoBehaviour
    {
        public float value;
        public float maxValue = 1f;
    }

    public class Toggle : MonoBehaviour
    {
        public bool isOn;
    }

    public class Button : MonoBehaviour
    {
        /// <summary>
        /// The button that has the focus, as the event system would hold it.
        /// </summary>
        public static Button selected;

        public bool interactable = true;

        public virtual void Select()
        {
            selected = this;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// No scenes exist here: loading one prints its name and keeps it.
    /// </summary>
    public static class SceneManager
    {
        public static string loadedScene;

        public static void LoadScene(string sceneName)
        {
            loadedScene = sceneName;
            Console.WriteLine("[SceneManager] load " + sceneName);
        }
    }
}
