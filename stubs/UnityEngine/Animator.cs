// Stand-in for UnityEngine's Animator, its controller and StateMachineBehaviour (Unity's engine is not available here).
// The controller is filled in code: states, each named by the trigger that enters it, with a length in
// seconds and the behaviours that hear the state's enter and exit.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimatorState
    {
        public string trigger;
        public float length;
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        public List<AnimationEvent> events = new List<AnimationEvent>();
    }

    // A clip's event: at this time into the state, the named method is called on the animator's object.
    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class RuntimeAnimatorController : Object
    {
        public List<AnimatorState> states = new List<AnimatorState>();

        public AnimatorState AddState(string trigger, float length, params StateMachineBehaviour[] behaviours)
        {
            var state = new AnimatorState { trigger = trigger, length = length };
            state.behaviours.AddRange(behaviours);
            states.Add(state);
            return state;
        }

        internal AnimatorState FindByTrigger(string trigger) => states.Find(s => s.trigger == trigger);
    }

    public struct AnimatorStateInfo
    {
        internal string name;

        public bool IsName(string name) => this.name == name;
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        [Serializable]
        class Parameter
        {
            public string name;
            public float floatValue;
            public int intValue;
            public bool boolValue;
        }

        public RuntimeAnimatorController runtimeAnimatorController;

        // Lists rather than dictionaries, so that Instantiate gives a clone its own copies.
        List<Parameter> parameters = new List<Parameter>();
        List<string> triggers = new List<string>();
        AnimatorState currentState;
        float stateTime;

        Parameter Find(string name) => parameters.Find(x => x.name == name);

        Parameter Param(string name)
        {
            var p = Find(name);
            if (p == null)
            {
                p = new Parameter { name = name };
                parameters.Add(p);
            }
            return p;
        }

        public void SetTrigger(string name)
        {
            if (!triggers.Contains(name))
            {
                triggers.Add(name);
            }
        }

        public void ResetTrigger(string name) => triggers.Remove(name);
        public void SetBool(string name, bool value) => Param(name).boolValue = value;
        public void SetFloat(string name, float value) => Param(name).floatValue = value;
        public float GetFloat(string name) => Find(name)?.floatValue ?? 0f;
        public void SetInteger(string name, int value) => Param(name).intValue = value;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => currentState == null ? default : Info();

        AnimatorStateInfo Info() => new AnimatorStateInfo { name = currentState.trigger };

        void Update()
        {
            if (currentState != null)
            {
                float before = stateTime;
                stateTime += Time.deltaTime;
                foreach (var e in currentState.events)
                {
                    if (before < e.time && e.time <= stateTime)
                    {
                        gameObject.SendMessage(e.functionName, null, SendMessageOptions.DontRequireReceiver);
                    }
                }
                // A small allowance, so that a length of whole frames is not missed by rounding.
                if (currentState != null && stateTime >= currentState.length - 1e-4f)
                {
                    ExitState();
                }
            }

            // One transition per update, as a layer takes at most one; the earliest set trigger goes first.
            if (runtimeAnimatorController == null)
            {
                return;
            }
            foreach (string trigger in triggers)
            {
                AnimatorState next = runtimeAnimatorController.FindByTrigger(trigger);
                if (next == null)
                {
                    continue;
                }
                triggers.Remove(trigger);
                ExitState();
                currentState = next;
                stateTime = 0f;
                foreach (var b in next.behaviours.ToArray())
                {
                    b.OnStateEnter(this, Info(), 0);
                }
                break;
            }
        }

        void ExitState()
        {
            if (currentState == null)
            {
                return;
            }
            AnimatorStateInfo info = Info();
            AnimatorState leaving = currentState;
            currentState = null;
            foreach (var b in leaving.behaviours.ToArray())
            {
                b.OnStateExit(this, info, 0);
            }
        }
    }
}
