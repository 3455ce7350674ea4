using BelraNo.Database;
using SqlSugar;

namespace BelraNo.Blazor.MsAppClient.Data.Entitys
{
    /// <summary>
    /// 菜单
    /// </summary>
    [SugarTable("mk_ms_menus")]
    public class MsMenuEntity : BaseEntity
    {
        /// <summary>
        /// 父菜单ID, 0 为顶级
        /// </summary>
        [SugarColumn(ColumnName = "parent_id", DefaultValue = "0")]
        public long ParentId { get; set; }

        /// <summary>
        /// 菜单类型
        /// </summary>
        [SugarColumn(ColumnName = "type")]
        public MsMenuEnum Type { get; set; }

        /// <summary>
        /// 链接类型
        /// </summary>
        [SugarColumn(ColumnName = "url_type")]
        public MsMenuUrlTypeEnum UrlType { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        [SugarColumn(ColumnName = "title", Length = 50)]
        public string Title { get; set; } = string.Empty;

        /// <summary>
        /// 图标
        /// </summary>
        [SugarColumn(ColumnName = "icon_name", Length = 100, IsNullable = true)]
        public string IconName { get; set; }

        /// <summary>
        /// 链接
        /// </summary>
        [SugarColumn(ColumnName = "url", Length = 500, IsNullable = true)]
        public string Url { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        [SugarColumn(ColumnName = "sort", DefaultValue = "0")]
        public int Sort { get; set; }
    }
}
