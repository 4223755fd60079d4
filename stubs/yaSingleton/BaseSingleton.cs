// Stand-in for yaSingleton (yaSingleton.BaseSingleton): at start-up, creates each concrete singleton type once and calls CreateInstance.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace yaSingleton
{
    /// <summary>
    /// Compiled into the Game assembly because Singleton.cs overrides CreateInstance as internal.
    /// In Unity the singletons are preloaded assets; here the start-up method below makes them.
    /// </summary>
    public abstract class BaseSingleton : UnityEngine.Object
    {
        // One live instance per concrete type: the one made at start-up, which Create<T> hands back.
        private static readonly Dictionary<Type, BaseSingleton> Instances = new Dictionary<Type, BaseSingleton>();

        internal abstract void CreateInstance();

        /// <summary>The instance of T made at start-up, or a new one if there is none (or it was destroyed).</summary>
        protected static T Create<T>() where T : BaseSingleton => (T)Get(typeof(T));

        private static BaseSingleton Get(Type type)
        {
            if (Instances.TryGetValue(type, out var existing) && existing != null) return existing;
            var instance = (BaseSingleton)Activator.CreateInstance(type, nonPublic: true);
            instance.name = type.Name;
            Instances[type] = instance;
            return instance;
        }

        /// <summary>Run once by EngineHost.Start, before the first scene loads.</summary>
        [RuntimeInitializeOnLoadMethod]
        private static void CreateSingletons()
        {
            var types = typeof(BaseSingleton).Assembly.GetTypes()
                .Where(t => typeof(BaseSingleton).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters)
                .OrderBy(t => t.FullName, StringComparer.Ordinal);
            foreach (var type in types)
                Get(type).CreateInstance();
        }
    }
}
