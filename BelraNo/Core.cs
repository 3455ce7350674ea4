using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace BelraNo;

/// <summary>
/// The application's root services, set once at start.
/// </summary>
public static class SysaLio
{
    public static IServiceProvider Services { get; set; }

    public static T GetRequiredService<T>() where T : notnull => Services.GetRequiredService<T>();

    public static T GetOptions<T>() where T : class => Services.GetService<IOptionsMonitor<T>>()?.CurrentValue;
}

/// <summary>
/// The hosting application.
/// </summary>
public static class MkApp
{
    public static IWebHostEnvironment WebHostEnvironment { get; set; }
}

/// <summary>
/// The application's own settings (section "AppSettings").
/// </summary>
public class AppSettingsOptions
{
    public string AppName { get; set; }
    public string ContactEmail { get; set; }
    public string ContactTel { get; set; }
    public string CopyRight { get; set; }
}

/// <summary>
/// Orders a controller in the API description.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
public class ApiDescriptionSettingsAttribute : Attribute
{
    public int Order { get; set; }
}

public static class CommonExtensions
{
    /// <summary>
    /// One leading slash and no doubled slashes.
    /// </summary>
    public static string ToWebAccessPath(this string path) => Regex.Replace("/" + path.Replace('\\', '/'), "/{2,}", "/");

    public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
    {
        foreach (var item in items)
        {
            action(item);
        }
    }

    public static string GetRemoteIpAddressToIPv4(this HttpContext context) => context.Connection.RemoteIpAddress?.MapToIPv4().ToString();
}
