/*
 * Stand-in for the game engine's (Unity's) Animator, not the real one: parameters only, no clips.
 * Each frame a set trigger is consumed (reading false again) and starts a new one-second state
 * named after it; otherwise the current state's normalizedTime runs on by deltaTime.
 */
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        private readonly List<string> m_Triggers = new List<string>();
        private AnimatorStateInfo m_State;

        public void SetTrigger(string name)
        {
            if (!m_Triggers.Contains(name))
            {
                m_Triggers.Add(name);
            }
        }

        public void SetBool(string name, bool value)
        {
            m_Bools[name] = value;
        }

        public bool GetBool(string name)
        {
            bool value;
            return m_Triggers.Contains(name) || (m_Bools.TryGetValue(name, out value) && value);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return m_State;
        }

        internal void Step(float deltaTime)
        {
            if (m_Triggers.Count > 0)
            {
                m_State = new AnimatorStateInfo(m_Triggers[0], 0.0f);
                m_Triggers.RemoveAt(0);
            }
            else
            {
                m_State = new AnimatorStateInfo(m_State.m_Name, m_State.normalizedTime + deltaTime);
            }
        }
    }

    public struct AnimatorStateInfo
    {
        internal readonly string m_Name;

        internal AnimatorStateInfo(string name, float normalizedTime)
        {
            m_Name = name;
            this.normalizedTime = normalizedTime;
        }

        public float normalizedTime { get; private set; }

        public bool IsName(string name)
        {
            return m_Name == name;
        }
    }
}
