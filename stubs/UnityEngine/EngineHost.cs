/*
 * Stand-in for the game engine (Unity), not the engine itself: the player loop. Step is the host's
 * lever: it runs one frame of deltaTime seconds over the active objects and enabled behaviours,
 * in the engine's order: Start (once), Update, coroutines, animators, LateUpdate. Reset empties the
 * scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            List<Behaviour> behaviours = new List<Behaviour>();
            foreach (GameObject root in GameObject.s_Roots.ToArray())
            {
                Collect(root, behaviours);
            }

            foreach (MonoBehaviour script in Running<MonoBehaviour>(behaviours))
            {
                if (!script.m_bStarted)
                {
                    script.m_bStarted = true;
                    Invoke(script, "Start");
                }
            }
            foreach (MonoBehaviour script in Running<MonoBehaviour>(behaviours))
            {
                Invoke(script, "Update");
            }
            foreach (MonoBehaviour script in Running<MonoBehaviour>(behaviours))
            {
                foreach (Routine routine in script.m_Routines.ToArray())
                {
                    if (!routine.Advance(deltaTime))
                    {
                        script.m_Routines.Remove(routine);
                    }
                }
            }
            foreach (Animator animator in Running<Animator>(behaviours))
            {
                animator.Step(deltaTime);
            }
            foreach (MonoBehaviour script in Running<MonoBehaviour>(behaviours))
            {
                Invoke(script, "LateUpdate");
            }
        }

        public static void Reset()
        {
            GameObject.s_Roots.Clear();
            Time.deltaTime = 0.0f;
        }

        internal static void Invoke(Component component, string message)
        {
            MethodInfo method = component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (method != null)
            {
                // A Start written as an IEnumerator is only called here, so its returned
                // enumerator is dropped and its body never runs; Unity runs such a Start as a
                // coroutine.
                method.Invoke(component, null);
            }
        }

        private static void Collect(GameObject gameObject, List<Behaviour> behaviours)
        {
            foreach (Component component in gameObject.m_Components)
            {
                if (component is Behaviour)
                {
                    behaviours.Add((Behaviour)component);
                }
            }
            foreach (Transform child in gameObject.transform.m_Children)
            {
                Collect(child.gameObject, behaviours);
            }
        }

        // Checked again at each phase, since a script may switch objects off during the frame.
        private static IEnumerable<T> Running<T>(List<Behaviour> behaviours) where T : Behaviour
        {
            foreach (Behaviour behaviour in behaviours)
            {
                if (behaviour is T && behaviour.enabled && !behaviour.gameObject.m_bDestroyed && behaviour.gameObject.activeInHierarchy)
                {
                    yield return (T)behaviour;
                }
            }
        }

        internal class Routine
        {
            private readonly IEnumerator m_Routine;
            private float m_Wait;

            public Routine(IEnumerator routine)
            {
                m_Routine = routine;
            }

            /// <summary>
            /// Counts down a pending WaitForSeconds, then runs to the next yield; false once done.
            /// </summary>
            public bool Advance(float deltaTime)
            {
                // A wait ends in the step that brings what is left to within 0.0001 seconds, so
                // float rounding in steps such as 1.9 then 0.1 cannot hold a 2-second wait over
                // for an extra frame.
                m_Wait -= deltaTime;
                if (m_Wait > 0.0001f)
                {
                    return true;
                }
                if (!m_Routine.MoveNext())
                {
                    return false;
                }
                WaitForSeconds wait = m_Routine.Current as WaitForSeconds;
                m_Wait = wait == null ? 0.0f : wait.m_Seconds;
                return true;
            }
        }
    }
}
