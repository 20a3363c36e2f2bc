/*
 * Builds one display label for a group of object names. It returns null for no names and empty for
 * a single null or empty name. Otherwise it returns a comma-separated list that starts with a
 * count of blank names. Example: {"A", "", " "} gives "2 unnamed objects, A".
 */
using System.Linq;

namespace Umi.RhinoMaster.Naming
{
    public class BuildingGroupNameResolver
    {
        public string GroupName(System.Collections.Generic.ICollection<string> names)
        {
            if (!names.Any())
                return null;
            // Only a single null or empty name returns empty. A single whitespace-only name falls
            // through and becomes "1 unnamed object".
            if (names.Count == 1 && string.IsNullOrEmpty(names.Single()))
                return string.Empty;

            var groupedByWhitespace = names.ToLookup(string.IsNullOrWhiteSpace);
            var nameList = new System.Collections.Generic.List<string>();
            var blanks = groupedByWhitespace[true].ToArray();
            if (blanks.Length == 1)
                nameList.Add("1 unnamed object");
            else
            {
                if(blanks.Length > 1)
                    nameList.Add($"{blanks.Length} unnamed objects");
            }

            nameList.AddRange(groupedByWhitespace[false].Select(n => n));

            return string.Join(", ", nameList);
        }
    }
}
