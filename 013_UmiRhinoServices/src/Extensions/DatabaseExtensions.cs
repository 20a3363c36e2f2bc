using Umi.Core;

namespace Umi.RhinoServices.Extensions
{
    internal static class DatabaseExtensions
    {
        public static long PruneDownTo(this IUmiDatabaseInterface db, IEnumerable<string> ids)
        {
            // Calling DeleteObjects inside the enumeration is scary. Fully materialize the deleted IDs first.
            var deletedIds = db.GetObjects().Select(o => o.Id).Except(ids).ToArray();
            // Returns the number the database reports as deleted.
            return db.DeleteObjects(deletedIds);
        }
    }
}
