// Stand-in for Unity's Input System package (not the package): actions with a binding path whose started /
// performed / canceled callbacks the host fires (a one modifier composite performs when its button is pressed while its
// modifier is held), and Mouse.current's position (Input.mousePosition).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Enabled actions sit in a shared static list, and the host drives them through the static
    /// Trigger method. Trigger tracks which binding paths are held, stores the value that ReadValue
    /// returns, and invokes each matching action's started, performed or canceled callbacks.
    /// </summary>
    public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }
    public enum InputActionType { Value, Button, PassThrough }

    public class InputAction
    {
        static readonly List<InputAction> enabledActions = new List<InputAction>();
        static readonly HashSet<string> held = new HashSet<string>();
        readonly List<string> bindings = new List<string>();
        string modifier;
        public string name { get; }
        public InputActionType type { get; }
        public bool enabled { get; private set; }
        public InputActionPhase phase { get; private set; } = InputActionPhase.Disabled;
        object value;

        public event Action<CallbackContext> started, performed, canceled;

        public InputAction(string name = null, InputActionType type = InputActionType.Value, string binding = null)
        {
            this.name = name; this.type = type;
            if (binding != null) bindings.Add(binding);
        }

        public void Enable() { if (enabled) return; enabled = true; phase = InputActionPhase.Waiting; enabledActions.Add(this); }
        /// <summary>
        /// Only the phase and the trigger list change here. Unity cancels an action in progress and
        /// fires canceled, but this stub fires no callback.
        /// </summary>
        public void Disable() { if (!enabled) return; enabled = false; phase = InputActionPhase.Disabled; enabledActions.Remove(this); }
        public TValue ReadValue<TValue>() where TValue : struct => value is TValue v ? v : default;
        /// <summary>
        /// The composite name is ignored here. Unity uses it to choose the composite type, but here
        /// every composite acts as a one-modifier composite.
        /// </summary>
        public CompositeSyntax AddCompositeBinding(string composite) => new CompositeSyntax(this);

        void Fire(InputActionPhase p, object v)
        {
            value = v;
            phase = p;
            var ctx = new CallbackContext(this, p);
            (p == InputActionPhase.Started ? started : p == InputActionPhase.Performed ? performed : canceled)?.Invoke(ctx);
            if (p == InputActionPhase.Canceled) phase = InputActionPhase.Waiting;
        }

        /// <summary>Host: the control at that binding path changes phase (started, performed, canceled) with a value.</summary>
        public static void Trigger(string bindingPath, InputActionPhase p, object v)
        {
            if (p == InputActionPhase.Started) held.Add(bindingPath); else if (p == InputActionPhase.Canceled) held.Remove(bindingPath);
            foreach (InputAction a in enabledActions.Where(a => a.bindings.Contains(bindingPath) && (a.modifier == null || held.Contains(a.modifier))).ToArray())
            {
                try { a.Fire(a.modifier != null && p == InputActionPhase.Started ? InputActionPhase.Performed : p, v); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        /// <summary>A composite's parts : "Modifier" (held) and "Binding" (the button).</summary>
        public readonly struct CompositeSyntax
        {
            readonly InputAction a;
            internal CompositeSyntax(InputAction action) { a = action; }
            public CompositeSyntax With(string name, string binding) { if (name == "Modifier") a.modifier = binding; else a.bindings.Add(binding); return this; }
        }

        public readonly struct CallbackContext
        {
            readonly InputAction a;
            public CallbackContext(InputAction action, InputActionPhase phase) { a = action; this.phase = phase; }
            public InputAction action => a;
            public InputActionPhase phase { get; }
            public bool started => phase == InputActionPhase.Started;
            public bool performed => phase == InputActionPhase.Performed;
            public bool canceled => phase == InputActionPhase.Canceled;
            public TValue ReadValue<TValue>() where TValue : struct => a != null ? a.ReadValue<TValue>() : default;
        }
    }

    public class InputActionMap
    {
        readonly List<InputAction> actions = new List<InputAction>();
        public string name { get; }
        public InputActionMap(string name) { this.name = name; }
        public InputAction AddAction(string actionName, InputActionType type = InputActionType.Value, string binding = null)
        {
            var a = new InputAction(actionName, type, binding);
            actions.Add(a);
            return a;
        }
        public InputAction FindAction(string actionName) => actions.FirstOrDefault(a => a.name == actionName);
        public void Enable() { foreach (var a in actions) a.Enable(); }
        public void Disable() { foreach (var a in actions) a.Disable(); }
    }

    public class Vector2Control
    {
        readonly Func<Vector2> read;
        internal Vector2Control(Func<Vector2> read) { this.read = read; }
        public Vector2 ReadValue() => read();
    }

    public class Mouse
    {
        static readonly Mouse instance = new Mouse();
        /// <summary>
        /// Always an instance in this stub. In Unity, current is null when no mouse is present.
        /// </summary>
        public static Mouse current => instance;
        public Vector2Control position { get; } = new Vector2Control(() => Input.mousePosition);
    }
}
