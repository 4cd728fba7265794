// Stand-in for UnityEngine.Animator (not the real engine): a plain state machine. The start fills it
// with states entered by a trigger, a tag, a length (none: left by another trigger) and events sent by
// SendMessage at times in the state. The first state is the default one and loops.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [Serializable]
        public class State
        {
            public string name, tag = "", trigger;
            public float length;
            public List<(float time, string function)> events = new List<(float, string)>();
        }

        public List<State> states = new List<State>();
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        readonly List<string> triggers = new List<string>();
        int current;
        float stateTime;

        public State AddState(string name, string tag, string trigger, float length, params (float, string)[] events)
        {
            var state = new State { name = name, tag = tag, trigger = trigger, length = length, events = events.ToList() };
            states.Add(state);
            return state;
        }

        public void SetTrigger(string name) => triggers.Add(name);
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
        /// <summary>
        /// These values are stored, but no state reads them, so they never change the state here,
        /// unlike conditions in a real controller.
        /// </summary>
        public void SetInteger(string name, int value) => parameters[name] = value;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo { state = states.Count > 0 ? states[current] : null };

        internal void Tick(float dt)
        {
            if (states.Count == 0)
                return;
            foreach (var trigger in triggers.ToList())
            {
                int next = states.FindIndex(s => s.trigger == trigger);
                if (next >= 0)
                {
                    current = next;
                    stateTime = 0f;
                }
            }
            // Every trigger is dropped after the tick, matched or not; Unity keeps a trigger set
            // until a transition uses it or it is reset.
            triggers.Clear();
            var state = states[current];
            float from = stateTime;
            stateTime += dt;
            if (state.length > 0f && stateTime >= state.length)
            {
                Fire(state, from, state.length);
                from = 0f;
                stateTime = current == 0 ? stateTime - state.length : 0f;
                current = 0;
                state = states[0];
            }
            Fire(state, from, stateTime);
        }

        void Fire(State state, float from, float to)
        {
            foreach (var e in state.events.Where(e => e.time >= from && e.time < to))
                if (!destroyed)
                    SendMessage(e.function);
        }
    }

    public struct AnimatorStateInfo
    {
        internal Animator.State state;
        public bool IsTag(string tag) => state != null && state.tag == tag;
    }
}
