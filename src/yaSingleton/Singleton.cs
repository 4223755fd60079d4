using System;
using UnityEngine;
using yaSingleton.Attributes;

namespace yaSingleton
{
    /// <summary>
    /// Yet another singleton pattern.
    /// </summary>
    /// <typeparam name="TSingleton">The type of the singleton class.</typeparam>
    [Serializable]
    [Singleton]
    public abstract class Singleton<TSingleton> : BaseSingleton where TSingleton : BaseSingleton
    {
        /// <summary>
        /// A static reference to the singleton instance.
        /// </summary>
        public static TSingleton Instance { get; private set; }

        internal override void CreateInstance()
        {
            // Keeps the first instance; later calls leave it untouched.
            if (Instance != null) return;

            Instance = Create<TSingleton>();
        }
    }

    public abstract class LazySingleton<TSingleton> : BaseSingleton where TSingleton : BaseSingleton
    {
        /// <summary>
        /// The nested class's static constructor runs Create once per type, when Instance is first
        /// read.
        /// </summary>
        public static TSingleton Instance => Initializer<TSingleton>.LazyInstance;

        // ReSharper disable once ClassNeverInstantiated.Local
        private class Initializer<T> where T : BaseSingleton
        {
            internal static readonly T LazyInstance;

            static Initializer()
            {
                LazyInstance = Create<T>();
            }
        }

        /// <summary>
        /// Does nothing; the instance is made on first access to Instance.
        /// </summary>
        internal override void CreateInstance()
        {
        }
    }
}
