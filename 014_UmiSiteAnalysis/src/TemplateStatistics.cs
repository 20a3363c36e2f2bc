/*
 * Represents statistics for one template. The name, gross floor area and occupant count are fixed
 * at construction, while the color is read from and written through a false-color service. Static
 * comparers, usable as sort keys from the UI, order instances by each of these properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace Umi.SiteAnalysis;

public class TemplateStatistics : INotifyPropertyChanged
{
    /// <summary>
    /// Adapts a lambda to IComparer so each static comparer is written as a single expression.
    /// </summary>
    private class Comparer : IComparer<TemplateStatistics>
    {
        private readonly Func<TemplateStatistics?, TemplateStatistics?, int> f;
        public Comparer(Func<TemplateStatistics?, TemplateStatistics?, int> f) => this.f = f;
        public int Compare(TemplateStatistics? x, TemplateStatistics? y) => f.Invoke(x, y);
    }

    /// <summary>
    /// Colors compare by their packed ARGB integer, and a null instance yields a null key, which
    /// Comparer&lt;int?&gt;.Default orders before any value.
    /// </summary>
    public static IComparer<TemplateStatistics> ColorComparer { get; } = new Comparer((x, y) => Comparer<int?>.Default.Compare(x?.Color.ToArgb(), y?.Color.ToArgb()));
    public static IComparer<TemplateStatistics> GrossFloorAreaComparer { get; } = new Comparer((x, y) => Comparer<double?>.Default.Compare(x?.GrossFloorArea, y?.GrossFloorArea));
    /// <summary>
    /// Comparer&lt;string&gt;.Default compares names culture-sensitively and orders null names
    /// first.
    /// </summary>
    public static IComparer<TemplateStatistics> NameComparer { get; } = new Comparer((x, y) => Comparer<string>.Default.Compare(x?.Name, y?.Name));
    public static IComparer<TemplateStatistics> OccupantCountComparer { get; } = new Comparer((x, y) => Comparer<int?>.Default.Compare(x?.OccupantCount, y?.OccupantCount));

    private readonly IFalsecolorService falsecolorService;

    public event PropertyChangedEventHandler? PropertyChanged;

    public TemplateStatistics(string name, double? grossFloorArea, int? occupantCount, IFalsecolorService falsecolorService)
    {
        GrossFloorArea = grossFloorArea;
        Name = name;
        OccupantCount = occupantCount;

        this.falsecolorService = falsecolorService;
    }

    /// <summary>
    /// There is no backing field: each get asks the service by Name, and a set raises
    /// PropertyChanged only when SetTemplateColor returns true.
    /// </summary>
    public Color Color {
        get => falsecolorService.GetTemplateColor(Name);
        set { if (falsecolorService.SetTemplateColor(Name, value)) PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Color))); }
    }

    public double? GrossFloorArea { get; }
    public string Name { get; }
    public int? OccupantCount { get; }
}
