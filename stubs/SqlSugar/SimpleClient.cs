// Stand-in for the SqlSugar ORM (not served by any registry here): SimpleClient<T>, a per-entity repository over a client.
using System.Linq.Expressions;

namespace SqlSugar
{
    public class SimpleClient<T> : ISimpleClient<T> where T : class, new()
    {
        public SimpleClient(ISqlSugarClient context) { Context = context; }

        public virtual ISqlSugarClient Context { get; set; }
        public virtual T GetById(object id) => Context.Queryable<T>().InSingle(id);
        public virtual T GetFirst(Expression<Func<T, bool>> whereExpression) => Context.Queryable<T>().First(whereExpression);
        public virtual bool Insert(T insertObj) => Context.Insertable(insertObj).ExecuteCommand() > 0;
        public virtual bool Update(T updateObj) => Context.Updateable(updateObj).ExecuteCommand() > 0;
    }
}
