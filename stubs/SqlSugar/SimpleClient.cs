// Stand-in for the SqlSugar ORM (not served by any registry here): SimpleClient<T>, a per-entity repository over a client.
using System.Linq.Expressions;

namespace SqlSugar
{
    public class SimpleClient<T> : ISimpleClient<T> where T : class, new()
    {
        public SimpleClient() { }
        public SimpleClient(ISqlSugarClient context) { Context = context; }

        public virtual ISqlSugarClient Context { get; set; }
        public virtual ISugarQueryable<T> AsQueryable() => Context.Queryable<T>();
        public virtual T GetById(object id) => AsQueryable().InSingle(id);
        public virtual List<T> GetList() => AsQueryable().ToList();
        public virtual List<T> GetList(Expression<Func<T, bool>> whereExpression) => AsQueryable().Where(whereExpression).ToList();
        public virtual T GetFirst(Expression<Func<T, bool>> whereExpression) => AsQueryable().First(whereExpression);
        public virtual bool IsAny(Expression<Func<T, bool>> whereExpression) => AsQueryable().Any(whereExpression);
        public virtual bool Insert(T insertObj) => Context.Insertable(insertObj).ExecuteCommand() > 0;
        public virtual long InsertReturnBigIdentity(T insertObj) => Context.Insertable(insertObj).ExecuteReturnBigIdentity();
        public virtual bool Update(T updateObj) => Context.Updateable(updateObj).ExecuteCommand() > 0;
        public virtual bool DeleteById(object id) => Context.Deleteable<T>().In(id).ExecuteCommand() > 0;
        public virtual bool Delete(Expression<Func<T, bool>> whereExpression) => Context.Deleteable<T>().Where(whereExpression).ExecuteCommand() > 0;
    }
}
