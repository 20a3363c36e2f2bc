namespace Umi.RhinoMaster;

// A workaround to avoid issues with build process copying default libraries to the output directory.
public static class DefaultPaths
{
  /// <summary>
  /// Property initializers run before this constructor, so these fixed paths replace the empty
  /// defaults.
  /// </summary>
  static DefaultPaths()
  {
    Epw = @"C:\umi\default-libraries\USA_MA_Boston-Logan.Intl.AP.725090_TMY3.epw";

    TemplateLibrary = @"C:\umi\default-libraries\BostonTemplateLibrary.json";
  }

  public static string Epw { get; } = string.Empty;

  public static string TemplateLibrary { get; } = string.Empty;
}
