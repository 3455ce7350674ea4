/*
 * Extends the role entity with a version column and two many-to-many lists, routes and permission
 * points, each reached through its own role link table.
 */
using BelraNo.Blazor.MsAppClient.Data.Entitys;
using BelraNo.Database;
using BelraNo.Dataview;
using SqlSugar;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using DataviewFormItemAttribute = BelraNo.Dataview.DataviewFormItemAttribute;

namespace BelraNo.Blazor.MsAppClient.Data.Dataviews
{
    #region MsRoleDv
    /// <summary>
    /// 该实体为运行时帮助生成API控制器 数据视图 页面和sql
    /// 主要为了相应 页面编辑并提交请求时的数据绑定
    /// </summary>

    [Dataview(Title = "角色管理")]
    public class MsRoleDv : MsRoleEntity, IDataVersion
    {
        /// <summary>
        /// With update version validation on, SqlSugar rejects an update whose DataVersion differs
        /// from the stored value. A client must therefore send back the version it read.
        /// </summary>
        [SugarColumn(ColumnName = "mk_data_version", IsEnableUpdateVersionValidation = true)]
        public long? DataVersion {  get; set; }

        /// <summary>
        /// Unlike member roles, these lists carry CascadeDelete only, not CascadeSave.
        /// </summary>
        [Navigate(typeof(MsRoleRouteEntity), nameof(MsRoleRouteEntity.RoleId), nameof(MsRoleRouteEntity.RouteId))]
        [CascadeDelete]
        public List<MsRouteEntity> Routes { get; set; }

        [Navigate(typeof(MsRolePermissionPointEntity), nameof(MsRolePermissionPointEntity.RoleId), nameof(MsRolePermissionPointEntity.PermissionPointDefId))]
        [CascadeDelete]
        public List<MsPermissionPointDefEntity> PermissionPoints { get; set; }
    }
    #endregion
}
