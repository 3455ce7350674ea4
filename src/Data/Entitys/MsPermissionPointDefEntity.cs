using BelraNo.Database;
using SqlSugar;

namespace BelraNo.Blazor.MsAppClient.Data.Entitys
{
    /// <summary>
    /// 权限点定义
    /// </summary>
    [SugarTable("mk_ms_permission_point_defs")]
    public class MsPermissionPointDefEntity : BaseEntity
    {
        /// <summary>
        /// 所属菜单ID
        /// </summary>
        [SugarColumn(ColumnName = "menu_id")]
        public long MenuId { get; set; }

        /// <summary>
        /// 权限点编码
        /// </summary>
        [SugarColumn(ColumnName = "code", Length = 100)]
        public string Code { get; set; } = string.Empty;

        /// <summary>
        /// 权限点名称
        /// </summary>
        [SugarColumn(ColumnName = "name", Length = 100)]
        public string Name { get; set; } = string.Empty;
    }
}
