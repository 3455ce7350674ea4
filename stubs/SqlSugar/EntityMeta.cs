// Stand-in for the SqlSugar ORM (not served by any registry here): cached per-type mapping metadata and value helpers.
using System.Collections;
using System.Collections.Concurrent;
using System.Globalization;
using System.Reflection;

namespace SqlSugar
{
    internal sealed class NavInfo
    {
        public PropertyInfo Property;
        public NavigateAttribute Attr;
        public Type ElementType;
    }

    internal sealed class EntityMeta
    {
        static readonly ConcurrentDictionary<Type, EntityMeta> Cache = new();

        public Type Type;
        public Type TableType;          // type whose [SugarTable] owns the rows
        public PropertyInfo[] Columns;
        public PropertyInfo Key;
        public PropertyInfo[] Versions;
        public NavInfo[] Navs;

        public static EntityMeta Of(Type t) => Cache.GetOrAdd(t, Build);

        static EntityMeta Build(Type t)
        {
            var table = t;
            for (var c = t; c != null; c = c.BaseType)
                if (Attribute.IsDefined(c, typeof(SugarTableAttribute), false)) { table = c; break; }

            // Most-derived property wins when a name is hidden with `new`.
            var props = t.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetIndexParameters().Length == 0 && p.GetGetMethod() != null && p.GetSetMethod() != null)
                .GroupBy(p => p.Name).Select(g => g.OrderByDescending(p => Depth(p.DeclaringType)).First()).ToArray();
            var cols = props.Where(p => p.GetCustomAttribute<NavigateAttribute>() == null
                                        && p.GetCustomAttribute<SugarColumnAttribute>()?.IsIgnore != true).ToArray();
            // Only navigation properties of a one-argument generic type such as List<T> are kept,
            // so OneToOne and ManyToOne navigations on a single entity, which SqlSugar does load,
            // are dropped here.
            var navs = props.Select(p => new NavInfo { Property = p, Attr = p.GetCustomAttribute<NavigateAttribute>() })
                .Where(n => n.Attr != null && n.Property.PropertyType.IsGenericType
                            && n.Property.PropertyType.GetGenericArguments().Length == 1)
                .ToArray();
            foreach (var n in navs) n.ElementType = n.Property.PropertyType.GetGenericArguments()[0];
            // The fallback to a property named Id for Key is this stub's own; SqlSugar takes the
            // primary key from IsPrimaryKey and does not infer it from the name.
            return new EntityMeta
            {
                Type = t,
                TableType = table,
                Columns = cols,
                Key = cols.FirstOrDefault(p => p.GetCustomAttribute<SugarColumnAttribute>()?.IsPrimaryKey == true)
                      ?? cols.FirstOrDefault(p => p.Name == "Id"),
                Versions = cols.Where(p => p.GetCustomAttribute<SugarColumnAttribute>()?.IsEnableUpdateVersionValidation == true).ToArray(),
                Navs = navs,
            };
        }

        static int Depth(Type t) { var d = 0; for (; t != null; t = t.BaseType) d++; return d; }

        public object KeyOf(object obj) => Key?.GetValue(obj);
        public object KeyOf(Dictionary<string, object> row) => Key != null && row.TryGetValue(Key.Name, out var v) ? v : null;

        public object Materialize(Dictionary<string, object> row)
        {
            var obj = Activator.CreateInstance(Type);
            foreach (var p in Columns)
                if (row.TryGetValue(p.Name, out var v)) p.SetValue(obj, Values.ConvertTo(v, p.PropertyType));
            return obj;
        }

        public void Write(object obj, Dictionary<string, object> row)
        {
            foreach (var p in Columns) row[p.Name] = p.GetValue(obj);
        }
    }

    internal static class Values
    {
        public static object ConvertTo(object v, Type target)
        {
            var u = Nullable.GetUnderlyingType(target) ?? target;
            if (v == null) return target.IsValueType && u == target ? Activator.CreateInstance(target) : null;
            if (u.IsInstanceOfType(v)) return v;
            if (u.IsEnum) return v is string s ? Enum.Parse(u, s) : Enum.ToObject(u, Convert.ToInt64(v, CultureInfo.InvariantCulture));
            if (u == typeof(Guid)) return Guid.Parse(v.ToString());
            return Convert.ChangeType(v, u, CultureInfo.InvariantCulture);
        }

        // Value equality across numeric types (long 1 == int 1); null only equals null.
        public static bool Same(object a, object b)
        {
            if (a == null || b == null) return a == null && b == null;
            if (a.Equals(b)) return true;
            return Convert.ToString(a, CultureInfo.InvariantCulture) == Convert.ToString(b, CultureInfo.InvariantCulture);
        }

        public static bool IsIntegral(object v) => v is int or long;

        // A key that marks a not-yet-stored row: null or numeric zero.
        public static bool IsNewKey(object k) => k == null || (IsIntegral(k) && Convert.ToInt64(k) == 0);

        public static IList NewList(Type elementType) => (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
    }
}
