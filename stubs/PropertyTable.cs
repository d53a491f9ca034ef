// Stand-in for the pattern host: the property table through which it hands a template its values.
namespace Artech.Helper
{
    using System;
    using System.Collections.Generic;

    public class PropertyTable
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public List<PropertySpec> Properties { get; } = new List<PropertySpec>();

        public object this[string name]
        {
            get
            {
                object value;
                this.values.TryGetValue(name, out value);
                return value;
            }
            set
            {
                this.values[name] = value;
            }
        }
    }

    public class PropertySpec
    {
        public PropertySpec(string name, Type type, string category, string description)
        {
            this.Name = name;
            this.Type = type;
            this.Category = category;
            this.Description = description;
        }

        public string Name { get; }

        public Type Type { get; }

        public string Category { get; }

        public string Description { get; }
    }
}
