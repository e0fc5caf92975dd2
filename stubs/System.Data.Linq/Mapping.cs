// Stand-in for the LINQ to SQL mapping attributes of System.Data.Linq: the named arguments
// that the project's mapping classes use.
namespace System.Data.Linq.Mapping
{
    /// <summary>
    /// Names the table of an entity class; a "dbo." schema prefix is dropped by DataContext.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class TableAttribute : Attribute
    {
        public string Name { get; set; }
    }

    public abstract class DataAttribute : Attribute
    {
        protected DataAttribute() { }

        /// <summary>
        /// The column name; the member's name when not given.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The field that holds the value; the member itself when not given.
        /// </summary>
        public string Storage { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class ColumnAttribute : DataAttribute
    {
        public string DbType { get; set; }

        public bool IsPrimaryKey { get; set; }

        public bool CanBeNull { get; set; }
    }
}
