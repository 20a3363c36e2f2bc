/*
 * Decides the order in which library component types may be imported, so that a type is loaded
 * only after every component type it references. A static constructor walks the reflected type
 * graph, starting from BuildingTemplate, and records for each concrete component type the concrete
 * component types it depends on. Each instance keeps its own set of loaded types: the importer
 * adds to it through SetLoaded after each load and queries it through ShouldLoadAs.
 */
using Basilisk.Core;

namespace Umi.RhinoMaster.TemplateLibraryCsv.Import;

public class DependencyTracker
{
    /// <summary>
    /// Only concrete public types from the assembly that defines LibraryComponent are considered,
    /// and ShouldLoadAs matches file names against their names.
    /// </summary>
    private static readonly Type[] componentTypes = typeof(LibraryComponent).Assembly
        .GetExportedTypes()
        .Where(t => !t.IsAbstract)
        .Where(typeof(LibraryComponent).IsAssignableFrom)
        .ToArray();

    /// <summary>
    /// A null entry means not yet computed. Types not reachable from BuildingTemplate keep null, so
    /// ShouldLoadAs never returns them.
    /// </summary>
    private static readonly Dictionary<Type, Type[]?> dependencies = componentTypes
        .ToDictionary(type => type, _ => default(Type[]));

    private readonly HashSet<Type> loaded = new ();

    static DependencyTracker()
    {
        static IEnumerable<Type> Referenced(Type type)
        {
            foreach (var prop in type.GetProperties())
                yield return prop.PropertyType;
            foreach (var genericArg in type.GetGenericArguments())
                yield return genericArg;
            var elementType = type.GetElementType();
            if (elementType != null)
                yield return elementType;
        }

        // Yields the root, then every type reachable through properties, generic arguments and
        // array element types, depth first. The caller removes duplicates.
        IEnumerable<Type> DependencySubtree(Type root) => root.Yield()
            .Concat(Referenced(root).SelectMany(DependencySubtree));

        void SetDependencies(Type type)
        {
            if (!dependencies.TryGetValue(type, out var value) || value != null)
                return;
            var subtree = DependencySubtree(type).Distinct().ToArray();
            // Each reachable type is widened to all concrete component types assignable to it, so
            // a property typed as a base class depends on every concrete subclass. The type itself
            // and object are excluded, the latter because every component type would match it.
            var result = subtree
                .Where(t => t != type && t != typeof(object))
                .SelectMany(t => componentTypes.Where(t.IsAssignableFrom))
                .ToArray();
            dependencies[type] = result;
            // Recursion goes only into component types. The non-null check at the top acts as the
            // visited mark, so the table fills for the whole graph below BuildingTemplate.
            foreach (var subType in result)
                SetDependencies(subType);
        }

        SetDependencies(typeof(BuildingTemplate));
    }

    /// <summary>
    /// Example: a type with an empty dependency array is returned on the first call for its name. A
    /// type depending on X returns null until SetLoaded(X) has been called. Once the type itself is
    /// marked loaded it returns null again, which ends the importer's passes.
    /// </summary>
    public Type? ShouldLoadAs(string typeName)
    {
      var type = componentTypes
          .FirstOrDefault(t => t.Name.Equals(typeName, StringComparison.OrdinalIgnoreCase));
      // if it's one of the component types we know about, and we haven't loaded it yet
      if (type != null && !loaded.Contains(type) && dependencies.TryGetValue(type, out var deps))
      {
          // if all the dependencies are already loaded, load it
          if (deps != null && deps.All(loaded.Contains))
              return type;
      }
      // otherwise, maybe we can load it in a later pass
      return null;
    }

    public void SetLoaded(Type type)
    {
        loaded.Add(type);
    }
}
