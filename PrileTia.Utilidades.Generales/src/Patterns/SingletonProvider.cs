/*
 * Provides one lazily created T per closed generic type, built on the first read of Instance.
 * Construction is thread-safe, so concurrent first reads share a single instance.
 */
using System;

namespace PrileTia.Utilidades.Generales.Patterns
{
    public class SingletonProvider<T> where T : new()
    {
        private SingletonProvider() { }

        public static T Instance
        {
            get
            {
                return SingletonCreator.instance.Value;
            }
        }

        private class SingletonCreator
        {
            static SingletonCreator() { }

            internal static readonly Lazy<T> instance = new Lazy<T>(() => new T(), true);
        }
    }
}
