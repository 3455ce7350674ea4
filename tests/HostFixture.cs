/*
 * Starts one in-process copy of the application for every test class in the "host" collection. It
 * hands out HTTP clients rooted at the /ms/ base path, clients already signed in through the
 * sign-in endpoint, and bUnit contexts that reuse the host's own singletons. A startup filter
 * ahead of the app's pipeline lets a test choose the caller's IP through a request header. Tests
 * share the host, its database and mutable options, so test parallelization is disabled for the
 * whole assembly.
 */
using System.Net;
using BelraNo.Blazor.MsAppClient;
using BelraNo.Blazor.MsAppClient.Providers;
using BelraNo.Blazor.MsAppClient.Services;
using Microsoft.AspNetCore.Builder;
using Masa.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Options;
using BelraNo;
using BelraNo.Supports;
using SqlSugar;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests;

/// <summary>
/// The started host, shared by every test; a request header X-Test-Ip sets the caller's address.
/// </summary>
public class HostFixture : WebApplicationFactory<Program>
{
    /// <summary>
    /// Startup filters wrap the app's Configure, so this filter's middleware runs before any of the
    /// app's own.
    /// </summary>
    protected override void ConfigureWebHost(IWebHostBuilder builder) =>
        builder.ConfigureServices(services => services.AddTransient<IStartupFilter, RemoteIpStartupFilter>());

    public T Get<T>() => Services.GetRequiredService<T>();

    /// <summary>
    /// Redirects are not followed, so tests can read Location headers. The trailing slash makes
    /// relative paths such as "login" resolve to /ms/login.
    /// </summary>
    public HttpClient Client() => CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false, BaseAddress = new Uri("http://localhost/ms/") });

    /// <summary>
    /// A client whose cookie the sign-in endpoint set, as after a login.
    /// </summary>
    public async Task<HttpClient> SignedIn(long memberId)
    {
        var client = Client();
        // The ticket is protected with the host's data protection provider, so the sign-in
        // endpoint can read it back. The endpoint then sets the cookie, which the client keeps for
        // later requests, and answers with a redirect to rt, which is the only sign of success
        // checked.
        var ticket = MsAppClientService.CreateTicket(Get<IDataProtectionProvider>(), memberId);
        var answer = await client.GetAsync($"{MsAppClientService.SignInPath}?ticket={Uri.EscapeDataString(ticket)}&rt=/ms/");
        Assert.Equal(HttpStatusCode.Redirect, answer.StatusCode);
        return client;
    }

    /// <summary>
    /// A component context over the host's services with one circuit's client, signed in as the member or anonymous.
    /// </summary>
    public BunitContext Blazor(long? memberId = null)
    {
        var context = new BunitContext();
        // Loose mode returns defaults for JS calls that were not set up instead of failing.
        context.JSInterop.Mode = JSRuntimeMode.Loose;
        context.Services.AddMasaBlazor();
        // The client service and the authentication provider are scoped to this context, like one
        // circuit. The listed host services are copied in as singletons, so components see the
        // host's database, settings and state.
        context.Services.AddScoped<IMsAppClientService, MsAppClientService>();
        context.Services.AddScoped<AuthenticationStateProvider, MsAppAuthenticationServiceProvider>();
        foreach (var type in new[] { typeof(IHttpContextAccessor), typeof(IMsAppService), typeof(IMsMemberService), typeof(ICaptchaProvider), typeof(IDataProtectionProvider),
            typeof(IOptionsMonitor<MsAppClientSettingsOptions>), typeof(IOptions<AppSettingsOptions>), typeof(ISqlSugarClient), typeof(IStorageProvider), typeof(IMaterialService), typeof(IIpAccessControlService) })
        {
            context.Services.AddSingleton(type, Services.GetRequiredService(type));
        }
        // A null member id, or no auth user for it, leaves an empty principal, which is anonymous.
        var identity = memberId == null ? null : Get<IMsMemberService>().GetMsAppAuthUserByAccount(memberId.Value);
        var user = identity == null ? new System.Security.Claims.ClaimsPrincipal() : MsAppClientService.CreatePrincipal(identity);
        ((MsAppAuthenticationServiceProvider)context.Services.GetRequiredService<AuthenticationStateProvider>()).SetAuthenticationState(Task.FromResult(new AuthenticationState(user)));
        return context;
    }

    /// <summary>
    /// The component inside an MApp, which shows the snackbars.
    /// </summary>
    public static RenderFragment InApp<T>() where T : IComponent => builder =>
    {
        // MApp is the root so snackbars have somewhere to render; the component is its child
        // content.
        builder.OpenComponent<MApp>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<T>(2);
            content.CloseComponent();
        }));
        builder.CloseComponent();
    };

    private class RemoteIpStartupFilter : IStartupFilter
    {
        public Action<IApplicationBuilder> Configure(Action<IApplicationBuilder> next) => app =>
        {
            // Only requests that carry the header are changed; IPAddress.Parse throws on text that
            // is not an address.
            app.Use((context, nextMiddleware) =>
            {
                if (context.Request.Headers.TryGetValue("X-Test-Ip", out var ip))
                {
                    context.Connection.RemoteIpAddress = IPAddress.Parse(ip);
                }
                return nextMiddleware(context);
            });
            // next runs after Use, so the address is set before the app's middleware reads it.
            next(app);
        };
    }
}

/// <summary>
/// Ties the "host" collection to one shared HostFixture.
/// </summary>
[CollectionDefinition("host")]
public class HostCollection : ICollectionFixture<HostFixture>
{
}
