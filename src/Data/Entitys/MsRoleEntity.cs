using BelraNo.Database;
using SqlSugar;

namespace BelraNo.Blazor.MsAppClient.Data.Entitys
{
    /// <summary>
    /// 角色
    /// </summary>
    [SugarTable("mk_ms_roles")]
    public class MsRoleEntity : BaseEntity
    {
        /// <summary>
        /// 角色名
        /// </summary>
        [SugarColumn(ColumnName = "name", Length = 50)]
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// 描述
        /// </summary>
        [SugarColumn(ColumnName = "desc", Length = 200, IsNullable = true)]
        public string Desc { get; set; }
    }
}
