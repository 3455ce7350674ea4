using Masa.Blazor;

namespace BelraNo.Dataview;

/// <summary>
/// A class the framework turns into a REST controller and a table.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public class DataviewAttribute : Attribute
{
    public string Title { get; set; }
    public string Alias { get; set; }
    public bool CreateApiController { get; set; } = true;
}

/// <summary>
/// A dataview whose rows nest by a parent id.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public class DataviewTreeAttribute : DataviewAttribute
{
    public string ParentIdFieldName { get; set; }
}

/// <summary>
/// A column of the dataview's table.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class DataviewColumnAttribute : Attribute
{
    public string Name { get; set; }
    public string Title { get; set; }
    public DataTableHeaderAlign Align { get; set; } = DataTableHeaderAlign.Start;
}

/// <summary>
/// A field of the dataview's add/edit form.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = true)]
public class DataviewFormItemAttribute : Attribute
{
    public string Name { get; set; }
    public string Title { get; set; }
    public int Order { get; set; }
}

/// <summary>
/// Fields that never leave the server in query results.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class QueryIgnoresAttribute(params string[] names) : Attribute
{
    public string[] Names { get; } = names;
}

/// <summary>A navigation list saved with its row.</summary>
[AttributeUsage(AttributeTargets.Property)]
public class CascadeSaveAttribute : Attribute { }

/// <summary>A navigation list deleted with its row.</summary>
[AttributeUsage(AttributeTargets.Property)]
public class CascadeDeleteAttribute : Attribute { }

/// <summary>
/// A row of a tree dataview.
/// </summary>
public interface IDataviewTree<T>
{
    string GetIcon();
    long GetValue();
    string GetLabel();
    List<T> GetChildren();
}
