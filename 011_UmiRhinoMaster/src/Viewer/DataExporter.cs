/*
 * Callback that exports data to the file named by its argument.
 */
namespace Umi.RhinoMaster.Viewer;

public delegate void DataExporter(string filename);
