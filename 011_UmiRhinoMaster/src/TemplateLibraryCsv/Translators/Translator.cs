using System.Collections;
using System.Globalization;
using Basilisk.Core;
using CsvHelper;
using CsvHelper.Configuration;
using CsvHelper.TypeConversion;
using Umi.RhinoMaster.Extensions;
using Umi.RhinoMaster.TemplateLibraryCsv.Import;

namespace Umi.RhinoMaster.TemplateLibraryCsv.Translators;

/// <summary>
/// Writes and reads the components of one type as one CSV file named after the type. A member that
/// holds another component is written as that component's name and read back by name from the
/// components already imported; subclasses write list members as fields after the mapped ones.
/// </summary>
public class Translator<T> : ITypeImporter where T : LibraryComponent
{
    public void Export(IEnumerable<T> components, string directory)
    {
        using var writer = new StreamWriter(Path.Combine(directory, typeof(T).Name + ".csv"));
        using var csv = new CsvWriter(writer, CultureInfo.InvariantCulture);
        Export(components, csv);
    }

    /// <summary>
    /// Adds the components in the file to the library's list of this type.
    /// </summary>
    public void Import(string path, Library library)
    {
        var list = (IList)typeof(Library).GetProperties().First(p => p.PropertyType == typeof(List<T>)).GetValue(library);
        using var reader = new StreamReader(path);
        using var csv = new CsvReader(reader, CultureInfo.InvariantCulture);
        // The header is read first, so a file of a header alone holds no component.
        csv.Read();
        csv.ReadHeader();
        foreach (var component in Import(csv, library.AllComponents().ToList()))
            list.Add(component);
    }

    protected virtual void Export(IEnumerable<T> components, CsvWriter csv)
    {
        csv.Configuration.RegisterClassMap(new ClassMap());
        csv.WriteHeader<T>();
        WriteListHeader(csv);
        csv.NextRecord();
        foreach (var component in components)
        {
            csv.WriteRecord(component);
            WriteListFields(component, csv);
            csv.NextRecord();
        }
    }

    protected virtual ICollection<T> Import(CsvReader csv, IEnumerable<LibraryComponent> knownComponents)
    {
        var map = new ClassMap(knownComponents);
        csv.Configuration.RegisterClassMap(map);
        // The list fields follow the mapped columns.
        var mappedCount = map.MemberMaps.Count(m => !m.Data.Ignore);
        var result = new List<T>();
        while (csv.Read())
        {
            var record = csv.GetRecord<T>();
            ReadListFields(record, csv, mappedCount, knownComponents);
            result.Add(record);
        }
        return result;
    }

    protected virtual void WriteListHeader(CsvWriter csv) { }

    protected virtual void WriteListFields(T component, CsvWriter csv) { }

    protected virtual void ReadListFields(T component, CsvReader csv, int index, IEnumerable<LibraryComponent> knownComponents) { }

    /// <summary>
    /// Writes the count, then the fields of each item.
    /// </summary>
    protected static void WriteList<TI>(ICollection<TI> items, CsvWriter csv, Action<TI> writeItem)
    {
        csv.WriteField(items.Count);
        foreach (var item in items)
            writeItem(item);
    }

    /// <summary>
    /// Reads the count at index, then that many items of width fields each; readItem is given the
    /// index of an item's first field.
    /// </summary>
    protected static List<TI> ReadList<TI>(CsvReader csv, int index, int width, Func<int, TI> readItem) =>
        Enumerable.Range(0, csv.GetField<int>(index)).Select(i => readItem(index + 1 + i * width)).ToList();

    protected static void WriteValues(double[] values, CsvWriter csv) =>
        WriteList(values ?? Array.Empty<double>(), csv, value => csv.WriteField(value));

    protected static double[] ReadValues(CsvReader csv, int index) => ReadList(csv, index, 1, csv.GetField<double>).ToArray();

    /// <summary>
    /// The component of type TC named in the field; an empty field is null.
    /// </summary>
    protected static TC Find<TC>(IEnumerable<LibraryComponent> knownComponents, string name) where TC : LibraryComponent =>
        (TC)ComponentConverter.Find(knownComponents, typeof(TC), name);

    /// <summary>
    /// Maps every public member of T except lists; members holding components go by name.
    /// </summary>
    public class ClassMap : ClassMap<T>
    {
        public ClassMap() : this(Enumerable.Empty<LibraryComponent>()) { }

        internal ClassMap(IEnumerable<LibraryComponent> knownComponents)
        {
            AutoMap(new CsvConfiguration(CultureInfo.InvariantCulture) { IgnoreReferences = true });
            foreach (var property in typeof(T).GetProperties().Where(p => typeof(LibraryComponent).IsAssignableFrom(p.PropertyType)))
                Map(typeof(T), property).TypeConverter(new ComponentConverter(knownComponents, property.PropertyType));
        }
    }

    private class ComponentConverter : DefaultTypeConverter
    {
        private readonly IEnumerable<LibraryComponent> knownComponents;
        private readonly Type type;

        public ComponentConverter(IEnumerable<LibraryComponent> knownComponents, Type type)
        {
            this.knownComponents = knownComponents;
            this.type = type;
        }

        public override string ConvertToString(object value, IWriterRow row, MemberMapData memberMapData) => ((LibraryComponent)value)?.Name ?? "";

        public override object ConvertFromString(string text, IReaderRow row, MemberMapData memberMapData) => Find(knownComponents, type, text);

        internal static LibraryComponent Find(IEnumerable<LibraryComponent> knownComponents, Type type, string name) =>
            string.IsNullOrEmpty(name) ? null
            : knownComponents.FirstOrDefault(c => type.IsInstanceOfType(c) && c.Name == name)
              ?? throw new KeyNotFoundException($"No {type.Name} named '{name}' was imported");
    }
}
