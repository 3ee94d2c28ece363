// Unity's player for the game: loads scene 0, then reads commands from standard input (seed, wait,
// press, release, click, show, quit) and prints logs, errors and audio lines as they happen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace Host
{
    public static class Program
    {
        /// <summary>
        /// A fresh start of the player: assets built, scenes registered, scene 0 loaded and started
        /// before any input reaches it.
        /// </summary>
        public static void Boot(Action<string> output)
        {
            Engine.Reset();
            Engine.output = output;
            PersistentData.active_player_object = null;
            PauseMenu.is_paused = false;
            GameAssets.Build();
            Scenes.Register();
            SceneManager.LoadScene(Scenes.MAIN_MENU);
            Engine.Step();
            Engine.Step();
        }

        public static int Main()
        {
            Boot(Console.WriteLine);
            string line;
            while (!Engine.quit_requested && (line = Console.ReadLine()) != null)
            {
                string[] words = Split(line);
                if (words.Length == 0 || words[0].StartsWith("#"))
                {
                    continue;
                }
                if (words[0] == "quit")
                {
                    break;
                }
                try
                {
                    Execute(words);
                }
                catch (Exception e)
                {
                    Console.WriteLine("[host] " + e.Message);
                }
            }
            Console.WriteLine("[host] ended; errors logged: " + Engine.error_count);
            return 0;
        }

        /// <summary>
        /// Words separated by spaces; a quoted part is one word.
        /// </summary>
        private static string[] Split(string line)
        {
            List<string> words = new List<string>();
            string[] parts = line.Trim().Split('"');
            for (int i = 0; i < parts.Length; i++)
            {
                if (i % 2 == 1)
                {
                    words.Add(parts[i]);
                }
                else
                {
                    words.AddRange(parts[i].Split(' ', StringSplitOptions.RemoveEmptyEntries));
                }
            }
            return words.ToArray();
        }

        private static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        public static void Execute(string[] words)
        {
            switch (words[0])
            {
                case "seed":
                    UnityEngine.Random.InitState(int.Parse(words[1]));
                    break;
                case "wait":
                    Engine.Run(Number(words[1]));
                    break;
                case "press":
                    object value = words.Length >= 4 ? new Vector2(Number(words[2]), Number(words[3])) : (object)1f;
                    if (!InputAction.Press(words[1], value))
                    {
                        Console.WriteLine("[host] no enabled action " + words[1]);
                    }
                    break;
                case "release":
                    InputAction.Release(words[1]);
                    break;
                case "click":
                    Click(words[1], words[2], words.Length > 3 ? words[3] : null);
                    break;
                case "show":
                    Console.Write(words.Length > 1 ? Show(words[1]) : Show());
                    break;
                default:
                    Console.WriteLine("[host] unknown command " + words[0]);
                    break;
            }
        }

        /// <summary>
        /// A UI button or event: calls method on a component of the active object; "Type.Method"
        /// picks the component where two have the method (DeathScreen and PauseMenu both quit).
        /// </summary>
        public static void Click(string obj, string method, string arg = null)
        {
            GameObject g = GameObject.Find(obj);
            if (g == null)
            {
                throw new ArgumentException("no active object " + obj);
            }
            string type = method.Contains('.') ? method.Substring(0, method.IndexOf('.')) : null;
            method = method.Substring(method.IndexOf('.') + 1);
            foreach (Component c in g.GetComponents<Component>().Where(x => type == null || x.GetType().Name == type))
            {
                MethodInfo m = c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (arg == null ? 0 : 1));
                if (m == null)
                {
                    continue;
                }
                object[] args = arg == null ? null : new[] { Convert.ChangeType(arg, m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
                try
                {
                    m.Invoke(m.IsStatic ? null : c, args);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message + "\n" + e.InnerException.StackTrace);
                }
                return;
            }
            throw new ArgumentException("no method " + method + " on " + obj);
        }

        public static string Show()
        {
            Scene scene = SceneManager.GetActiveScene();
            string text = $"scene {scene.buildIndex} {scene.name}; timeScale {Time.timeScale}; cursor {(Cursor.visible ? "visible" : "hidden")} {Cursor.lockState}\n";
            foreach (GameObject g in Engine.Roots.Where(r => r.activeSelf))
            {
                text += $"  {g.name} {g.transform.position}\n";
            }
            return text;
        }

        public static string Show(string name)
        {
            GameObject g = All().Where(x => x.name == name).OrderBy(x => x.activeInHierarchy ? 0 : 1).FirstOrDefault();
            if (g == null)
            {
                return "no object " + name + "\n";
            }
            string text = $"{g.name}: {(g.activeInHierarchy ? "active" : "inactive")}, position {g.transform.position}, tag {g.tag}\n";
            text += "  children: " + string.Join(", ", g.transform.Cast<Transform>().Select(t => t.name)) + "\n";
            foreach (Component c in g.GetComponents<Component>())
            {
                text += "  " + c.GetType().Name + "\n";
                for (Type t = c.GetType(); t != null && t != typeof(UnityEngine.Object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsAssembly && t.Assembly == typeof(Engine).Assembly)
                        {
                            continue;
                        }
                        text += $"    {f.Name} = {Format(f.GetValue(c))}\n";
                    }
                }
            }
            return text;
        }

        private static IEnumerable<GameObject> All()
        {
            Stack<Transform> stack = new Stack<Transform>(Engine.Roots.Select(r => r.transform));
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                yield return t.gameObject;
                foreach (Transform child in t)
                {
                    stack.Push(child);
                }
            }
        }

        private static string Format(object value)
        {
            if (value is UnityEngine.Object o)
            {
                return o == null ? "null" : o.name;
            }
            if (value is IDictionary d)
            {
                return "{" + string.Join(", ", d.Keys.Cast<object>().Select(k => Format(k) + ": " + Format(d[k]))) + "}";
            }
            if (value is IEnumerable e && !(value is string))
            {
                return "[" + string.Join(", ", e.Cast<object>().Select(Format)) + "]";
            }
            if (value is Sound s)
            {
                return s.name;
            }
            return value == null ? "null" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
