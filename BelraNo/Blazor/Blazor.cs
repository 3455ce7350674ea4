namespace BelraNo.Blazor;

/// <summary>
/// The navigation a Blazor app client offers its views.
/// </summary>
public interface IBlazorAppClient
{
    string ClientId { get; }
    void ToHomePage();
    void ToLoginPage();
    void NavigationToUrl(string url, bool forceLoad = false);
}

/// <summary>
/// The name under which route rows find a page.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public class MkbPageNameAttribute(string name) : Attribute
{
    public string Name { get; } = name;
}

/// <summary>Marks the app's main layout.</summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public class BlazorAppLayoutComponentAttribute : Attribute { }

/// <summary>Marks the app's header.</summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public class BlazorAppHeaderComponentAttribute : Attribute { }

/// <summary>Marks the app's not-found view.</summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public class BlazorAppNotFoundComponentAttribute : Attribute { }

/// <summary>Marks the app's no-access view.</summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public class BlazorAppUnauthorizedComponentAttribute : Attribute { }

/// <summary>
/// Finds the app's components by their marking attribute among the loaded assemblies.
/// </summary>
public static class BlazorAppComponents
{
    private static readonly Lazy<Type[]> AllTypes = new(() => AppDomain.CurrentDomain.GetAssemblies()
        .Where(assembly => !assembly.IsDynamic)
        .SelectMany(assembly =>
        {
            try { return assembly.GetExportedTypes(); }
            catch { return Type.EmptyTypes; }
        }).ToArray());

    public static Type Find<TAttribute>() where TAttribute : Attribute => AllTypes.Value.FirstOrDefault(type => type.IsDefined(typeof(TAttribute), false));

    public static Type FindPage(string pageName) => AllTypes.Value.FirstOrDefault(type => type.GetCustomAttributes(typeof(MkbPageNameAttribute), false).OfType<MkbPageNameAttribute>().Any(a => a.Name == pageName));
}
