/*
 * A hub for project-level events, reached through a shared static instance. Each Notify method
 * raises the matching event, and building events from added sources are forwarded. The hub
 * subscribes to its own ProjectOpened and ProjectClosed events to attach to and detach from the
 * opened context's database, so DatabaseUpdated is re-raised only while a project is open. These
 * self-subscriptions are added in the constructor, so they run before handlers added later, such
 * as UmiDisplayConduit's.
 */
using System;
using System.Collections.Generic;
using Umi.Core;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Energy;
using Umi.RhinoServices.ObjectSettings;
using Umi.RhinoServices.Templates;

namespace Umi.RhinoServices.UmiEvents
{
    public class UmiEventSource : IBuildingEventSource
    {
        private IUmiDatabaseInterface currentDatabase;
        public static UmiEventSource Instance { get; } = new UmiEventSource();

        internal UmiEventSource()
        {
            ProjectClosed += OnProjectClosed;
            ProjectOpened += OnProjectOpened;
        }

        public event EventHandler<DatabaseUpdateEventArgs> DatabaseUpdated;

        public event EventHandler<EnergySimulationsCompletedEventArgs> EnergySimulationsCompleted;

        public event EventHandler ProjectClosed;

        public event EventHandler<UmiContext> ProjectOpened;

        public event EventHandler ProjectSaved;

        public event EventHandler<UmiContext> ProjectSaving;

        public event EventHandler<TemplateLibraryChangeEventArgs> TemplateLibraryChanged;

        public event EventHandler<BuildingsAddedEventArgs> BuildingsAdded;

        public event EventHandler<BuildingsRemovedEventArgs> BuildingsRemoved;

        public ISettingsSelectionEventSource<TSettings> SettingsSelections<TSettings>()
            where TSettings : SettingsObject, new()
        {
            // Each call returns a new SettingsSelectionEventSource bound to this instance.
            return new SettingsSelectionEventSource<TSettings>(this, true);
        }

        internal void NotifyEnergySimulationsCompleted(UmiContext context, IReadOnlyCollection<EnergySimulationResults> results)
        {
            // With no subscribers the null-conditional call does nothing.
            EnergySimulationsCompleted?.Invoke(this, new EnergySimulationsCompletedEventArgs(context, results));
        }

        internal void NotifyProjectClosed()
        {
            ProjectClosed?.Invoke(this, EventArgs.Empty);
        }

        internal void NotifyProjectOpened(UmiContext context)
        {
            ProjectOpened?.Invoke(this, context);
        }

        internal void NotifyProjectSaved()
        {
            // Only the saved notification is shielded. A throwing handler is reported on the Rhino
            // command line, and the handlers after it in the invocation list do not run. The other
            // Notify methods let exceptions propagate to the caller.
            try
            {
                ProjectSaved?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception e)
            {
                Rhino.RhinoApp.WriteLine($"UMI internal error: A project save event handler threw an exception ({e.Message})");
            }
        }

        internal void NotifyProjectSaving(UmiContext context)
        {
            ProjectSaving?.Invoke(this, context);
        }

        internal void NotifyTemplateLibraryChanged(string oldPath, Basilisk.Core.Library oldLibrary, string newPath, Basilisk.Core.Library newLibrary)
        {
            TemplateLibraryChanged?.Invoke(this, new TemplateLibraryChangeEventArgs(oldPath, oldLibrary, newPath, newLibrary));
        }

        internal void AddBuildingsEventSource(IBuildingEventSource buildingsEventSource)
        {
            // Forwarded events keep the original sender. Every added source stays subscribed, so
            // adding the same source twice raises each event twice.
            buildingsEventSource.BuildingsAdded += (s, e) => BuildingsAdded?.Invoke(s, e);
            buildingsEventSource.BuildingsRemoved += (s, e) => BuildingsRemoved?.Invoke(s, e);
        }

        private void OnDatabaseUpdated(object sender, DatabaseUpdateEventArgs e)
        {
            // Passes the database's sender through instead of this instance.
            DatabaseUpdated?.Invoke(sender, e);
        }

        private void OnProjectClosed(object sender, EventArgs e)
        {
            // Only the handler is detached; currentDatabase keeps its value after close.
            if (currentDatabase is not null)
            {
                currentDatabase.DatabaseUpdated -= OnDatabaseUpdated;
            }
        }

        private void OnProjectOpened(object sender, UmiContext e)
        {
            // A context whose Database is null makes the next line throw, which propagates out of
            // NotifyProjectOpened before later ProjectOpened handlers run.
            currentDatabase = e.Database;
            currentDatabase.DatabaseUpdated += OnDatabaseUpdated;
        }
    }
}
