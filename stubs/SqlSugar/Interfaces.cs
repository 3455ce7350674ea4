// Stand-in for the SqlSugar ORM (not served by any registry here): the public client, query and command interfaces.
using System.Linq.Expressions;

namespace SqlSugar
{
    public interface ISqlSugarClient
    {
        ISugarQueryable<T> Queryable<T>() where T : class, new();
        IInsertable<T> Insertable<T>(T insertObj) where T : class, new();
        IInsertable<T> Insertable<T>(List<T> insertObjs) where T : class, new();
        IUpdateable<T> Updateable<T>(T updateObj) where T : class, new();
        INavTask<T> InsertNav<T>(T rootObject) where T : class, new();
        INavTask<T> UpdateNav<T>(T rootObject) where T : class, new();
        INavTask<T> DeleteNav<T>(Expression<Func<T, bool>> whereExpression) where T : class, new();
    }

    public interface ISugarQueryable<T> where T : class, new()
    {
        ISugarQueryable<T> Where(Expression<Func<T, bool>> expression);
        ISugarQueryable<T> IncludesAllFirstLayer(params string[] ignoreProperyNameList);
        bool Any(Expression<Func<T, bool>> expression);
        T First(Expression<Func<T, bool>> expression);
        T InSingle(object pkValue);
        List<T> ToList();
        List<T> ToPageList(int pageNumber, int pageSize, ref int totalNumber);
    }

    /// <summary>
    /// Only ExecuteCommand is declared; SqlSugar's IInsertable also offers ExecuteReturnIdentity
    /// and ExecuteCommandIdentityIntoEntity, which this stub lacks.
    /// </summary>
    public interface IInsertable<T> where T : class, new()
    {
        int ExecuteCommand();
    }

    public interface IUpdateable<T> where T : class, new()
    {
        int ExecuteCommand();
    }

    public interface INavTask<T> where T : class, new()
    {
        INavTask<T> IncludesAllFirstLayer(params string[] ignoreProperyNameList);
        bool ExecuteCommand();
    }

    public interface ISimpleClient<T> where T : class, new()
    {
        ISqlSugarClient Context { get; set; }
        T GetById(object id);
        T GetFirst(Expression<Func<T, bool>> whereExpression);
        bool Insert(T insertObj);
        bool Update(T updateObj);
    }
}
