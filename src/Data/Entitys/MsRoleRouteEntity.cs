using BelraNo.Database;
using SqlSugar;

namespace BelraNo.Blazor.MsAppClient.Data.Entitys
{
    /// <summary>
    /// 角色路由
    /// </summary>
    [SugarTable("mk_ms_role_routes")]
    public class MsRoleRouteEntity : BaseEntity
    {
        /// <summary>
        /// 角色ID
        /// </summary>
        [SugarColumn(ColumnName = "role_id")]
        public long RoleId { get; set; }

        /// <summary>
        /// 路由ID
        /// </summary>
        [SugarColumn(ColumnName = "route_id")]
        public long RouteId { get; set; }
    }
}
