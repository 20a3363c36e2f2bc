/*
 * Holds one process-wide building event source that must be assigned once before any read; reading
 * it while unset throws, and so does assigning it a second time.
 */
using System;

namespace Umi.RhinoServices.Buildings
{
    public class BuildingEventSource
    {
        private static IBuildingEventSource source = null;

        public static IBuildingEventSource Instance {
            get {
                if (source == null) {
                    throw new InvalidOperationException("No building event source has been set (are you trying to use it in a plugin constructor?)");
                }

                return source;
            }
            set {
                // Assigning null while unset succeeds but leaves it unset, so a later real
                // assignment still goes through.
                if (source != null) {
                    throw new InvalidOperationException("A building event source has already been set");
                }

                source = value;
            }
        }
    }
}
