// Stand-in for the SqlSugar ORM (not served by any registry here): queryable, insert/update/delete builders and nav tasks.
using System.Linq.Expressions;

namespace SqlSugar
{
    internal sealed class SugarQueryable<T> : ISugarQueryable<T> where T : class, new()
    {
        readonly SqlSugarClient db;
        readonly List<Func<T, bool>> wheres = new();
        readonly List<(Func<T, object> Key, bool Desc)> orders = new();
        string[] include; // null: navigations are not filled

        public SugarQueryable(SqlSugarClient db) { this.db = db; }

        public ISugarQueryable<T> Where(Expression<Func<T, bool>> expression) { wheres.Add(expression.Compile()); return this; }

        public ISugarQueryable<T> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc)
        {
            orders.Add((expression.Compile(), type == OrderByType.Desc));
            return this;
        }

        public ISugarQueryable<T> IncludesAllFirstLayer(params string[] ignoreProperyNameList) { include = ignoreProperyNameList ?? []; return this; }

        // Filtered, ordered snapshot; later OrderBy calls act as ThenBy.
        IEnumerable<T> Rows(Func<T, bool> extra = null)
        {
            var q = db.Read(typeof(T)).Cast<T>().Where(x => wheres.All(w => w(x)) && (extra == null || extra(x)));
            IOrderedEnumerable<T> o = null;
            foreach (var (key, desc) in orders)
                o = o == null ? (desc ? q.OrderByDescending(key) : q.OrderBy(key)) : (desc ? o.ThenByDescending(key) : o.ThenBy(key));
            return o ?? q;
        }

        List<T> Load(IEnumerable<T> items)
        {
            var list = items.ToList();
            if (include != null) foreach (var x in list) db.FillNavs(x, include);
            return list;
        }

        public bool Any() => Rows().Any();
        public bool Any(Expression<Func<T, bool>> expression) => Rows(expression.Compile()).Any();
        public T First() => Load(Rows().Take(1)).FirstOrDefault();
        public T First(Expression<Func<T, bool>> expression) => Load(Rows(expression.Compile()).Take(1)).FirstOrDefault();

        public T InSingle(object pkValue)
        {
            var m = EntityMeta.Of(typeof(T));
            return Load(Rows(x => Values.Same(m.KeyOf(x), pkValue)).Take(1)).FirstOrDefault();
        }

        public int Count() => Rows().Count();
        public List<T> ToList() => Load(Rows());

        public List<T> ToPageList(int pageNumber, int pageSize, ref int totalNumber)
        {
            var all = Rows().ToList();
            totalNumber = all.Count;
            return Load(all.Skip((Math.Max(pageNumber, 1) - 1) * pageSize).Take(pageSize));
        }
    }

    internal sealed class SugarInsertable<T> : IInsertable<T> where T : class, new()
    {
        readonly SqlSugarClient db;
        readonly List<T> objs;

        public SugarInsertable(SqlSugarClient db, List<T> objs) { this.db = db; this.objs = objs?.Where(o => o != null).ToList() ?? new List<T>(); }

        public int ExecuteCommand()
        {
            lock (db.Sync) foreach (var o in objs) db.Insert(o);
            return objs.Count;
        }

        public long ExecuteReturnBigIdentity()
        {
            object first;
            lock (db.Sync) first = objs.Select(db.Insert).ToList().FirstOrDefault();
            return Values.IsIntegral(first) ? Convert.ToInt64(first) : 0;
        }
    }

    internal sealed class SugarUpdateable<T> : IUpdateable<T> where T : class, new()
    {
        readonly SqlSugarClient db;
        readonly T obj;

        public SugarUpdateable(SqlSugarClient db, T obj) { this.db = db; this.obj = obj; }

        public int ExecuteCommand() => obj == null ? 0 : db.Update(obj);
    }

    internal sealed class SugarDeleteable<T> : IDeleteable<T> where T : class, new()
    {
        readonly SqlSugarClient db;
        readonly List<Func<T, bool>> wheres = new();
        List<object> keys; // null: no In() given

        public SugarDeleteable(SqlSugarClient db) { this.db = db; }

        public IDeleteable<T> Where(Expression<Func<T, bool>> expression) { wheres.Add(expression.Compile()); return this; }

        // Accepts a single key or a collection of keys.
        public IDeleteable<T> In(object primaryKeyValue)
        {
            (keys ??= new List<object>()).AddRange(Values.Expand(primaryKeyValue));
            return this;
        }

        public int ExecuteCommand()
        {
            if (wheres.Count == 0 && keys == null) return 0;
            var m = EntityMeta.Of(typeof(T));
            return db.Delete(typeof(T), r =>
                (keys == null || keys.Any(k => Values.Same(k, m.KeyOf(r)))) &&
                (wheres.Count == 0 || wheres.All(w => w((T)m.Materialize(r)))));
        }
    }

    internal enum NavMode { Insert, Update, Delete }

    internal sealed class NavTask<T> : INavTask<T> where T : class, new()
    {
        readonly SqlSugarClient db;
        readonly NavMode mode;
        readonly T root;
        readonly Func<T, bool> where;
        string[] include; // null: no navigation takes part

        public NavTask(SqlSugarClient db, NavMode mode, T root, Func<T, bool> where)
        {
            this.db = db; this.mode = mode; this.root = root; this.where = where;
        }

        public INavTask<T> IncludesAllFirstLayer(params string[] ignoreProperyNameList) { include = ignoreProperyNameList ?? []; return this; }

        public bool ExecuteCommand()
        {
            lock (db.Sync)
            {
                if (mode == NavMode.Delete)
                {
                    foreach (var r in db.Read(typeof(T)).Cast<T>().Where(where)) db.DeleteWithNavs(r, include);
                    return true;
                }
                if (root == null) return false;
                if (mode == NavMode.Insert) db.Insert(root);
                else if (db.Update(root) == 0) return false;
                var key = EntityMeta.Of(root.GetType()).KeyOf(root);
                foreach (var n in SqlSugarClient.NavsOf(root.GetType(), include)) db.SaveNav(root, key, n, mode == NavMode.Update);
                return true;
            }
        }
    }
}
