using System.Reflection;
using BelraNo.Database;
using SqlSugar;

namespace BelraNo.Dataview;

/// <summary>
/// Reads and writes a dataview's rows with its navigation lists; the REST controller and the
/// table component both go through it.
/// </summary>
public class DataviewService<T>(ISqlSugarClient db) where T : BaseEntity, new()
{
    private static readonly PropertyInfo[] Navigates = typeof(T).GetProperties().Where(p => p.IsDefined(typeof(NavigateAttribute), true)).ToArray();

    private static readonly string[] NotSaved = Navigates.Where(p => !p.IsDefined(typeof(CascadeSaveAttribute), true)).Select(p => p.Name).ToArray();

    private static readonly string[] NotDeleted = Navigates.Where(p => !p.IsDefined(typeof(CascadeDeleteAttribute), true)).Select(p => p.Name).ToArray();

    /// <summary>
    /// The fields named by [QueryIgnores].
    /// </summary>
    public static readonly PropertyInfo[] QueryIgnores = typeof(T).GetCustomAttributes<QueryIgnoresAttribute>(true)
        .SelectMany(a => a.Names).Select(name => typeof(T).GetProperty(name)).Where(p => p != null).ToArray();

    public (List<T> Items, int Total) GetPage(int page, int size)
    {
        int total = 0;
        var items = db.Queryable<T>().IncludesAllFirstLayer().ToPageList(Math.Max(page, 1), Math.Max(size, 1), ref total);
        items.ForEach(HideIgnored);
        return (items, total);
    }

    public List<T> GetAll() => db.Queryable<T>().IncludesAllFirstLayer().ToList();

    /// <summary>
    /// One row; its [QueryIgnores] fields only when asked for (the edit form).
    /// </summary>
    public T Get(long id, bool withIgnored = false)
    {
        var item = db.Queryable<T>().IncludesAllFirstLayer().InSingle(id);
        if (item != null && !withIgnored)
        {
            HideIgnored(item);
        }
        return item;
    }

    public long Add(T item)
    {
        db.InsertNav(item).IncludesAllFirstLayer(NotSaved).ExecuteCommand();
        return item.Id;
    }

    /// <summary>
    /// Updates the row and its [CascadeSave] lists; a [QueryIgnores] field left empty keeps its stored value.
    /// </summary>
    public void Update(T item)
    {
        var stored = db.Queryable<T>().InSingle(item.Id) ?? throw new KeyNotFoundException($"数据 {item.Id} 不存在");
        foreach (var field in QueryIgnores.Where(p => p.GetValue(item) == null))
        {
            field.SetValue(item, field.GetValue(stored));
        }
        db.UpdateNav(item).IncludesAllFirstLayer(NotSaved).ExecuteCommand();
    }

    public void Delete(long id) => db.DeleteNav<T>(x => x.Id == id).IncludesAllFirstLayer(NotDeleted).ExecuteCommand();

    private static void HideIgnored(T item) => QueryIgnores.ForEach(p => p.SetValue(item, null));
}
