using BelraNo.Blazor.MsAppClient.Data.Entitys;
using BelraNo.Database;
using BelraNo.Dataview;
using SqlSugar;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace BelraNo.Blazor.MsAppClient.Data.Dataviews
{
    #region MsRolePermissionPointDv
    /// <summary>
    /// 该实体为运行时帮助生成API控制器 数据视图 页面和sql
    /// 主要为了相应 页面编辑并提交请求时的数据绑定
    /// </summary>

    [Dataview(Title = "角色权限点管理")]
    public class MsRolePermissionPointDv : MsRolePermissionPointEntity
    {
    }
    #endregion
}
