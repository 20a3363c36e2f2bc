/*
 * Represents one node of an objects-summary tree: a group header or a single Rhino object, with
 * child nodes, validation errors, and enabled and valid flags that raise PropertyChanged only when
 * their value actually changes. Entries built with an object ID can zoom the given document to
 * that object and make it the only selection. Entries built without an ID, such as group headers
 * and placeholders, keep an empty ID and ignore that request.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Umi.RhinoServices;
using Umi.RhinoServices.Extensions;

namespace Umi.RhinoMaster.ViewModels
{
    public class ObjectsSummaryEntryViewModel : INotifyPropertyChanged
    {
        private const double ZoomPadding = 1.2;
        private readonly Guid objectId;
        private string name;
        private bool isEnabled = true;
        private bool isValid = true;

        public ObservableCollection<ObjectsSummaryEntryViewModel> Children { get; } =
            new ObservableCollection<ObjectsSummaryEntryViewModel>();

        public ObservableCollection<string> Errors { get; } = new ObservableCollection<string>();

        public bool IsInitiallyExpanded { get; set; } = true;

        /// <summary>Create a summary entry associated with only a display name.</summary>
        public ObjectsSummaryEntryViewModel()
        {
        }

        /// <summary>Create a summary entry associated with an ID and a name.</summary>
        /// <param name="id">The ID of the object that this entry refers to.</param>
        /// <param name="name">The name of the object that this entry refers to.</param>
        public ObjectsSummaryEntryViewModel(Guid id, string name)
        {
            // A null or empty name is replaced with a placeholder, so every object row shows some
            // text.
            this.Name = (string.IsNullOrEmpty(name)) ? "[unnamed object]" : name;
            this.objectId = id;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Joins all errors one per line, or returns null when there are none. It raises no change
        /// notification, so it only reflects Errors as they are when it is read.
        /// </summary>
        public string ErrorText => (this.Errors.Any()) ? string.Join(Environment.NewLine, this.Errors) : null;

        public bool IsEnabled
        {
            get => this.isEnabled;
            set
            {
                // The equality check stops bindings from receiving change events when a value is
                // set to what it already is.
                if (this.isEnabled != value)
                {
                    this.isEnabled = value;
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.IsEnabled)));
                }
            }
        }

        public bool IsValid
        {
            get => this.isValid;
            set
            {
                if (this.isValid != value)
                {
                    this.isValid = value;
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.IsValid)));
                }
            }
        }

        public string Name
        {
            get => this.name;
            set
            {
                if (this.name != value)
                {
                    this.name = value;
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.Name)));
                }
            }
        }

        public void ZoomToAndSelect(RhinoDoc doc)
        {
            // Group and placeholder entries keep Guid.Empty, because the parameterless constructor
            // never sets the ID.
            if (this.objectId == Guid.Empty)
            {
                return;
            }

            doc.ZoomToObject(this.objectId, ZoomPadding);

            // deselect everything else
            RhinoObject[] alreadySelected = doc.Objects.GetSelectedObjects(false, false).ToArray();
            // Passing false deselects every object that is already selected, so the target ends up
            // as the only selection once the next call selects it.
            doc.Objects.Select(alreadySelected.Select(o => o.Id), false);

            // select the thing we wanted to see
            doc.Objects.Select(this.objectId);
        }
    }
}
