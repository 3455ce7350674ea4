/*
 * Runs one client per circuit, with sign-in state that a cookie later carries. Login checks the
 * address, the captcha and the credentials, then signs the circuit's provider in and keeps a
 * pending sign-in path that holds a protected ticket. The next NavigationToUrl folds its target
 * into that path as rt and forces a full load. The request then reaches the endpoint from
 * MapSignEndpoints, which opens the ticket, signs in within the HTTP request and redirects locally
 * to rt. Logout leaves the sign-out path in the same way.
 */
using System.Security.Claims;
using System.Security.Cryptography;
using BelraNo.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Options;

namespace BelraNo.Blazor.MsAppClient.Services;

/// <summary>
/// The client of one circuit. A circuit cannot set a cookie: a sign-in leaves a short-lived
/// protected ticket, and the next navigation passes the sign-in endpoint that sets the cookie
/// (a sign-out passes the sign-out endpoint the same way).
/// </summary>
public class MsAppClientService : IMsAppClientService
{
    /// <summary>
    /// Has no leading slash. MapSignEndpoints adds "/" when it maps this path, while
    /// NavigationToUrl navigates to it as given, so NavigationManager resolves it against the base
    /// URI.
    /// </summary>
    public const string SignInPath = "_msapp/signin";

    public const string SignOutPath = "_msapp/signout";

    /// <summary>
    /// CreateTicket and the sign-in endpoint both build their protector from this purpose. A ticket
    /// protected under any other purpose fails to unprotect.
    /// </summary>
    private const string TicketPurpose = "MsAppClient.SignIn";

    private readonly IMsAppService AppService;
    private readonly IMsMemberService MemberService;
    private readonly ICaptchaProvider CaptchaProvider;
    private readonly NavigationManager Navigation;
    private readonly AuthenticationStateProvider AuthProvider;
    private readonly IDataProtectionProvider ProtectionProvider;
    private readonly IOptionsMonitor<MsAppClientSettingsOptions> MsOptions;
    private readonly IIpAccessControlService IpAccessControl;
    private readonly IHttpContextAccessor HttpContextAccessor;

    /// <summary>
    /// The endpoint the next navigation passes, with its query, or null.
    /// </summary>
    private string PendingSignPath;

    public MsAppClientService(IMsAppService appService, IMsMemberService memberService, ICaptchaProvider captchaProvider, NavigationManager navigation,
        AuthenticationStateProvider authProvider, IDataProtectionProvider protectionProvider, IOptionsMonitor<MsAppClientSettingsOptions> options,
        IIpAccessControlService ipAccessControl, IHttpContextAccessor httpContextAccessor)
    {
        AppService = appService;
        MemberService = memberService;
        CaptchaProvider = captchaProvider;
        Navigation = navigation;
        AuthProvider = authProvider;
        ProtectionProvider = protectionProvider;
        MsOptions = options;
        IpAccessControl = ipAccessControl;
        HttpContextAccessor = httpContextAccessor;
    }

    /// <summary>
    /// A new value is made for each instance, so each circuit checks its captcha under its own key,
    /// "Login:{ClientId}".
    /// </summary>
    public string ClientId { get; } = Guid.NewGuid().ToString("N");

    /// <summary>
    /// Waits synchronously for the authentication state. It yields null when the NameIdentifier
    /// claim is missing or not numeric, which is the case for an anonymous user.
    /// </summary>
    private long? CurrentMemberId =>
        long.TryParse(AuthProvider.GetAuthenticationStateAsync().GetAwaiter().GetResult().User.FindFirstValue(ClaimTypes.NameIdentifier), out long id) ? id : null;

    public List<MsRouteEntity> GetAppRoutes() => AppService.GetRoutes();

