// Stand-in for the SqlSugar ORM (not served by any registry here): queryable, insert/update/delete builders and nav tasks.
using System.Linq.Expressions;

namespace SqlSugar
{
    internal sealed class SugarQueryable<T> : ISugarQueryable<T> where T : class, new()
    {
        readonly SqlSugarClient db;
        readonly List<Func<T, bool>> wheres = new();
        string[] include; // null: navigations are not filled

        public SugarQueryable(SqlSugarClient db) { this.db = db; }

        /// <summary>
        /// The expression is compiled and run against materialized objects in memory, whereas
        /// SqlSugar translates it into a SQL WHERE clause.
        /// </summary>
        public ISugarQueryable<T> Where(Expression<Func<T, bool>> expression) { wheres.Add(expression.Compile()); return this; }

        public ISugarQueryable<T> IncludesAllFirstLayer(params string[] ignoreProperyNameList) { include = ignoreProperyNameList ?? []; return this; }

        // Filtered snapshot, in insertion order.
        IEnumerable<T> Rows(Func<T, bool> extra = null) =>
            db.Read(typeof(T)).Cast<T>().Where(x => wheres.All(w => w(x)) && (extra == null || extra(x)));

        List<T> Load(IEnumerable<T> items)
        {
            var list = items.ToList();
            if (include != null) foreach (var x in list) db.FillNavs(x, include);
            return list;
        }

        public bool Any(Expression<Func<T, bool>> expression) => Rows(expression.Compile()).Any();
        public T First(Expression<Func<T, bool>> expression) => Load(Rows(expression.Compile()).Take(1)).FirstOrDefault();

        public T InSingle(object pkValue)
        {
            var m = EntityMeta.Of(typeof(T));
            return Load(Rows(x => Values.Same(m.KeyOf(x), pkValue)).Take(1)).FirstOrDefault();
        }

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
            // Insert here sets a zero int or long key on the object itself to the next number;
            // SqlSugar's ExecuteCommand returns only the row count and does not fill the key,
            // which is what ExecuteCommandIdentityIntoEntity is for.
            lock (db.Sync) foreach (var o in objs) db.Insert(o);
            return objs.Count;
        }
    }

    internal sealed class SugarUpdateable<T> : IUpdateable<T> where T : class, new()
    {
        readonly SqlSugarClient db;
        readonly T obj;

        public SugarUpdateable(SqlSugarClient db, T obj) { this.db = db; this.obj = obj; }

        public int ExecuteCommand() => obj == null ? 0 : db.Update(obj);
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
