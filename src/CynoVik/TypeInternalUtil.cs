/*
 * Rebuilds types from stored names and creates default values.
 */
using System;

namespace CynoVik {
    public static class TypeInternalUtil {
        static string[] _assemblys = new string[] { "Assembly-CSharp", "Assembly-CSharp-firstpass" };
        static char[] _sepa = new char[] { ',' };
		public static Type GetType(string typename) {
            if (string.IsNullOrEmpty(typename)) {
                return null;
            }
            return Type.GetType(typename);
        }
        /// <summary>
        /// Creates an instance for value types and for classes with a public parameterless
        /// constructor, otherwise null, e.g. 0 for int and null for string.
        /// </summary>
        public static object GetDefaultValue(Type type) {
            object r = null;
            var c = type.GetConstructor(Type.EmptyTypes);
            if (type.IsValueType || c != null) {
                r = Activator.CreateInstance(type);
            }
            return r;
        }
    }
}
