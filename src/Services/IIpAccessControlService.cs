namespace BelraNo.Blazor.MsAppClient.Services;

/// <summary>
/// IP黑白控制
/// </summary>
public interface IIpAccessControlService
{
    /// <summary>
    /// 黑白验证
    /// </summary>
    bool Verify(MsSecurityTypeEnum type, string ip);
    /// <summary>
    /// 请求访问黑白名单验证
    /// </summary>
    bool VerifyAccess(string ip);
    /// <summary>
    /// 请求登录黑白名单验证
    /// </summary>
    bool VerifyLogin(string ip);
}
