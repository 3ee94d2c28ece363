// Stand-in for the Input System package (UnityEngine.InputSystem): actions with performed/canceled
// events and a value. The host is the device: Press and Release act on every enabled action of a
// name, as a key bound to them would.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        private static readonly List<InputAction> all = new List<InputAction>();
        private object value;

        public InputAction(string name)
        {
            this.name = name;
            all.Add(this);
        }

        public string name { get; }
        public bool enabled { get; private set; }

        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public void Enable() => enabled = true;
        public void Disable() => enabled = false;

        public T ReadValue<T>() where T : struct => value is T t ? t : default;

        /// <summary>
        /// Sets the value of each enabled action of this name and raises performed; false when
        /// none is enabled.
        /// </summary>
        public static bool Press(string name, object value) => Act(name, value, true);

        /// <summary>
        /// Resets the value of each enabled action of this name and raises canceled.
        /// </summary>
        public static bool Release(string name) => Act(name, null, false);

        private static bool Act(string name, object value, bool pressed)
        {
            InputAction[] found = all.Where(a => a.enabled && a.name == name).ToArray();
            foreach (InputAction a in found)
            {
                a.value = value;
                try
                {
                    (pressed ? a.performed : a.canceled)?.Invoke(new CallbackContext(a));
                }
                catch (Exception e)
                {
                    Engine.LogException(e);
                }
            }
            return found.Length > 0;
        }

        internal static void Clear() => all.Clear();

        public struct CallbackContext
        {
            internal CallbackContext(InputAction action)
            {
                this.action = action;
            }

            public InputAction action { get; }

            public T ReadValue<T>() where T : struct => action.ReadValue<T>();
        }
    }
}
