namespace Umi.RhinoMaster.Saving
{
  /// <summary>
  /// Simple utility class to store a path to a bundle.
  /// </summary>
  public class LastBundlePathService
  {
    /// <summary>
    /// Null until a bundle path has been recorded; shared by saving, opening and title rewriting.
    /// </summary>
    public string? LastBundlePath { get; set; }
  }
}
