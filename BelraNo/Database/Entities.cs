using SqlSugar;

namespace BelraNo.Database;

/// <summary>
/// Base of every table row: an identity primary key.
/// </summary>
public abstract class BaseEntity
{
    [SugarColumn(ColumnName = "id", IsPrimaryKey = true, IsIdentity = true)]
    public long Id { get; set; }
}

/// <summary>
/// A row with an optimistic-concurrency version.
/// </summary>
public interface IDataVersion
{
    long? DataVersion { get; set; }
}

/// <summary>
/// 系统配置
/// </summary>
[SugarTable("mk_sys_configs")]
public class SystemConfigEntity : BaseEntity
{
    [SugarColumn(ColumnName = "key", Length = 100)]
    public string Key { get; set; }

    [SugarColumn(ColumnName = "type", Length = 50, IsNullable = true)]
    public string Type { get; set; }

    [SugarColumn(ColumnName = "value", ColumnDataType = "text", IsNullable = true)]
    public string Value { get; set; }

    [SugarColumn(ColumnName = "memo", Length = 500, IsNullable = true)]
    public string Memo { get; set; }
}
