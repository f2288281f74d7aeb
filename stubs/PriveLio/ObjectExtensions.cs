// Stand-in for the maker's reflection helpers: read and write a property or field of any object by name.
using System.Reflection;

namespace PriveLio
{
    public static class ObjectExtensions
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static T GetPropValue<T>(this object obj, string propName)
        {
            var p = obj.GetType().GetProperty(propName, All);
            return (T)(p != null ? p.GetValue(obj) : obj.GetType().GetField(propName, All).GetValue(obj));
        }

        public static void SetPropValue<T>(this object obj, string propName, T value)
        {
            var p = obj.GetType().GetProperty(propName, All);
            if (p != null) p.SetValue(obj, value);
            else obj.GetType().GetField(propName, All).SetValue(obj, value);
        }
    }
}
