using BelraNo.Database;
using SqlSugar;

namespace BelraNo.Blazor.MsAppClient.Data.Entitys
{
    /// <summary>
    /// 路由
    /// </summary>
    [SugarTable("mk_ms_routes")]
    public class MsRouteEntity : BaseEntity
    {
        /// <summary>
        /// 所属菜单ID
        /// </summary>
        [SugarColumn(ColumnName = "menu_id")]
        public long MenuId { get; set; }

        /// <summary>
        /// 路由模板(相对 BasePath)
        /// </summary>
        [SugarColumn(ColumnName = "template", Length = 300)]
        public string Template { get; set; } = string.Empty;

        /// <summary>
        /// 页面名(MkbPageName)
        /// </summary>
        [SugarColumn(ColumnName = "page_name", Length = 100)]
        public string PageName { get; set; } = string.Empty;
    }
}
