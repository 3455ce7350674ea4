namespace BelraNo.Blazor.MsAppClient.Data.Enums;

/// <summary>
/// 素材类型
/// </summary>
public enum MaterialTypeEnum
{
    /// <summary>
    /// 图片
    /// </summary>
    [Display(Name = "图片")]
    IMAGE = 1,
    /// <summary>
    /// 视频
    /// </summary>
    [Display(Name = "视频")]
    VIDEO = 2,
    /// <summary>
    /// 文档
    /// </summary>
    [Display(Name = "文档")]
    DOC = 4,
}
