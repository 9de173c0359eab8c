// Stand-in for Unity's scene manager, UI and input system packages, as the scripts in src/ call them.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        // The scenes of the build, each a method that builds it: registered by example/.
        public static Action[] scenesInBuild;
        public static Action<Scene> sceneLoaded;
        internal static int pending = -1;
        static Scene active;

        public static Scene GetActiveScene() => active;

        // Loads at the end of the frame, as Unity does.
        public static void LoadScene(int sceneBuildIndex) => pending = sceneBuildIndex;

        internal static void Loaded(int index)
        {
            active = new Scene { buildIndex = index };
            sceneLoaded?.Invoke(active);
        }
    }
}

namespace UnityEngine.UI
{
    public class Slider : MonoBehaviour
    {
        float current;
        public float minValue, maxValue = 1;

        public float value
        {
            get => current;
            set => current = Mathf.Clamp(value, minValue, maxValue);
        }
    }

    public class Toggle : MonoBehaviour
    {
        public bool isOn = true;
    }
}

namespace UnityEngine.InputSystem
{
    public class InputValue
    {
        readonly object value;
        public InputValue(object value) => this.value = value;
        public T Get<T>() => (T)value;
    }

    public class InputActionMap
    {
        internal readonly string[] actions;
        public bool enabled { get; private set; }

        public InputActionMap(string name, params string[] actions) => this.actions = actions;

        public void Enable() => enabled = true;
        public void Disable() => enabled = false;
    }

    // Behaves as Unity's PlayerInput set to Send Messages: an action of its map reaches the scripts
    // of its GameObject as the message "On" + the action's name.
    public class PlayerInput : MonoBehaviour
    {
        public InputActionMap actions;

        // Refuses an action that its map lacks.
        public bool Trigger(string action, float value)
        {
            if (!actions.actions.Contains(action)) return false;
            gameObject.SendMessage("On" + action, new InputValue(value));
            return true;
        }
    }
}
