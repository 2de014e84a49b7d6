// Stand-in for the Unity engine (Animator, Animation, clips): no pose is computed; an Animator only keeps its current
// state, which moves on to the controller's next state when the state's clip has played (looping clips stay).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; internal set; }
        public bool isLooping { get; internal set; }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; private set; } = new AnimationClip[0];
        internal string[] m_parameters = new string[0];
        const StringSplitOptions Split = StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries;

        // Asset text: "states = NAME LENGTH [loop]; ..." in state order (a state plays the clip of its name).
        internal string states
        {
            set
            {
                animationClips = Array.ConvertAll(value.Split(';', Split), s =>
                {
                    string[] p = s.Split(' ', Split);
                    return new AnimationClip { name = p[0], length = float.Parse(p[1], CultureInfo.InvariantCulture), isLooping = p.Length > 2 && p[2] == "loop" };
                });
            }
        }
        // Asset text: "parameters = NAME; ..." (bool parameters).
        internal string parameters { set { m_parameters = value.Split(';', Split); } }
    }

    public class AnimatorControllerParameter
    {
        public string name;
    }

    public struct AnimatorStateInfo
    {
        internal string m_name;
        public bool IsName(string name) { return m_name == name; }
    }

    public class Animator : Behaviour
    {
        RuntimeAnimatorController m_controller;
        float m_speed = 1;
        [NonSerialized] float m_time, m_last;
        [NonSerialized] int m_state;
        [NonSerialized] Dictionary<string, bool> m_bools;
        [NonSerialized] Animator m_owner;

        public RuntimeAnimatorController runtimeAnimatorController { get { Own(); return m_controller; } set { m_controller = value; Rebind(); } }
        public float speed { get { return m_speed; } set { Advance(); m_speed = value; } }
        public AnimatorControllerParameter[] parameters
        {
            get { Own(); return m_controller == null ? new AnimatorControllerParameter[0] : Array.ConvertAll(m_controller.m_parameters, n => new AnimatorControllerParameter { name = n }); }
        }

        public void Rebind() { m_owner = this; m_state = 0; m_time = 0; m_last = Time.time; m_bools = new Dictionary<string, bool>(); }
        // A new animator (or a clone of a loaded prefab) starts in the controller's first state when first used.
        void Own() { if (m_owner != this) Rebind(); }
        /// <summary>
        /// Any name is stored here without a check; Unity warns when the controller has no
        /// parameter of that name.
        /// </summary>
        public void SetBool(string name, bool value) { Advance(); m_bools[name] = value; }
        public void CrossFade(string stateName, float transitionDuration, int layer) { CrossFade(stateName, transitionDuration, layer, 0); }
        public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime)
        {
            Own();
            int i = m_controller == null ? -1 : Array.FindIndex(m_controller.animationClips, c => c.name == stateName);
            if (i < 0) { Debug.LogWarning("Animator.GotoState: State could not be found"); return; }
            // The state changes at once here and transitionDuration and layer are ignored; Unity
            // blends into the new state over transitionDuration.
            m_state = i; m_last = Time.time;
            m_time = normalizedTime * m_controller.animationClips[i].length;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
        {
            Advance();
            return m_controller == null || m_controller.animationClips.Length == 0 ? new AnimatorStateInfo() : new AnimatorStateInfo { m_name = m_controller.animationClips[m_state].name };
        }

        void Advance()
        {
            Own();
            m_time += (Time.time - m_last) * m_speed; m_last = Time.time;
            if (m_controller == null) return;
            AnimationClip[] clips = m_controller.animationClips;
            while (m_state + 1 < clips.Length && !clips[m_state].isLooping && m_time >= clips[m_state].length)
                m_time -= clips[m_state++].length;
        }
    }

    public class Animation : Behaviour
    {
        internal bool playing;
        public bool Play() { playing = true; return true; }
        public void Stop() { playing = false; }
    }
}
