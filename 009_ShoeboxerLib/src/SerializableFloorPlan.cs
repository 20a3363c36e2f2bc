/*
 * Carries a floor plan's floor area and real floor-to-floor distance in serializable form.
 */
namespace ShoeboxerLib;

[Serializable]
public class SerializableFloorPlan
{
    public double floorarea;
    public double F2FDistReal;

    public SerializableFloorPlan()
    {
    }

    public SerializableFloorPlan(FloorPlan f)
    {
        floorarea = f.floorarea;
        F2FDistReal = f.F2FDistReal;
    }
}
