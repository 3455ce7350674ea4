namespace BelraNo.Blazor.Components;

/// <summary>
/// What a table's BodyContent renders: the rows of the current page.
/// </summary>
public class MkbDataviewTableContentContext<T>(List<T> items)
{
    public List<T> Items { get; } = items;
}
