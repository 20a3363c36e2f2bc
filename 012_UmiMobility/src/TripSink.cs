/*
 * A point a trip can end at, tagged with its source object's id.
 */
using System;
using Rhino.Collections;
using Rhino.Geometry;

namespace Umi.Mobility
{
	internal class TripSink
    {
        public Guid GeneratingObjectId { get; set; }
        public Point3d Location { get; set; }
    }
}
