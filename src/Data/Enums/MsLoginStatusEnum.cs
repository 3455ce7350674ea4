namespace BelraNo.Blazor.MsAppClient.Data.Enums;


/// <summary>
/// Status stored by WriteLoginLog. Values start at 1, so 0 matches no member.
/// </summary>
public enum MsLoginStatusEnum
{
    /// <summary>
    /// 成功
    /// </summary>
    [Description("成功")]
    SUCCESS = 1,
    /// <summary>
    /// 失败
    /// </summary>
    [Description("失败")]
    FAIL = 2,
    /// <summary>
    /// 账号被锁定
    /// </summary>
    [Description("账号被锁定")]
    LOCK = 3
}
