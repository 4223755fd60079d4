using System;
using System.Collections.Generic;
using UnityEngine;

namespace SignalBusNS
{
    /// <summary>
    /// Named signals with listeners, one map per bus. Plain listeners run on every Emit of their
    /// name; typed listeners run only when the payload is of their type, so a bus that emits a
    /// Dictionary and a bare Vector2 under one name reaches each typed listener once.
    /// </summary>
    public class SignalBus
    {
        private class Listener
        {
            public Delegate handler;
            public Action<object> call;
        }

        private Dictionary<string, List<Listener>> listeners = new Dictionary<string, List<Listener>>();

        public SignalBus On(string signal, Action handler)
        {
            return Add(signal, handler, payload => handler());
        }

        public SignalBus On<T>(string signal, Action<T> handler)
        {
            return Add(signal, handler, payload =>
            {
                if (payload is T data)
                {
                    handler(data);
                }
            });
        }

        public SignalBus Subscribe(string signal, Action handler)
        {
            return On(signal, handler);
        }

        public SignalBus Subscribe<T>(string signal, Action<T> handler)
        {
            return On(signal, handler);
        }

        public SignalBus Subscribe(string[] signals, Action handler)
        {
            foreach (string signal in signals)
            {
                On(signal, handler);
            }
            return this;
        }

        public void Off(string signal, Action handler)
        {
            if (listeners.TryGetValue(signal, out List<Listener> list))
            {
                list.RemoveAll(l => l.handler.Equals(handler));
            }
        }

        public void Emit(string signal)
        {
            Dispatch(signal, null);
        }

        public void Emit<T>(string signal, T payload)
        {
            Dispatch(signal, payload);
        }

        private SignalBus Add(string signal, Delegate handler, Action<object> call)
        {
            if (!listeners.TryGetValue(signal, out List<Listener> list))
            {
                list = new List<Listener>();
                listeners[signal] = list;
            }

            list.Add(new Listener { handler = handler, call = call });
            return this;
        }

        private void Dispatch(string signal, object payload)
        {
            if (!listeners.TryGetValue(signal, out List<Listener> list))
            {
                return;
            }

            // A snapshot, since listeners call On and Off on this bus while it dispatches. A failing
            // listener is logged and the rest still run (GameManager's bus outlives scenes and keeps
            // listeners of destroyed objects).
            foreach (Listener listener in list.ToArray())
            {
                try
                {
                    listener.call(payload);
                }
                catch (Exception e)
                {
                    Debug.Log($"SignalBus: a listener of \"{signal}\" failed: {e}");
                }
            }
        }
    }
}
