// Stand-in for the engine's UI button, event system, timeline director and scene manager.
// Host-facing: Button.onClick.Invoke, EventSystem.pointerOverGameObject, SceneManager.builders.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            private Action m_listeners;

            public void AddListener(Action listener) => m_listeners += listener;

            public void Invoke() => m_listeners?.Invoke();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }

        /// <summary>
        /// Set by the host: whether the pointer is over a UI object.
        /// </summary>
        public bool pointerOverGameObject;

        private void OnEnable() => current = this;

        public bool IsPointerOverGameObject() => pointerOverGameObject;
    }
}

namespace UnityEngine.Playables
{
    /// <summary>
    /// Keeps its values; nothing is animated.
    /// </summary>
    public class PlayableDirector : Behaviour
    {
        public double time;
        public double duration;

        public PlayableGraph playableGraph { get; private set; }

        public void RebuildGraph() => playableGraph = new PlayableGraph();

        public void Play()
        {
        }

        public void Evaluate()
        {
        }
    }

    public class PlayableGraph
    {
        private readonly Playable m_root = new Playable();

        public Playable GetRootPlayable(int index) => m_root;
    }

    public class Playable
    {
        public double speed { get; private set; } = 1;

        public void SetSpeed(double value) => speed = value;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// Registered by the host: what builds each scene, by name.
        /// </summary>
        public static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static string s_pending;

        public static void LoadScene(string name) => s_pending = name;

        /// <summary>
        /// At the end of the frame: every root not kept is destroyed, then the scene's builder runs.
        /// </summary>
        internal static void LoadPending()
        {
            var name = s_pending;
            if (name == null)
            {
                return;
            }
            s_pending = null;
            foreach (var go in Object.s_objects.Where(o => o.transform.parent == null && !o.m_keep).ToList())
            {
                Player.DestroyNow(go);
            }
            Player.s_destroys.Clear();
            Debug.Log("SceneManager: loading " + name);
            builders[name]();
        }
    }
}
