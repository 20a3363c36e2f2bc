using System.Runtime.InteropServices;
using Rhino;
using Rhino.Commands;
using Rhino.Input;

namespace Umi.Daylight;

/// <summary>
/// Chooses how UmiSimulateDaylight runs: streaming (each building simulated on its own, in
/// parallel) or all buildings through one solver.
/// </summary>
[Guid("C4A1F6E2-8D3B-4E7A-B5C9-1A2D3E4F5061")]
public class UmiSetDaylightingStreamingMode : Command
{
    public static bool UseStreamingMode;

    public override string EnglishName => nameof(UmiSetDaylightingStreamingMode);

    protected override Result RunCommand(RhinoDoc doc, RunMode mode) =>
        RhinoGet.GetBool("Use streaming mode", false, "No", "Yes", ref UseStreamingMode);
}
