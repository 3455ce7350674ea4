namespace BelraNo.Blazor.MsAppClient.Data.Enums;

/// <summary>
/// Values start at 1, so default(MsMenuUrlTypeEnum) matches no named member.
/// </summary>
public enum MsMenuUrlTypeEnum
{
    /// <summary>
    /// 站内链接
    /// </summary>
    [Display(Name = "站内链接")]
    INNER = 1,
    /// <summary>
    /// 站外链接
    /// </summary>
    [Display(Name = "站外链接")]
    OUTER = 2,
}
