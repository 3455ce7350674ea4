using BelraNo.Database;
using SqlSugar;

namespace BelraNo.Blazor.MsAppClient.Data.Entitys
{
    /// <summary>
    /// 素材组
    /// </summary>
    [SugarTable("mk_sys_material_groups")]
    public class MaterialGroupEntity : BaseEntity
    {
        /// <summary>
        /// 父素材组ID, 0 为顶级
        /// </summary>
        [SugarColumn(ColumnName = "parent_group_id", DefaultValue = "0")]
        public long ParentGroupId { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        [SugarColumn(ColumnName = "desc", Length = 100)]
        public string Desc { get; set; } = string.Empty;
    }
}
