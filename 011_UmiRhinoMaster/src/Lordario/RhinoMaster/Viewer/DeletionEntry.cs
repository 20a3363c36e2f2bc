/*
 * Holds a tree of deletion choices with tri-state check marks: setting a node pushes its value
 * down to every descendant, then each ancestor is recomputed in turn, becoming null when its
 * children differ.
 */
using System.Collections.Generic;
using System.Linq;

namespace Umi.RhinoMaster.Viewer;

using System.ComponentModel;

public class DeletionEntry : INotifyPropertyChanged
{
    private DeletionEntry? parent;
    private bool? isChecked = false;

    internal DeletionEntry(string content, IEnumerable<DeletionEntry>? children)
    {
        PropertyChanged += (s, e) => { };
        Content = content;
        if (children is null) return;
        Children = new List<DeletionEntry>(children);
        foreach (var d in Children)
        {
            d.parent = this;
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public string Content { get; private set; }

    public IList<DeletionEntry>? Children { get; private set; }

    public bool? IsChecked
    {
        get => isChecked;
        set => SetIsChecked(value, true, true);
    }

    private void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
    {
        // Skipping unchanged values stops the upward walk early and avoids repeat notifications.
        if (value == isChecked) { return; }

        isChecked = value;

        if (updateChildren && Children != null)
        {
            foreach (var c in Children)
            {
                // Children skip updating their parent because this node has already set its own
                // value, so only the call on this node climbs upward.
                c.SetIsChecked(isChecked, true, false);
            }
        }

        if (updateParent && parent != null)
        {
            parent.UpdateIsChecked();
        }

        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsChecked"));
    }

    private void UpdateIsChecked()
    {
        var values = Children!.Select(c => c.IsChecked).Distinct().ToArray();
        // For children true, false, true, Distinct gives two values, so this node becomes null,
        // while all true gives true.
        SetIsChecked(values.Length != 1 ? null : values[0], false, true);
    }
}
