/*
 * Finds a Library object already held by another Urban Model Network or Builder component in the
 * same Grasshopper document, so a component can adopt that shared instance. getDocLibraryPointer
 * hands an unowned document straight to scanForRelevantComponents and climbs out of cluster
 * documents recursively. It returns null when the document has any other owner. The returned
 * Library is the other component's own field reference, so callers share that object with it.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using System.Linq;

using ArchsimLib;

namespace Shoeboxer
{
    public class LibrarySync
    {
        /// <summary>
        /// Matches the ComponentGuid returned by SB_UrbanNetworker. Scanning identifies components
        /// by these ComponentGuid values rather than by type alone.
        /// </summary>
        public static Guid UrbanNetworkerID = new Guid("1BA7F9C9-1798-433A-BD66-44A1BD80874C");
        public static Guid BuilderID = new Guid("132FC027-506E-4852-9AE2-FF013432E254");


        /// <summary>
        /// Fetch a library pointer from the current GH document, if one exists
        /// </summary>
        /// <param name="thisInstanceGuid"></param>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static Library getDocLibraryPointer(Guid thisInstanceGuid, Grasshopper.Kernel.GH_Document doc)
        {
            // Check if this document is a cluster or a regular (or live) doc
            if (doc.Owner is null)
            {
                return scanForRelevantComponents(thisInstanceGuid, doc);
            }
            else
            {
                if (doc.Owner is not Grasshopper.Kernel.Special.GH_Cluster)
                {
                    return null;
                }
                else
                {
                    var cluster = doc.Owner as Grasshopper.Kernel.Special.GH_Cluster;
                    // OnPingDocument gives the document the cluster sits in. Nested clusters
                    // recurse once per level until an unowned document is reached, and that outer
                    // document is what gets scanned, not the cluster's inner one.
                    var new_doc = cluster.OnPingDocument();
                    if (new_doc is null)
                        return null;
                    return getDocLibraryPointer(thisInstanceGuid, new_doc);
                }
            }
        }

        /// <summary>
        /// Helper function to get a library pointer
        /// </summary>
        /// <param name="thisInstanceGuid"></param>
        /// <param name="doc"></param>
        /// <returns></returns>
        private static Library scanForRelevantComponents(Guid thisInstanceGuid, Grasshopper.Kernel.GH_Document doc)
        {
            HashSet<Library> libs = new();
            foreach (var obj in doc.Objects)
            {
                var desc = obj.ComponentGuid;
                var instance_guid = obj.InstanceGuid;

                if (desc == UrbanNetworkerID || desc == BuilderID)
                {
                    // Skips the calling component so it never picks up its own library.
                    if (instance_guid != thisInstanceGuid)
                    {
                        if (UrbanNetworkerID == desc)
                        {
                            // If the GUID matches but the cast fails, the object is skipped.
                            var comp = obj as SB_UrbanNetworker;
                            if (comp != null)
                            {
                                if (!libs.Contains(comp.Library))
                                {
                                    libs.Add(comp.Library);
                                }
                            }
                        }
                        else if (BuilderID == desc)
                        {
                            var comp = obj as SB_Builder;
                            if (comp != null)
                            {
                                if (!libs.Contains(comp.Library))
                                {
                                    libs.Add(comp.Library);
                                }
                            }
                        }
                    }
                }
            }
            // The HashSet keeps distinct libraries. When several exist, which one is returned
            // follows the set's enumeration, not the document's object order. Null means no other
            // matching component holding a library was found.
            if (libs.Count > 0)
            { return libs.ElementAt(0); }
            else
            { return null; }
        }
    }
}
