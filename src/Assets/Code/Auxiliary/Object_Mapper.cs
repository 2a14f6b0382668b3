using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Code.Auxiliary
{
    /// <summary>
    /// Finds the live object of a type and remembers it, so later calls skip the scene search until
    /// that object is destroyed.
    /// </summary>
    public static class Object_Mapper
    {
        private static readonly Dictionary<Type, Object> Mapped = new Dictionary<Type, Object>();

        public static T FindObjectOfType<T>() where T : Object
        {
            if (Mapped.TryGetValue(typeof(T), out var found) && found != null)
            {
                return (T)found;
            }

            var result = Object.FindObjectOfType<T>();
            Mapped[typeof(T)] = result;
            return result;
        }
    }
}
