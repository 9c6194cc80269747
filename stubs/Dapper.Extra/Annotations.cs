// Stand-in for the attributes of the Dapper.Extra package (namespace Dapper.Extra.Annotations), which is not
// served here: [Table] names the table and schema of an entity class, [Key] marks its key columns.
using System;

namespace Dapper.Extra.Annotations
{
    /// <summary>
    /// Table and schema an entity class maps to. declaredOnly: only the properties declared on the class itself
    /// are columns (not those of base classes); inheritAttrs: [Key] attributes are also read from overridden
    /// base properties.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class TableAttribute : Attribute
    {
        public TableAttribute(string tableName = null, string schemaName = null, bool declaredOnly = false, bool inheritAttrs = false)
        {
            TableName = tableName;
            SchemaName = schemaName;
            DeclaredOnly = declaredOnly;
            InheritAttrs = inheritAttrs;
        }

        public string TableName { get; }

        public string SchemaName { get; }

        public bool DeclaredOnly { get; }

        public bool InheritAttrs { get; }
    }

    /// <summary>
    /// Marks a key column. autoIncrement: the database fills the value (identity); it is left out of INSERT and
    /// read back into the entity.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class KeyAttribute : Attribute
    {
        public KeyAttribute(bool autoIncrement = false)
        {
            AutoIncrement = autoIncrement;
        }

        public bool AutoIncrement { get; }
    }
}
