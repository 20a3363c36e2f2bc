/*
 * Builds the summary tree shown for the current UMI project: buildings grouped by template,
 * shading objects, and site boundary objects. Each leaf is flagged invalid and given an error
 * message when its geometry or template fails a check. PopulateFrom always clears Groups before
 * rebuilding. It runs when a project opens, runs with null when a project closes, which leaves the
 * tree empty, and runs again on the refresh command. Building geometry and the active document are
 * read through the settable BuildingGeometryProvider and Rhino properties.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Umi.RhinoServices;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Extensions;
using Umi.RhinoServices.Facades;
using Umi.RhinoServices.UmiEvents;

namespace Umi.RhinoMaster.ViewModels
{
    public class ObjectsSummaryViewModel : IObjectsSummaryViewModel
    {
        public ObservableCollection<ObjectsSummaryEntryViewModel> Groups { get; } =
            new ObservableCollection<ObjectsSummaryEntryViewModel>();
        internal IBuildingGeometryProvider BuildingGeometryProvider { get; set; } = new BuildingGeometryProvider();
        internal IRhinoFacade Rhino { get; set; } = new RhinoFacade();

        public ObjectsSummaryViewModel(UmiEventSource eventSource)
        {
            this.RefreshCommand = new RelayCommand(this.Refresh);
            eventSource.ProjectOpened += this.OnProjectOpened;
            eventSource.ProjectClosed += this.OnProjectClosed;
        }

        public ICommand RefreshCommand { get; }

        public void PopulateFrom(UmiContext umiContext)
        {
            this.Groups.Clear();
            if (umiContext == null)
            {
                return; // nothing to populate
            }

            // refresh UMI buildings from Rhino
            umiContext.RebuildBuildings(null);

            // Populate buildings & their templates
            this.Groups.Add(GetBuildings(umiContext.Buildings.All));

            // populate shading & site boundary objects
            var geographyContext = (this.Rhino.ActiveDoc == null) ? null : new GeographyContext(this.Rhino.ActiveDoc);
            // The shading and site boundary groups are added only when Rhino has an active
            // document, so otherwise Buildings is the only group.
            if (geographyContext != null)
            {
                this.Groups.Add(GetShading(geographyContext));
                // The tolerance passed down is 2.1 times the document's absolute tolerance; for
                // example, 0.01 gives 0.021.
                this.Groups.Add(GetSiteBoundary(geographyContext, this.Rhino.ActiveDoc.ModelAbsoluteTolerance * 2.1));
            }
        }

        private ObjectsSummaryEntryViewModel GetBuildings(IEnumerable<IUmiBuilding> bldgs)
        {
            // Buildings are grouped by TemplateName. A null name forms its own group, which gets a
            // placeholder label and is marked invalid, and every template group starts collapsed.
            IEnumerable<ObjectsSummaryEntryViewModel> groups = bldgs.GroupBy(b => b.TemplateName).Select(g =>
            {
                string groupName = g.Key ?? "<no template assignment>";
                var groupEntry = new ObjectsSummaryEntryViewModel {
                    Name = groupName, IsInitiallyExpanded = false
                };

                if (g.Key == null)
                {
                    groupEntry.IsValid = false;
                    groupEntry.Errors.Add("Objects in this group have no templates assigned (or their template " +
                                          "assignments are invalid for the currently loaded library).");
                }

                // Leaves are built per group and added in Name order, so unnamed objects sort
                // under their placeholder name.
                foreach (ObjectsSummaryEntryViewModel e in g.Select(b =>
                {
                    // Validity is checked for each building from its own geometry and Template,
                    // separately from the group key, so a leaf in a named group can still be
                    // invalid.
                    bool isSolidObj = this.BuildingGeometryProvider.TryGetGeometry(b.Id).IsSolidBrep();
                    bool hasTemplate = (b.Template != null);

                    var entry = new ObjectsSummaryEntryViewModel(b.Id, b.Name) {
                        IsValid = isSolidObj && hasTemplate, IsEnabled = b.IsVisible
                    };
                    // Only one error is recorded, and a geometry problem is reported in preference
                    // to a missing template.
                    if (!isSolidObj)
                    {
                        entry.Errors.Add("This object has invalid UMI building geometry " +
                                         "(i.e. it is not an extrusion or closed brep).");
                    }
                    else if (!hasTemplate)
                    {
                        entry.Errors.Add("This object has no template assigned " +
                                         "(or its template assignment is invalid for the currently loaded library).");
                    }

                    return entry;
                }).OrderBy(e => e.Name))
                {
                    groupEntry.Children.Add(e);
                }

                return groupEntry;
            });

            var result = new ObjectsSummaryEntryViewModel { Name = "Buildings" };
            // The grouping query is deferred, so this loop is what actually builds every group and
            // leaf.
            foreach (ObjectsSummaryEntryViewModel group in groups)
            {
                result.Children.Add(group);
            }

            // An empty building list still yields a branch with one placeholder child, and unlike
            // the other placeholders this one stays enabled.
            if (!result.Children.Any())
            {
                result.Children.Add(new ObjectsSummaryEntryViewModel { Name = "<no buildings found>" });
            }

            return result;
        }

        private static ObjectsSummaryEntryViewModel GetShading(GeographyContext ctx)
        {
            var result = new ObjectsSummaryEntryViewModel { Name = "Shading objects" };

            foreach (var obj in ctx.Shading(true))
            {
                // An object is valid if it has a brep form, and it is shown enabled only when it
                // is not hidden and its layer is visible.
                var entry = new ObjectsSummaryEntryViewModel(obj.Id, obj.Name) {
                    IsValid = obj.Geometry.HasBrepForm, IsEnabled = !obj.IsHidden && obj.IsOnVisibleLayer()
                };
                if (!entry.IsValid)
                {
                    entry.Errors.Add("This object does not have a brep form.");
                }

                result.Children.Add(entry);
            }

            if (!result.Children.Any())
            {
                result.Children.Add(new ObjectsSummaryEntryViewModel
                    { Name = "<no shading objects found>", IsEnabled = false });
            }

            return result;
        }

        private static ObjectsSummaryEntryViewModel GetSiteBoundary(GeographyContext ctx, double eps)
        {
            var result = new ObjectsSummaryEntryViewModel { Name = "Site boundary" };

            foreach (var obj in ctx.SiteBoundary(false))
            {
                // A boundary object is valid when AsGroundObjectSurfaces returns non-null for the
                // scaled tolerance passed in as eps.
                var entry = new ObjectsSummaryEntryViewModel(obj.Id, obj.Name) {
                    IsValid = (obj.Geometry.AsGroundObjectSurfaces(eps) != null),
                    IsEnabled = !obj.IsHidden && obj.IsOnVisibleLayer()
                };
                if (!entry.IsValid)
                {
                    entry.Errors.Add("This object has invalid geometry for a ground surface. " +
                                     "(Is it a non-planar curve?)");
                }

                result.Children.Add(entry);
            }

            if (!result.Children.Any())
            {
                result.Children.Add(new ObjectsSummaryEntryViewModel { Name = "<no site boundary objects found>",
                    IsEnabled = false
                });
            }

            return result;
        }

        /// <summary>
        /// Closing a project empties the tree through the null path in PopulateFrom.
        /// </summary>
        private void OnProjectClosed(object sender, EventArgs e) => this.PopulateFrom(null);

        private void OnProjectOpened(object sender, UmiContext context) => this.PopulateFrom(context);

        private void Refresh()
        {
            try
            {
                // Rebuilds from the current context and then refreshes all previews. An exception
                // from either step is written to the Rhino command line instead of propagating out
                // of the command.
                this.PopulateFrom(UmiContext.Current);
                Services.ServiceContainer.SafeInstance.PreviewRefresher.RefreshAllPreviews();
            }
            catch (Exception ex)
            {
                this.Rhino.WriteLine($"UMI internal error: {ex.Message}. Please report this as a bug.");
            }
        }
    }
}
