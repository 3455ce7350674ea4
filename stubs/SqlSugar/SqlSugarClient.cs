// Stand-in for the SqlSugar ORM (not served by any registry here): the in-memory client and its table API keyed by Type.
using System.Linq.Expressions;
using Row = System.Collections.Generic.Dictionary<string, object>;

namespace SqlSugar
{
    public partial class SqlSugarClient : ISqlSugarClient
    {
        sealed class Table
        {
            public readonly List<Row> Rows = new();
            public long LastId;
        }

        internal readonly object Sync = new();
        readonly Dictionary<Type, Table> tables = new();

        public ISugarQueryable<T> Queryable<T>() where T : class, new() => new SugarQueryable<T>(this);
        public IInsertable<T> Insertable<T>(T insertObj) where T : class, new() => new SugarInsertable<T>(this, new List<T> { insertObj });
        public IInsertable<T> Insertable<T>(List<T> insertObjs) where T : class, new() => new SugarInsertable<T>(this, insertObjs);
        public IUpdateable<T> Updateable<T>(T updateObj) where T : class, new() => new SugarUpdateable<T>(this, updateObj);
        public INavTask<T> InsertNav<T>(T rootObject) where T : class, new() => new NavTask<T>(this, NavMode.Insert, rootObject, null);
        public INavTask<T> UpdateNav<T>(T rootObject) where T : class, new() => new NavTask<T>(this, NavMode.Update, rootObject, null);
        public INavTask<T> DeleteNav<T>(Expression<Func<T, bool>> whereExpression) where T : class, new() =>
            new NavTask<T>(this, NavMode.Delete, null, whereExpression.Compile());

        // ---- internal table API (callers may nest: lock is re-entrant) ----

        Table TableOf(Type t)
        {
            var tt = EntityMeta.Of(t).TableType;
            if (!tables.TryGetValue(tt, out var tb)) tables[tt] = tb = new Table();
            return tb;
        }

        // Snapshot of the rows of t's table (optionally filtered), materialized as t.
        internal List<object> Read(Type t, Func<Row, bool> filter = null)
        {
            var m = EntityMeta.Of(t);
            lock (Sync) return TableOf(t).Rows.Where(r => filter == null || filter(r)).Select(m.Materialize).ToList();
        }

        // Inserts obj (assigning an identity to a zero int/long key); returns its key.
        internal object Insert(object obj)
        {
            var m = EntityMeta.Of(obj.GetType());
            lock (Sync)
            {
                var tb = TableOf(m.Type);
                var kt = m.Key == null ? null : Nullable.GetUnderlyingType(m.Key.PropertyType) ?? m.Key.PropertyType;
                if (kt == typeof(int) || kt == typeof(long))
                {
                    var k = m.KeyOf(obj);
                    if (Values.IsNewKey(k)) m.Key.SetValue(obj, Values.ConvertTo(++tb.LastId, m.Key.PropertyType));
                    else tb.LastId = Math.Max(tb.LastId, Convert.ToInt64(k));
                }
                var row = new Row();
                m.Write(obj, row);
                tb.Rows.Add(row);
                return m.KeyOf(obj);
            }
        }

        // Updates the stored row with obj's key (0 when missing), checking and bumping version columns.
        internal int Update(object obj)
        {
            var m = EntityMeta.Of(obj.GetType());
            lock (Sync)
            {
                var key = m.KeyOf(obj);
                var row = key == null ? null : TableOf(m.Type).Rows.FirstOrDefault(r => Values.Same(m.KeyOf(r), key));
                if (row == null) return 0;
                foreach (var v in m.Versions)
                    if (!Values.Same(row.GetValueOrDefault(v.Name), v.GetValue(obj)))
                        throw new VersionExceptions("数据版本不一致，请刷新后重试");
                foreach (var v in m.Versions)
                {
                    var stored = row.GetValueOrDefault(v.Name);
                    v.SetValue(obj, Values.ConvertTo((stored == null ? 0L : Convert.ToInt64(stored)) + 1, v.PropertyType));
                }
                m.Write(obj, row);
                return 1;
            }
        }

        // Insert when the key is new or no stored row has it, else update.
        internal void Save(object obj)
        {
            lock (Sync)
                if (Values.IsNewKey(EntityMeta.Of(obj.GetType()).KeyOf(obj)) || Update(obj) == 0) Insert(obj);
        }

        internal int Delete(Type t, Func<Row, bool> match)
        {
            lock (Sync) return TableOf(t).Rows.RemoveAll(r => match(r));
        }
    }
}
