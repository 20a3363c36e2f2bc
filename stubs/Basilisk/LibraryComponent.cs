// Stand-in for the outside Basilisk library: the base of every template library component.
using System.Runtime.CompilerServices;

namespace Basilisk.Core;

/// <summary>A named library component; components of one type are equal when they share a name (unnamed ones only to themselves).</summary>
public abstract class LibraryComponent
{
    public string Name { get; set; }

    public override bool Equals(object obj) =>
        ReferenceEquals(this, obj) || obj is LibraryComponent c && c.GetType() == GetType() && Name != null && c.Name == Name;

    public override int GetHashCode() => Name?.GetHashCode() ?? RuntimeHelpers.GetHashCode(this);
}
