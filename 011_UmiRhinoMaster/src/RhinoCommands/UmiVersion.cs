/*
 * Implements the UmiVersion Rhino command, which reports the UMI version and each loaded UMI
 * assembly with its version. The report appears in a message box when the command runs
 * interactively and on the command line otherwise.
 */
using Rhino;
using Rhino.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using Umi.RhinoServices;
using Umi.RhinoServices.Context;

namespace Umi.RhinoMaster.RhinoCommands
{
    [Guid("5f241e72-662f-4ed8-a474-51b07029e95b")]
    public class UmiVersion : Rhino.Commands.Command
    {
        public override string EnglishName => "UmiVersion";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // GetCustomAttribute returns null for a missing attribute,
            // so we coalesce it into a placeholder
            string contextVersion = typeof(UmiContext).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? "<unknown>";

            IEnumerable<string> componentVersionLines = ComponentVersionLines();

            IEnumerable<string> linesToShow = (new[] { $"UMI version {contextVersion}", "Loaded components:" }).Concat(componentVersionLines);

            string combinedMessage = string.Join(Environment.NewLine, linesToShow);

            if (mode == RunMode.Interactive)
            {
                MessageBox.Show(combinedMessage);
            }
            else
            {
                RhinoApp.WriteLine(combinedMessage);
            }

            return Result.Success;
        }

        private IEnumerable<string> ComponentVersionLines()
        {
            // Lists each assembly in the current AppDomain that passes IsComponent as "Name:
            // Version", using the assembly version rather than the informational one. The query is
            // deferred until string.Join enumerates it.
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(IsComponent)
                .Select(assembly => $"{assembly.GetName().Name}: {assembly.GetName().Version}");
        }

        private bool IsComponent(Assembly assembly)
        {
            try
            {
                // An assembly counts as a component if any of its types derives from or implements
                // UmiModule, or is one of three core types, so the assemblies defining UmiProject,
                // UmiContext and this command are listed.
                return assembly.GetTypes().Any(t => typeof(UmiModule).IsAssignableFrom(t)
                   || t == typeof(Core.UmiProject)
                   || t == typeof(UmiContext)
                   || t == typeof(UmiVersion));
            }
            catch
            {
                // In case we can't get types for a given assembly for whatever reason,
                // this isn't a UMI-relevant assembly and we should ignore it
                return false;
            }
        }
    }

}
