namespace BelraNo.Blazor.MsAppClient.Data.Enums;

/// <summary>
/// 请求安全类型
/// </summary>
public enum MsSecurityTypeEnum
{
    /// <summary>
    /// 访客
    /// </summary>
    [Description("访问")]
    ACCESS = 1,
    /// <summary>
    /// 登录
    /// </summary>
    [Description("登录")]
    LOGIN = 2
}
