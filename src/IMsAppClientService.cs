/*
 * Adds routes, menus, form-based login returning a bool, and logout to IBlazorAppClient.
 */
namespace BelraNo.Blazor.MsAppClient;

public interface IMsAppClientService : IBlazorAppClient
{
    List<MsRouteEntity> GetAppRoutes();
    List<MenuNode> GetAppMenus();
    Task<bool> Login(LoginFormModel loginFormModel);
    Task Logout();
}
