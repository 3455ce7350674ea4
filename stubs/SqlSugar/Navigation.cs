// Stand-in for the SqlSugar ORM (not served by any registry here): reading and writing [Navigate] lists (OneToMany, ManyToMany).
using System.Collections;
using Row = System.Collections.Generic.Dictionary<string, object>;

namespace SqlSugar
{
    public partial class SqlSugarClient
    {
        // The navigations that take part: supported kinds, minus the ignored names (ignore == null: none take part).
        internal static IEnumerable<NavInfo> NavsOf(Type t, ICollection<string> ignore) =>
            EntityMeta.Of(t).Navs.Where(n => ignore != null && !ignore.Contains(n.Property.Name) &&
                (n.Attr.NavigateType == NavigateType.OneToMany || (n.Attr.NavigateType == NavigateType.ManyToMany && n.Attr.MappingType != null)));

        static bool Refers(Row r, string column, object key) => Values.Same(r.GetValueOrDefault(column), key);

        static void SetProperty(object obj, string name, object value)
        {
            var p = obj.GetType().GetProperty(name) ?? throw new InvalidOperationException($"{obj.GetType().Name} has no property {name}");
            p.SetValue(obj, Values.ConvertTo(value, p.PropertyType));
        }

        internal void FillNavs(object obj, ICollection<string> ignore)
        {
            var key = EntityMeta.Of(obj.GetType()).KeyOf(obj);
            if (key == null) return;
            lock (Sync)
                foreach (var n in NavsOf(obj.GetType(), ignore))
                {
                    var em = EntityMeta.Of(n.ElementType);
                    var targets = TableOf(em.Type).Rows;
                    var list = Values.NewList(n.ElementType);
                    // Children and link rows are found by comparing stored values in memory with
                    // Values.Same, so a long key matches an int key; SqlSugar runs these lookups
                    // as database queries.
                    if (n.Attr.NavigateType == NavigateType.OneToMany)
                        foreach (var r in targets.Where(r => Refers(r, n.Attr.Name, key))) list.Add(em.Materialize(r));
                    else
                        foreach (var link in TableOf(n.Attr.MappingType).Rows.Where(r => Refers(r, n.Attr.TypeAId, key)))
                        {
                            var target = targets.FirstOrDefault(r => Values.Same(em.KeyOf(r), link.GetValueOrDefault(n.Attr.TypeBId)));
                            if (target != null) list.Add(em.Materialize(target));
                        }
                    n.Property.SetValue(obj, list);
                }
        }

        // Writes one navigation list of a stored root; replace = UpdateNav semantics. A null list is left alone.
        internal void SaveNav(object root, object key, NavInfo n, bool replace)
        {
            if (n.Property.GetValue(root) is not IList list) return;
            var em = EntityMeta.Of(n.ElementType);
            lock (Sync)
                if (n.Attr.NavigateType == NavigateType.OneToMany)
                {
                    if (replace)
                    {
                        var keep = list.Cast<object>().Select(em.KeyOf).Where(k => !Values.IsNewKey(k)).ToList();
                        Delete(em.Type, r => Refers(r, n.Attr.Name, key) && !keep.Any(k => Values.Same(k, em.KeyOf(r))));
                    }
                    foreach (var child in list)
                    {
                        SetProperty(child, n.Attr.Name, key);
                        Save(child);
                    }
                }
                else
                {
                    if (replace) Delete(n.Attr.MappingType, r => Refers(r, n.Attr.TypeAId, key));
                    foreach (var element in list)
                    {
                        if (Values.IsNewKey(em.KeyOf(element))) Insert(element);
                        var link = Activator.CreateInstance(n.Attr.MappingType);
                        SetProperty(link, n.Attr.TypeAId, key);
                        SetProperty(link, n.Attr.TypeBId, em.KeyOf(element));
                        Insert(link);
                    }
                }
        }

        // Removes a root's children (OneToMany) or link rows (ManyToMany), then the root itself.
        internal void DeleteWithNavs(object root, ICollection<string> ignore)
        {
            var m = EntityMeta.Of(root.GetType());
            var key = m.KeyOf(root);
            lock (Sync)
            {
                if (key != null)
                    foreach (var n in NavsOf(root.GetType(), ignore))
                        if (n.Attr.NavigateType == NavigateType.OneToMany) Delete(n.ElementType, r => Refers(r, n.Attr.Name, key));
                        else Delete(n.Attr.MappingType, r => Refers(r, n.Attr.TypeAId, key));
                Delete(m.Type, r => Values.Same(m.KeyOf(r), key));
            }
        }
    }
}
