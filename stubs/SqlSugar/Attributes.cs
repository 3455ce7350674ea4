// Stand-in for the SqlSugar ORM (not served by any registry here): mapping attributes, enums and VersionExceptions.
namespace SqlSugar
{
    public enum OrderByType { Asc, Desc }

    public enum NavigateType { OneToOne, OneToMany, ManyToOne, ManyToMany }

    [AttributeUsage(AttributeTargets.Class)]
    public class SugarTableAttribute : Attribute
    {
        public SugarTableAttribute(string tableName) { TableName = tableName; }
        public string TableName { get; set; }
        public bool IsDisabledUpdateAll { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class SugarColumnAttribute : Attribute
    {
        public string ColumnName { get; set; }
        public int Length { get; set; }
        public string ColumnDataType { get; set; }
        public string DefaultValue { get; set; }
        /// <summary>
        /// Never read in this stub, so the column is still stored on insert; SqlSugar leaves it out
        /// of the INSERT.
        /// </summary>
        public bool IsOnlyIgnoreInsert { get; set; }
        public bool IsIgnore { get; set; }
        public bool IsNullable { get; set; }
        public string ColumnDescription { get; set; }
        public Type SqlParameterDbType { get; set; }
        public bool IsEnableUpdateVersionValidation { get; set; }
        public bool IsPrimaryKey { get; set; }
        /// <summary>
        /// Never read here: any zero int or long key gets the next number, while SqlSugar leaves
        /// identity values to the database.
        /// </summary>
        public bool IsIdentity { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class SugarIndexAttribute : Attribute
    {
        public SugarIndexAttribute(string indexName, string fieldName, OrderByType sortType, bool isUnique)
        {
            IndexName = indexName; FieldName = fieldName; SortType = sortType; IsUnique = isUnique;
        }
        public string IndexName { get; }
        public string FieldName { get; }
        public OrderByType SortType { get; }
        public bool IsUnique { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class NavigateAttribute : Attribute
    {
        // Many-to-many through a link table: typeAId holds this row's key, typeBId the other row's key.
        public NavigateAttribute(Type mappingTableType, string typeAId, string typeBId)
        {
            NavigateType = NavigateType.ManyToMany; MappingType = mappingTableType; TypeAId = typeAId; TypeBId = typeBId;
        }
        // OneToMany: name is the child property holding this row's key.
        public NavigateAttribute(NavigateType navigateType, string name) { NavigateType = navigateType; Name = name; }
        public NavigateType NavigateType { get; }
        public string Name { get; }
        public Type MappingType { get; }
        public string TypeAId { get; }
        public string TypeBId { get; }
    }

    public class VersionExceptions : Exception
    {
        public VersionExceptions(string message) : base(message) { }
    }
}