    /// <summary>
    /// The signed-in member's menus as trees, by Sort.
    /// </summary>
    public List<MenuNode> GetAppMenus()
    {
        // A circuit with nobody signed in gets no menus.
        if (CurrentMemberId is not long memberId)
        {
            return [];
        }
        // Sorting by Sort and then by Id gives siblings a fixed order, because the loop below
        // appends children in this order.
        var menus = MemberService.GetLoginMemberAccessibleMenus(memberId).OrderBy(menu => menu.Sort).ThenBy(menu => menu.Id).ToList();
        var routes = GetAppRoutes();
        // Builds every node before any linking, so a child can be attached even when it sorts
        // ahead of its parent. An INNER url of "/users/list" becomes "users/list".
        var nodes = menus.ToDictionary(menu => menu.Id, menu => new MenuNode
        {
            Id = menu.Id.ToString(),
            ParentId = menu.ParentId.ToString(),
            Type = menu.Type,
            Title = menu.Title,
            Icon = menu.IconName,
            // An INNER url is relative to BasePath, an OUTER one stays as it is.
            Url = menu.UrlType == MsMenuUrlTypeEnum.INNER ? menu.Url?.TrimStart('/') : menu.Url,
            RouteTemplates = routes.Where(route => route.MenuId == menu.Id).Select(route => route.Template).ToList(),
        });
        // A menu becomes a root when its ParentId is not among the reachable menus, for example 0.
        var roots = new List<MenuNode>();
        foreach (var menu in menus)
        {
            if (nodes.TryGetValue(menu.ParentId, out var parent))
            {
                parent.AppendChildren(nodes[menu.Id]);
            }
            else
            {
                roots.Add(nodes[menu.Id]);
            }
        }
        return roots;
    }

    /// <summary>
    /// Checks the client's address against the LOGIN lists, the captcha stored under Login:{ClientId}, then the account and password.
    /// </summary>
    public async Task<bool> Login(LoginFormModel loginFormModel)
    {
        // Checks the address only when UseIpAccessControl is on and an HttpContext with a remote
        // address exists; otherwise this step is passed over.
        if (MsOptions.CurrentValue.UseIpAccessControl && HttpContextAccessor.HttpContext?.GetRemoteIpAddressToIPv4() is string ip && !IpAccessControl.VerifyLogin(ip))
        {
            return false;
        }
        // Compares the code with the captcha stored under this circuit's key. A wrong or missing
        // code stops the login before the account is looked up.
        if (!CaptchaProvider.VerifyValue($"Login:{ClientId}", loginFormModel.VCode))
        {
            return false;
        }
        var identity = AppService.Login(loginFormModel.Account, loginFormModel.Password);
        if (identity == null)
        {
            return false;
        }
        // Signs the circuit in at once, so menus and authorization work in this circuit before the
        // cookie is set.
        await ((AbsAuthenticationServiceProvider)AuthProvider).SignInAsync(CreatePrincipal(identity));
        // Escapes the ticket as a query value. It is used on the next navigation, which has one
        // minute before the ticket expires.
        PendingSignPath = $"{SignInPath}?ticket={Uri.EscapeDataString(CreateTicket(ProtectionProvider, identity.Id))}";
        return true;
    }

    public async Task Logout()
    {
        if (CurrentMemberId is long memberId)
        {
            // The logout log is written only when a member id is known. The sign-out below runs
            // either way.
            await AppService.Logout(memberId);
        }
        await ((AbsAuthenticationServiceProvider)AuthProvider).SignOutAsync();
        // Has no query, so NavigationToUrl appends "?rt=" instead of "&rt=".
        PendingSignPath = SignOutPath;
    }

    /// <summary>
    /// The first URL of the member's menus, else the login page.
    /// </summary>
    public void ToHomePage()
    {
        // Takes the first non-empty URL among the root menus, in their sorted order.
        var url = GetAppMenus().Select(menu => menu.GetFirstNodeUrl()).FirstOrDefault(url => !string.IsNullOrEmpty(url));
        if (url == null)
        {
            ToLoginPage();
        }
        else
        {
            NavigationToUrl(url);
        }
    }

    /// <summary>
    /// The login page, carrying the current address as rt.
    /// </summary>
    public void ToLoginPage()
    {
        // Uses "login" when no route has the page name LoginPage.
        var template = GetAppRoutes().FirstOrDefault(route => route.PageName == "LoginPage")?.Template ?? "login";
        var current = new Uri(Navigation.Uri).PathAndQuery;
        // With BasePath "ms" and template "login", the string before ToWebAccessPath is
        // "/ms/login".
        var loginPath = $"/{MsOptions.CurrentValue.BasePath}/{template}".ToWebAccessPath();
        // If the browser is already on the login page, the address is kept so rt is not nested.
        // From "/ms/users?x=1" this gives "/ms/login?rt=%2Fms%2Fusers%3Fx%3D1".
        NavigationToUrl(current.StartsWith(loginPath) ? current : $"{loginPath}?rt={Uri.EscapeDataString(current)}");
    }

