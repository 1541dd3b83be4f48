// Stand-in for the Unity engine, not the engine: UnityEvent and the UI components the scripts use.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public abstract class UnityEventBase
    {
        // Calls wired as Unity's inspector would: a target object, a public method and its argument.
        List<(Object target, string method, object[] args)> persistent = new List<(Object, string, object[])>();

        // Stand-in only: the inspector's wiring.
        public void AddPersistentListener(Object target, string method, params object[] args)
        {
            persistent.Add((target, method, args));
        }

        protected void InvokePersistent()
        {
            foreach ((Object target, string method, object[] args) call in persistent.ToArray())
            {
                if (!call.target) continue;
                System.Type[] types = System.Array.ConvertAll(call.args, a => a.GetType());
                MethodInfo m = call.target.GetType().GetMethod(call.method, types);
                Engine.Call(call.target, m, call.args);
            }
        }

        internal UnityEventBase Clone(Dictionary<Object, Object> map)
        {
            UnityEventBase copy = (UnityEventBase)System.Activator.CreateInstance(GetType());
            foreach ((Object target, string method, object[] args) call in persistent)
                copy.persistent.Add(((Object)Engine.Remap(call.target, map), call.method, call.args));
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

        public void Invoke()
        {
            InvokePersistent();
            foreach (UnityAction call in listeners.ToArray())
            {
                try
                {
                    call();
                }
                catch (System.Exception e)
                {
                    // A listener that throws is passed to Engine.Report here and the later
                    // listeners still run. In Unity the exception leaves Invoke, and the listeners
                    // after it are skipped.
                    Engine.Report(e);
                }
            }
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }
    public class Text : Graphic
    {
        public string text = "";
        public Font font;
    }
    public class Image : Graphic
    {
        public float fillAmount = 1f;
    }
    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }
    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
    public class InputField : Selectable
    {
        public string text = "";
    }
}
