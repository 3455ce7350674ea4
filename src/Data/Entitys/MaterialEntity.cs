using BelraNo.Database;
using SqlSugar;

namespace BelraNo.Blazor.MsAppClient.Data.Entitys
{
    /// <summary>
    /// 素材
    /// </summary>
    [SugarTable("mk_sys_materials")]
    public class MaterialEntity : BaseEntity
    {
        /// <summary>
        /// 素材组ID
        /// </summary>
        [SugarColumn(ColumnName = "group_id")]
        public long GroupId { get; set; }

        /// <summary>
        /// 素材类型
        /// </summary>
        [SugarColumn(ColumnName = "type")]
        public MaterialTypeEnum Type { get; set; }

        /// <summary>
        /// 文件名
        /// </summary>
        [SugarColumn(ColumnName = "name", Length = 200)]
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// 访问路径
        /// </summary>
        [SugarColumn(ColumnName = "path", Length = 500)]
        public string Path { get; set; } = string.Empty;

        /// <summary>
        /// 文件大小(字节)
        /// </summary>
        [SugarColumn(ColumnName = "size")]
        public long Size { get; set; }
    }
}