    public void NavigationToUrl(string url, bool forceLoad = false)
    {
        // Consumes the pending path once and forces a full load, because only a real HTTP request
        // reaches the endpoint. The target becomes its rt; "users" under base "/ms/" becomes
        // "…&rt=%2Fms%2Fusers".
        if (PendingSignPath != null)
        {
            url = $"{PendingSignPath}{(PendingSignPath.Contains('?') ? '&' : '?')}rt={Uri.EscapeDataString(Navigation.ToAbsoluteUri(url).PathAndQuery)}";
            PendingSignPath = null;
            forceLoad = true;
        }
        Navigation.NavigateTo(url, forceLoad);
    }

    /// <summary>
    /// The short-lived protected ticket that the sign-in endpoint turns into the member's cookie.
    /// </summary>
    public static string CreateTicket(IDataProtectionProvider protection, long memberId) => TicketProtector(protection).Protect(memberId.ToString(), TimeSpan.FromMinutes(1));

    /// <summary>
    /// Gives tickets a time limit: Unprotect throws a CryptographicException once the minute passes
    /// or the text has been altered.
    /// </summary>
    private static ITimeLimitedDataProtector TicketProtector(IDataProtectionProvider protection) => protection.CreateProtector(TicketPurpose).ToTimeLimitedDataProtector();

    /// <summary>
    /// NameIdentifier carries the member id that CurrentMemberId and MsAuthorizeRequirement parse.
    /// A null Account becomes an empty Name.
    /// </summary>
    public static ClaimsPrincipal CreatePrincipal(MsAuthUserIdentity identity) => new(new ClaimsIdentity(
    [
        new Claim(ClaimTypes.NameIdentifier, identity.Id.ToString()),
        new Claim(ClaimTypes.Name, identity.Account ?? ""),
        new Claim("IsSuper", identity.IsSuper.ToString()),
    ], "MsAppClient"));

    /// <summary>
    /// Maps the sign-in and sign-out endpoints that the next navigation after Login or Logout passes.
    /// </summary>
    public static void MapSignEndpoints(IEndpointRouteBuilder endpoints)
    {
        // Binds ticket and rt from the query string and the services from the request's container.
        endpoints.MapGet("/" + SignInPath, async (string ticket, string rt, IDataProtectionProvider protection, IMsMemberService members, AuthenticationStateProvider auth) =>
        {
            MsAuthUserIdentity identity;
            try
            {
                // Throws a CryptographicException for an expired or altered ticket, which leads to
                // a bad request. A deleted member yields null, which ends the same way.
                identity = members.GetMsAppAuthUserByAccount(long.Parse(TicketProtector(protection).Unprotect(ticket)));
            }
            catch (CryptographicException)
            {
                identity = null;
            }
            if (identity == null)
            {
                return Results.BadRequest();
            }
            // Makes the same call as Login, but inside an HTTP request, where the response can
            // carry a cookie.
            await ((AbsAuthenticationServiceProvider)auth).SignInAsync(CreatePrincipal(identity));
            // Redirects only to a local path, as LocalOrRoot filters it below.
            return Results.LocalRedirect(LocalOrRoot(rt));
        });
        endpoints.MapGet("/" + SignOutPath, async (string rt, AuthenticationStateProvider auth) =>
        {
            // Signs out within the request so the response can clear the cookie, then returns to
            // rt.
            await ((AbsAuthenticationServiceProvider)auth).SignOutAsync();
            return Results.LocalRedirect(LocalOrRoot(rt));
        });
    }

    /// <summary>
    /// Keeps "/ms/users", but turns "//host/x", "/\host", "users" and null into "/".
    /// </summary>
    private static string LocalOrRoot(string url) => url != null && url.StartsWith('/') && !url.StartsWith("//") && !url.StartsWith("/\\") ? url : "/";
}
