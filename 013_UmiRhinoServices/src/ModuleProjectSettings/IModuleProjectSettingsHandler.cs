/*
 * Describes one module's settings file in a project bundle: its filename, settings type, default
 * value, and stream serialization.
 */
using System;
using System.IO;

namespace Umi.RhinoServices.ModuleProjectSettings
{
    public interface IModuleProjectSettingsHandler
    {
        string FilenameInBundle { get; }

        Type SettingsObjectType { get; }

        object CreateDefault();

        object Deserialize(Stream stream);

        void Serialize(object settings, Stream stream);
    }
}
