namespace BelraNo.Blazor.MsAppClient.Services;

/// <summary>
/// GetLoginVerifyCode returns null both when no code was set and when it expired, so callers cannot
/// tell these apart. Logout is the only asynchronous member.
/// </summary>
public interface IMsAppService
{
    /// <summary>
    /// 指定账号设置登录验证码
    /// </summary>
    void SetLoginVerifyCode(string account, string code, long expiredTime);
    /// <summary>
    /// 读取指定账号登录验证码
    /// 如果没有或已过期就是 null
    /// </summary>
    string? GetLoginVerifyCode(string account);
    /// <summary>
    /// 使用账号、密码登录
    /// </summary>
    MsAuthUserIdentity Login(string account, string password);
    /// <summary>
    /// 使用账号、验证码登录
    /// </summary>
    MsAuthUserIdentity VerifyCodeLogin(string account, string code);
    /// <summary>
    /// 退出登录
    /// </summary>
    Task Logout(long userId);
    /// <summary>
    /// 获取应用路由
    /// </summary>
    List<MsRouteEntity> GetRoutes();
    /// <summary>
    /// 写入登录日志
    /// </summary>
    void WriteLoginLog(string loginAccount, MsLoginStatusEnum status);
    /// <summary>
    /// 写入操作日志
    /// </summary>
    void WriteOperateLog(string desc, string content, string? operateUserId = null);
}
