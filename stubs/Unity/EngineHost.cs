// The host's side of the Unity stand-in, no Unity API: what the engine's player loop does for a
// scene. A host (the example, the tests) starts a scene and runs its frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using DG.Tweening;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>Set by Application.Quit; the host's loop ends.</summary>
        public static bool quit;

        class Script
        {
            public MonoBehaviour behaviour;
            public bool started;
        }

        class Routine
        {
            public IEnumerator steps;
            public float wait;
        }

        static readonly List<Script> scripts = new List<Script>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Drops the objects, coroutines and tweens of the scene before.</summary>
        public static void NewScene()
        {
            scripts.Clear();
            routines.Clear();
            DOTween.KillAll(false);
            Time.timeScale = 1;
            quit = false;
        }

        /// <summary>
        /// One frame of the given length with the given keys released in it: Start before a script's
        /// first Update, Update for each script of an active object, then coroutines and tweens.
        /// </summary>
        public static void Frame(float seconds, params KeyCode[] released)
        {
            Time.deltaTime = seconds * Time.timeScale;
            Input.released = released;
            foreach (Script script in scripts.ToArray())
            {
                if (!script.behaviour.enabled || !script.behaviour.gameObject.activeInHierarchy)
                    continue;
                if (!script.started)
                {
                    script.started = true;
                    Call(script.behaviour, "Start");
                }
                Call(script.behaviour, "Update");
            }
            foreach (Routine routine in routines.ToArray())
            {
                routine.wait -= Time.deltaTime;
                if (routine.wait <= 0)
                    Step(routine);
            }
            DOTween.Step(Time.deltaTime);
            scripts.RemoveAll(script => script.behaviour.gameObject.destroyed);
        }

        internal static void Add(MonoBehaviour behaviour)
        {
            scripts.Add(new Script { behaviour = behaviour });
            Call(behaviour, "Awake");
        }

        /// <summary>Runs the coroutine to its first yield now, as the engine does.</summary>
        internal static void StartCoroutine(IEnumerator steps)
        {
            Routine routine = new Routine { steps = steps };
            routines.Add(routine);
            Step(routine);
        }

        static void Step(Routine routine)
        {
            if (!routine.steps.MoveNext())
                routines.Remove(routine);
            else
                routine.wait = routine.steps.Current is WaitForSeconds wait ? wait.seconds : 0;
        }

        /// <summary>Calls a method without parameters found by name, private ones of base classes too.</summary>
        internal static void Call(object target, string name)
        {
            Type type = target.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo method))
            {
                for (Type owner = type; method == null && owner != null; owner = owner.BaseType)
                    method = owner.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(type, name)] = method;
            }
            method?.Invoke(target, null);
        }
    }
}
