// Stand-in for UnityEngine (Unity engine): Animator, RuntimeAnimatorController, AnimationClip, AnimationEvent, StateMachineBehaviour, AnimatorStateInfo.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }
    }

    public class AnimationClip : Object
    {
        readonly List<AnimationEvent> eventList = new List<AnimationEvent>();

        // Host: setter, as the clip's length comes from its keys in Unity.
        public float length { get; set; }
        // Host: setter, as it comes from the clip's import settings in Unity.
        public bool isLooping { get; set; }

        public AnimationEvent[] events
        {
            get => eventList.ToArray();
            set
            {
                eventList.Clear();
                foreach (AnimationEvent e in value) AddEvent(e);
            }
        }

        // Kept in time order, so a playing clip fires them in turn.
        public void AddEvent(AnimationEvent evt)
        {
            int i = eventList.FindLastIndex(e => e.time <= evt.time);
            eventList.Insert(i + 1, evt);
        }
    }

    public class RuntimeAnimatorController : Object
    {
        internal readonly List<AnimationClip> clips;
        internal readonly Dictionary<string, List<StateMachineBehaviour>> behaviours = new Dictionary<string, List<StateMachineBehaviour>>();
        internal readonly Dictionary<string, bool> defaults = new Dictionary<string, bool>();

        // Host: a controller is an asset in Unity; here it is its states, one clip a state, the first the default.
        public RuntimeAnimatorController(params AnimationClip[] clips) => this.clips = new List<AnimationClip>(clips);

        public AnimationClip[] animationClips => clips.ToArray();

        // Host: attaches a behaviour to a state, as the Animator window does.
        public void AddBehaviour(string stateName, StateMachineBehaviour behaviour)
        {
            if (!behaviours.TryGetValue(stateName, out var list)) behaviours[stateName] = list = new List<StateMachineBehaviour>();
            list.Add(behaviour);
        }

        // Host: a bool parameter's default value, as the Animator window's parameter list holds it.
        public void SetDefault(string name, bool value) => defaults[name] = value;
    }

    public struct AnimatorStateInfo
    {
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    // A plain player: a state is a clip; a bool turned true, a trigger or Play enters the clip of that name.
    public class Animator : Behaviour
    {
        [SerializeField] RuntimeAnimatorController m_Controller;
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        AnimationClip clip;
        float clipTime;
        bool fresh;
        int entered;

        public RuntimeAnimatorController runtimeAnimatorController { get => m_Controller; set => m_Controller = value; }

        public void SetBool(string name, bool value)
        {
            bool was = GetBool(name);
            parameters[name] = value;
            if (value && !was) Enter(name);
        }

        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && v is true;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public int GetInteger(string name) => parameters.TryGetValue(name, out object v) && v is int i ? i : 0;
        public void SetFloat(string name, float value) => parameters[name] = value;

        // A trigger stays set until a state takes it.
        public void SetTrigger(string name) => parameters[name] = !Enter(name);
        public void ResetTrigger(string name) => parameters[name] = false;

        public void Play(string stateName) => Enter(stateName);

        void OnEnable()
        {
            if (m_Controller != null && m_Controller.clips.Count > 0) Enter(m_Controller.clips[0].name);
            // The parameters take their defaults on enable: a bool that starts true enters its state.
            if (m_Controller != null) foreach (var p in m_Controller.defaults) SetBool(p.Key, p.Value);
        }

        // Unity resets the controller's parameters when its object goes inactive.
        void OnDisable()
        {
            parameters.Clear();
            clip = null;
        }

        bool Enter(string state)
        {
            AnimationClip c = m_Controller?.clips.Find(x => x.name == state);
            if (c == null) return false;
            clip = c;
            clipTime = 0f;
            fresh = true;
            entered++;
            if (m_Controller.behaviours.TryGetValue(state, out var list))
                foreach (StateMachineBehaviour b in list.ToArray()) b.OnStateEnter(this, default, 0);
            return true;
        }

        // Moves the clip on by dt, firing the events passed (those at 0 on the first advance).
        internal void Advance(float dt)
        {
            if (clip == null || dt <= 0f) return;
            AnimationClip c = clip;
            int state = entered;
            float from = clipTime, to = from + dt;
            bool first = fresh;
            fresh = false;
            while (true)
            {
                float end = System.Math.Min(to, c.length);
                foreach (AnimationEvent e in c.events)
                    if ((e.time > from || first && e.time == from) && e.time <= end)
                    {
                        gameObject.SendMessage(e.functionName);
                        if (entered != state || !live) return;
                    }
                if (to < c.length || c.length <= 0f && c.isLooping)
                {
                    clipTime = to;
                    return;
                }
                if (!c.isLooping)
                {
                    clip = null;
                    return;
                }
                to -= c.length;
                from = 0f;
                first = true;
            }
        }
    }
}
