// Stand-in for the Unity engine (not Unity itself): UI, TextMeshPro, events, the event system,
// video, the NavMesh and playables, as the game's scripts call them.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase CopyWith(Func<object, object> remap);

        /// <summary>A listener whose target the copy maps is bound to the mapped target.</summary>
        internal static D Rebind<D>(D listener, Func<object, object> remap) where D : Delegate
        {
            var target = listener.Target == null ? null : remap(listener.Target);
            return target == listener.Target ? listener : (D)Delegate.CreateDelegate(typeof(D), target, listener.Method);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke()
        {
            foreach (var l in listeners.ToList()) l();
        }

        internal override UnityEventBase CopyWith(Func<object, object> remap)
        {
            var copy = (UnityEvent)Activator.CreateInstance(GetType());
            foreach (var l in listeners) copy.listeners.Add(Rebind(l, remap));
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => listeners.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (var l in listeners.ToList()) l(arg0);
        }

        internal override UnityEventBase CopyWith(Func<object, object> remap)
        {
            var copy = (UnityEvent<T0>)Activator.CreateInstance(GetType());
            foreach (var l in listeners) copy.listeners.Add(Rebind(l, remap));
            return copy;
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent : UnityEvent { }
    }

    public class Slider : Selectable
    {
        float _value;

        public SliderEvent onValueChanged = new SliderEvent();

        public float value
        {
            get { return _value; }
            // The value is not clamped here; Unity's slider clamps it to its minimum and maximum,
            // 0 to 1 by default.
            set
            {
                if (_value == value) return;
                _value = value;
                onValueChanged.Invoke(value);
            }
        }

        public class SliderEvent : UnityEvent<float> { }
    }

    public class Shadow : Behaviour
    {
        public Vector2 effectDistance = new Vector2(1, -1);
    }

    public class Outline : Shadow { }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";
        public float fontSize = 36f;
    }

    public class TextMeshProUGUI : TMP_Text { }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
    }

    public class StandaloneInputModule : Behaviour { }
}

namespace UnityEngine.Video
{
    public class VideoClip : Object { }

    public class VideoPlayer : Behaviour
    {
        public VideoClip clip;
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
    }
}

namespace UnityEngine.Playables
{
    /// <summary>The timeline player; the host calls the scripts' timeline signals itself.</summary>
    public class PlayableDirector : Behaviour { }
}

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public bool updateRotation = true;
        public bool updateUpAxis = true;

        /// <summary>
        /// Moves the transform one step of speed times deltaTime at once and reports success;
        /// Unity's agent plans a path and moves over later frames.
        /// </summary>
        public bool SetDestination(Vector3 target)
        {
            transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
            return true;
        }
    }

    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>
        /// The area mask is ignored and the first box within maxDistance wins, whereas Unity
        /// returns the nearest point on the NavMesh.
        /// </summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit();
            foreach (var (min, max) in Engine.navMeshAreas)
            {
                var nearest = new Vector3(Math.Clamp(sourcePosition.x, min.x, max.x), Math.Clamp(sourcePosition.y, min.y, max.y), Math.Clamp(sourcePosition.z, min.z, max.z));
                if (Vector3.Distance(nearest, sourcePosition) <= maxDistance)
                {
                    hit.position = nearest;
                    return true;
                }
            }
            return false;
        }
    }
}
