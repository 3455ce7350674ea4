using BelraNo.Database;
using SqlSugar;

namespace BelraNo.Blazor.MsAppClient.Data.Entitys
{
    /// <summary>
    /// 角色权限点
    /// </summary>
    [SugarTable("mk_ms_role_permission_points")]
    public class MsRolePermissionPointEntity : BaseEntity
    {
        /// <summary>
        /// 角色ID
        /// </summary>
        [SugarColumn(ColumnName = "role_id")]
        public long RoleId { get; set; }

        /// <summary>
        /// 权限点定义ID
        /// </summary>
        [SugarColumn(ColumnName = "permission_point_def_id")]
        public long PermissionPointDefId { get; set; }
    }
}
