/*
 * Host start-up. It binds settings and registers the database client, app services, cookie
 * authentication, the member authorization policy and controllers, including generated dataview
 * controllers. After Build it sets the static service and environment holders, then loads
 * seed.json into the database on every start before building the pipeline. Order in the pipeline
 * matters: the IP middleware runs first, and runtime-stored files are served at the base path
 * before UsePathBase strips it. Authentication and authorization follow routing, and the Swagger
 * document and UI are mapped only in development.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using BelraNo;
using BelraNo.Blazor.MsAppClient;
using BelraNo.Blazor.MsAppClient.Data.Entitys;
using BelraNo.Blazor.MsAppClient.Middlewares;
using BelraNo.Blazor.MsAppClient.Providers;
using BelraNo.Blazor.MsAppClient.Services;
using BelraNo.Database;
using BelraNo.Dataview;
using BelraNo.Supports;
using Host;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Options;
using SqlSugar;

var builder = WebApplication.CreateBuilder(args);
var services = builder.Services;
services.Configure<AppSettingsOptions>(builder.Configuration.GetSection("AppSettings"));
services.Configure<MsAppClientSettingsOptions>(builder.Configuration.GetSection("MsAppClientSettings"));
services.AddRazorComponents().AddInteractiveServerComponents();
services.AddMasaBlazor();
services.AddDistributedMemoryCache();
services.AddHttpContextAccessor();
services.AddSingleton<ISqlSugarClient, SqlSugarClient>();
services.AddSingleton<IMsMemberService, MsMemberService>();
services.AddSingleton<IMsAppService, MsAppService>();
services.AddSingleton<IMaterialService, MaterialService>();
services.AddSingleton<IIpAccessControlService, IpAccessControlServiceImpl>();
services.AddSingleton<IStorageProvider, LocalStorageProvider>();
services.AddSingleton<ICaptchaProvider, CacheCaptchaProvider>();
services.AddScoped<IMsAppClientService, MsAppClientService>();
services.AddScoped<AuthenticationStateProvider, MsAppAuthenticationServiceProvider>();
services.AddCascadingAuthenticationState();
services.AddAuthentication(CookieAuthenticationDefaults.AuthenticationScheme).AddCookie(options =>
{
    // API callers without a session are refused instead of redirected.
    options.Events.OnRedirectToLogin = context =>
    {
        context.Response.StatusCode = StatusCodes.Status401Unauthorized;
        return Task.CompletedTask;
    };
});
services.AddAuthorizationBuilder().AddPolicy(MsAuthorizeAttribute.PolicyName, policy => policy.AddRequirements(new MsAuthorizeRequirement()));
services.AddControllers(options =>
{
    options.Filters.Add<MsAppResultProvider>();
    // Entity fields are checked by their own annotations only, not by nullability.
    options.SuppressImplicitRequiredAttributeForNonNullableReferenceTypes = true;
}).AddDataviewControllers(typeof(IMsAppClientService).Assembly);
services.AddSwaggerGen();

var app = builder.Build();
// Set before Seed.Load and before any request, so static access through SysaLio works from then
// on.
SysaLio.Services = app.Services;
MkApp.WebHostEnvironment = app.Environment;
Seed.Load(app.Services, Path.Combine(app.Environment.ContentRootPath, "seed.json"));

// The configured BasePath gets a leading slash, e.g. "admin" becomes "/admin".
var basePath = "/" + app.Services.GetRequiredService<IOptions<MsAppClientSettingsOptions>>().Value.BasePath;
app.UseMiddleware<IpAccessControlMiddleware>();
// Files stored at run time (uploads) under the web root, served before the path base routes the
// request; MapStaticAssets serves the built ones.
app.UseStaticFiles(new StaticFileOptions { RequestPath = basePath, FileProvider = new PhysicalFileProvider(app.Environment.WebRootPath) });
// From here on, a request under basePath has that prefix moved into PathBase, so controller and
// component routes match without it.
app.UsePathBase(basePath);
app.UseRouting();
// Both come after UseRouting so the chosen endpoint's [Authorize] metadata is known, and
// authentication first so the cookie's user is set before policies are checked.
app.UseAuthentication();
app.UseAuthorization();
app.UseAntiforgery();
if (app.Environment.IsDevelopment())
{
    app.UseSwagger(options =>
    {
        options.RouteTemplate = "doc/swagger/{documentName}/swagger.json";
        // The UI is served outside the base path; its calls go through the base path, where the cookie is sent.
        options.PreSerializeFilters.Add((document, _) => document.Servers = [new Microsoft.OpenApi.OpenApiServer { Url = basePath }]);
    });
    app.UseSwaggerUI(options =>
    {
        // With this prefix the relative endpoint "v1/swagger.json" resolves to
        // doc/swagger/v1/swagger.json, matching the RouteTemplate above.
        options.RoutePrefix = "doc/swagger";
        options.SwaggerEndpoint("v1/swagger.json", "API");
    });
}
app.MapStaticAssets();
app.MapControllers();
MsAppClientService.MapSignEndpoints(app);
app.MapRazorComponents<App>().AddInteractiveServerRenderMode();
app.Run();

namespace Host
{
    /// <summary>
    /// Loads seed.json into the database; members' plain passwords are stored hashed.
    /// </summary>
    public record Seed(
        List<MsMemberEntity> Members, List<MsRoleEntity> Roles, List<MsMemberRoleEntity> MemberRoles, List<MsMenuEntity> Menus,
        List<MsRouteEntity> Routes, List<MsPermissionPointDefEntity> PermissionPoints, List<MsRoleRouteEntity> RoleRoutes,
        List<MsRolePermissionPointEntity> RolePermissionPoints, List<SystemConfigEntity> Configs, List<MaterialGroupEntity> MaterialGroups,
        List<DenyAccessIpListEntity> DenyAccessIps, List<AccessIpWhitelistEntity> AccessIpWhitelist)
    {
        public static void Load(IServiceProvider services, string path)
        {
            // Web defaults read camelCase names case-insensitively, and the converter reads enums
            // by name; an unreadable file throws and stops start-up.
            var seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(path), new JsonSerializerOptions(JsonSerializerDefaults.Web) { Converters = { new JsonStringEnumConverter() } });
            var db = services.GetRequiredService<ISqlSugarClient>();
            // Plain passwords are taken before insert, in seed.Members order, so index i pairs
            // each member with its own value below.
            var plainPasswords = seed.Members.Select(member => member.Password).ToList();
            Insert(db, seed.Members);
            Insert(db, seed.Roles);
            Insert(db, seed.MemberRoles);
            Insert(db, seed.Menus);
            Insert(db, seed.Routes);
            Insert(db, seed.PermissionPoints);
            Insert(db, seed.RoleRoutes);
            Insert(db, seed.RolePermissionPoints);
            Insert(db, seed.Configs);
            Insert(db, seed.MaterialGroups);
            Insert(db, seed.DenyAccessIps);
            Insert(db, seed.AccessIpWhitelist);
            var members = services.GetRequiredService<IMsMemberService>();
            for (int i = 0; i < seed.Members.Count; i++)
            {
                // Each member's plain password from the file is stored hashed through the member
                // service.
                members.ModifyPassword(seed.Members[i], plainPasswords[i]);
            }
        }

        private static void Insert<T>(ISqlSugarClient db, List<T> rows) where T : class, new()
        {
            // A list absent from the file or empty is skipped; otherwise all rows go in one batch.
            if (rows?.Count > 0)
            {
                db.Insertable(rows).ExecuteCommand();
            }
        }
    }
}

public partial class Program;
