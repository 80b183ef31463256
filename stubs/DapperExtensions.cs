// Stand-in for DapperExtensions, which no registry here serves: class maps (Table, AutoMap,
// Map(...).Ignore()) and the lookup of an entity's map in the mapping assemblies. Only the members
// this project calls, written from its callers.
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Reflection;
using DapperExtensions.Mapper;

namespace DapperExtensions.Mapper
{
    /// <summary>
    /// The table of a mapped entity and the columns read from it.
    /// </summary>
    public interface IClassMapper
    {
        string TableName { get; }

        IEnumerable<string> Columns { get; }
    }

    /// <summary>
    /// One property of a class map. An ignored property is no column.
    /// </summary>
    public class PropertyMap
    {
        public PropertyMap(PropertyInfo property)
        {
            Property = property;
        }

        public PropertyInfo Property { get; }

        public bool Ignored { get; private set; }

        public PropertyMap Ignore()
        {
            Ignored = true;
            return this;
        }
    }

    /// <summary>
    /// Maps an entity to its table. AutoMap takes every public property that is not mapped yet, so
    /// an Ignore must come before it.
    /// </summary>
    public class ClassMapper<T> : IClassMapper where T : class
    {
        private readonly List<PropertyMap> _properties = new List<PropertyMap>();

        public string TableName { get; private set; }

        public IEnumerable<string> Columns => _properties.Where(p => !p.Ignored).Select(p => p.Property.Name);

        public void Table(string tableName)
        {
            TableName = tableName;
        }

        public PropertyMap Map(Expression<Func<T, object>> expression)
        {
            var body = expression.Body is UnaryExpression unary ? unary.Operand : expression.Body;
            var map = new PropertyMap((PropertyInfo)((MemberExpression)body).Member);
            _properties.Add(map);
            return map;
        }

        public void AutoMap()
        {
            _properties.AddRange(typeof(T).GetProperties()
                .Where(p => _properties.All(m => m.Property.Name != p.Name))
                .Select(p => new PropertyMap(p)));
        }
    }
}

namespace DapperExtensions
{
    /// <summary>
    /// Finds the class map of an entity type in the assemblies set here, internal maps included.
    /// </summary>
    public static class DapperExtensions
    {
        private static Assembly[] _mappingAssemblies = Array.Empty<Assembly>();
        private static readonly ConcurrentDictionary<Type, IClassMapper> _maps = new ConcurrentDictionary<Type, IClassMapper>();

        public static void SetMappingAssemblies(IEnumerable<Assembly> assemblies)
        {
            _mappingAssemblies = assemblies.ToArray();
            _maps.Clear();
        }

        public static IClassMapper GetMap(Type entityType)
        {
            return _maps.GetOrAdd(entityType, type =>
            {
                var mapperType = _mappingAssemblies.SelectMany(a => a.GetTypes())
                    .FirstOrDefault(t => !t.IsAbstract && typeof(ClassMapper<>).MakeGenericType(type).IsAssignableFrom(t))
                    ?? throw new InvalidOperationException("No class map for " + type.FullName);
                return (IClassMapper)Activator.CreateInstance(mapperType, true);
            });
        }
    }
}
