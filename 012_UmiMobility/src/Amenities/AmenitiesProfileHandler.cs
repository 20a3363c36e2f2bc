/*
 * Stores AmenitiesProfile settings in amenities-profile.uap, using CreateDefault as the default
 * factory.
 */
using Umi.RhinoServices.ModuleProjectSettings;

namespace Umi.Mobility.Amenities;

public class AmenitiesProfileHandler : DefaultProjectSettingsHandler<AmenitiesProfile>
{
    public AmenitiesProfileHandler() : base("amenities-profile.uap", AmenitiesProfile.CreateDefault)
    {

    }
}
