/*
 * Broadcasts by ushort id. A listener is a Callback with none, one or two typed arguments; a
 * broadcast reaches every listener of its id whose argument types match, in the order they were
 * added. A listener of other argument types is skipped with an error line.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityFramework
{
    public static class BroadcastManager
    {
        /// <summary>
        /// For each id, holds listeners of any argument shape in the order they were added. One id
        /// may hold listeners of different shapes.
        /// </summary>
        private static readonly Dictionary<ushort, List<Delegate>> _listeners = new Dictionary<ushort, List<Delegate>>();

        public static void AddListener(ushort id, Callback handler) { Add(id, handler); }
        public static void AddListener<T>(ushort id, Callback<T> handler) { Add(id, handler); }
        public static void AddListener<T, U>(ushort id, Callback<T, U> handler) { Add(id, handler); }

        public static void RemoveListener(ushort id, Callback handler) { Remove(id, handler); }
        public static void RemoveListener<T>(ushort id, Callback<T> handler) { Remove(id, handler); }
        public static void RemoveListener<T, U>(ushort id, Callback<T, U> handler) { Remove(id, handler); }

        public static void Broadcast(ushort id)
        {
            foreach (Delegate d in Listeners(id))
            {
                if (d is Callback c) c();
                else Mismatch(id, d);
            }
        }

        public static void Broadcast<T>(ushort id, T arg1)
        {
            foreach (Delegate d in Listeners(id))
            {
                // Callback<T> is declared without variance, so T must match exactly. A
                // Callback<object> listener is not reached by Broadcast<string>.
                if (d is Callback<T> c) c(arg1);
                else Mismatch(id, d);
            }
        }

        public static void Broadcast<T, U>(ushort id, T arg1, U arg2)
        {
            foreach (Delegate d in Listeners(id))
            {
                if (d is Callback<T, U> c) c(arg1, arg2);
                else Mismatch(id, d);
            }
        }

        private static void Add(ushort id, Delegate handler)
        {
            // A null handler is ignored. The same handler added twice is called twice per
            // broadcast.
            if (handler == null) return;
            if (!_listeners.TryGetValue(id, out List<Delegate> list))
            {
                list = new List<Delegate>();
                _listeners[id] = list;
            }
            list.Add(handler);
        }

        private static void Remove(ushort id, Delegate handler)
        {
            if (_listeners.TryGetValue(id, out List<Delegate> list))
            {
                // Removes only the first equal delegate, so a handler added twice needs two
                // removals. An unknown id or handler is ignored.
                list.Remove(handler);
            }
        }

        private static Delegate[] Listeners(ushort id)
        {
            // Returns a copy, so listeners may add or remove listeners during a broadcast. A
            // listener removed mid-broadcast still receives the current one, and a newly added one
            // does not. An id with no list gives an empty array.
            return _listeners.TryGetValue(id, out List<Delegate> list) ? list.ToArray() : new Delegate[0];
        }

        private static void Mismatch(ushort id, Delegate d)
        {
            // Only logs the error; the broadcast continues to the remaining listeners.
            Debug.LogError("Broadcast " + id + ": listener " + d.Method.Name + " takes other argument types");
        }
    }
}
