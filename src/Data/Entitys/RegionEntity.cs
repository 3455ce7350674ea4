/*
 * Maps one region row of mk_sys_regions and links it to its parent by code. Level holds the 1 to 5
 * tier in a tinyint column and defaults to 1 both in C# and in the database. Province, city,
 * district and town names sit in their own columns beside the row's own Desc. Longitude and
 * latitude are kept as text of up to 30 characters, so numeric use must parse them. Every string
 * starts as empty, so a new instance holds no nulls.
 */
using BelraNo.Database;
using BelraNo.RequestExtensions.Logging;
using BelraNo.SqlSugarSupport;
using Newtonsoft.Json;
using SqlSugar;

namespace BelraNo.Blazor.MsAppClient.Data.Entitys
{
    /// <summary>
    /// 省市地区
    /// </summary>
    [SugarTable("mk_sys_regions", IsDisabledUpdateAll = true)]
    public class RegionEntity : BaseEntity
    {
        /// <summary>
        /// Code and ParentCode share a 20-character limit, so any parent's code fits in a child's
        /// ParentCode.
        /// </summary>
        [SugarColumn(ColumnName = "code", Length = 20)]
        public string Code { get; set; } = string.Empty;

        [SugarColumn(ColumnName = "parent_code", Length = 20)]
        public string ParentCode { get; set; } = string.Empty;
        /// <summary>
        /// 类别
        ///  1 省份（直辖市）
        ///  2 地市
        ///  3 区县
        ///  4 乡镇
        ///  5 社区
        /// </summary>
        [SugarColumn(ColumnName = "level", Length = 3, ColumnDataType = "tinyint", DefaultValue = "1")]
        public int Level { get; set; } = 1;

        [SugarColumn(ColumnName = "desc", Length = 100)]
        public string Desc { get; set; } = string.Empty;

        /// <summary>
        /// Each of these four name columns is capped at 100 characters, the same as Desc.
        /// </summary>
        [SugarColumn(ColumnName = "province_desc", Length = 100)]
        public string ProvinceDesc { get; set; } = string.Empty;

        [SugarColumn(ColumnName = "city_desc", Length = 100)]
        public string CityDesc { get; set; } = string.Empty;

        [SugarColumn(ColumnName = "district_desc", Length = 100)]
        public string DistrictDesc { get; set; } = string.Empty;

        [SugarColumn(ColumnName = "town_desc", Length = 100)]
        public string TownDesc { get; set; } = string.Empty;
        /// <summary>
        /// 拼音
        /// eg: qingyuanrensimaba
        /// </summary>
        [SugarColumn(ColumnName = "pinyin", Length = 300)]
        public string Pinyin { get; set; } = string.Empty;//eg: qingyuanrensimaba
        /// <summary>
        /// 简拼
        /// </summary>
        [SugarColumn(ColumnName = "jianpin", Length = 50)]
        public string Jianpin { get; set; } = string.Empty;
        /// <summary>
        /// 首字母
        /// </summary>
        [SugarColumn(ColumnName = "firstchar", Length = 2)]
        public string Firstchar { get; set; } = string.Empty;
        /// <summary>
        /// 电话区号
        /// </summary>
        [SugarColumn(ColumnName = "tel_area_code", Length = 5)]
        public string TelAreaCode { get; set; } = string.Empty;
        /// <summary>
        /// 邮政编码
        /// </summary>
        [SugarColumn(ColumnName = "postal_code", Length = 20)]
        public string PostalCode { get; set; } = string.Empty;
        /// <summary>
        /// 经度
        /// </summary>
        [SugarColumn(ColumnName = "lng", Length = 30)]
        public string Lng { get; set; } = string.Empty;
        /// <summary>
        /// 纬度
        /// </summary>
        [SugarColumn(ColumnName = "lat", Length = 30)]
        public string Lat { get; set; } = string.Empty;

    }
}
