/*
 * Event data for a template library switch, carrying the previous and the new Library along with
 * their file paths; all four are fixed at construction.
 */
using System;
using Basilisk.Core;

namespace Umi.RhinoServices.Templates
{
  public class TemplateLibraryChangeEventArgs : EventArgs
  {
    public TemplateLibraryChangeEventArgs(string oldLibPath, Library oldLib, string newLibPath, Library newLib)
    {
      NewLibrary = newLib;
      NewLibraryPath = newLibPath;
      OldLibrary = oldLib;
      OldLibraryPath = oldLibPath;
    }

    public Library NewLibrary { get; }
    public string NewLibraryPath { get; }
    public Library OldLibrary { get; }
    public string OldLibraryPath { get; }
  }
}
