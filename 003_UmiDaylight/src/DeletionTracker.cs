using Rhino;
using Rhino.DocObjects;

namespace Umi.Daylight;

/// <summary>
/// Remembers the objects deleted (or replaced, as Rhino does on a change) since the project
/// opened, so their old results are not shown until they are simulated again.
/// </summary>
public class DeletionTracker
{
    private readonly HashSet<Guid> deleted = new HashSet<Guid>();

    public DeletionTracker()
    {
        RhinoDoc.DeleteRhinoObject += (s, e) => { lock (deleted) deleted.Add(e.ObjectId); };
        RhinoDoc.UndeleteRhinoObject += (s, e) => Undelete(new[] { e.ObjectId });
    }

    public IEnumerable<Guid> DeletedObjectIds
    {
        get { lock (deleted) return deleted.ToArray(); }
    }

    public void Reset()
    {
        lock (deleted) deleted.Clear();
    }

    public void Undelete(IEnumerable<Guid> ids)
    {
        lock (deleted) deleted.ExceptWith(ids);
    }
}
