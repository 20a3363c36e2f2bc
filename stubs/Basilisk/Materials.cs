// Stand-in for the outside Basilisk library: materials, layered constructions and structure.
using System.Xml.Serialization;

namespace Basilisk.Core;

public abstract class MaterialBase : LibraryComponent
{
    public double Density { get; set; }
    public double Conductivity { get; set; }
    public double EmbodiedEnergy { get; set; }
    public double EmbodiedCarbon { get; set; }
    public double TransportDistance { get; set; }
    public double TransportEnergy { get; set; }
    public double TransportCarbon { get; set; }
    /// <summary>Years between replacements.</summary>
    public double SubstitutionTimestep { get; set; }
    /// <summary>Share replaced at each replacement, cycled.</summary>
    public double[] SubstitutionRatePattern { get; set; }
}

public class OpaqueMaterial : MaterialBase
{
    public double SpecificHeat { get; set; }
    public string Roughness { get; set; }
    public double SolarAbsorptance { get; set; }
    public double ThermalEmittance { get; set; }
    public double VisibleAbsorptance { get; set; }
}

[XmlInclude(typeof(GlazingMaterial)), XmlInclude(typeof(GasMaterial))]
public abstract class WindowMaterialBase : MaterialBase
{
}

public class GlazingMaterial : WindowMaterialBase
{
    public double SolarTransmittance { get; set; }
    public double SolarReflectanceFront { get; set; }
    public double VisibleTransmittance { get; set; }
    public double IREmissivityFront { get; set; }
    public double IREmissivityBack { get; set; }
}

public class GasMaterial : WindowMaterialBase
{
    /// <summary>Air, Argon, Krypton or Xenon.</summary>
    public string GasType { get; set; }
}

public abstract class ConstructionBase : LibraryComponent
{
    public double AssemblyEnergy { get; set; }
    public double DisassemblyEnergy { get; set; }
    public double AssemblyCarbon { get; set; }
    public double DisassemblyCarbon { get; set; }
}

public abstract class LayeredConstruction<T> : ConstructionBase where T : MaterialBase
{
    /// <summary>Outside to inside.</summary>
    public List<MaterialLayer<T>> Layers { get; set; } = new();
}

public class MaterialLayer<T> where T : MaterialBase
{
    public T Material { get; set; }
    /// <summary>In metres.</summary>
    public double Thickness { get; set; }
}

public class OpaqueConstruction : LayeredConstruction<OpaqueMaterial>
{
}

public class WindowConstruction : LayeredConstruction<WindowMaterialBase>
{
}

public class StructureInformation : ConstructionBase
{
    public List<MassRatios> MassRatios { get; set; } = new();
}

/// <summary>Mass of one material per floor area, under normal and high loads.</summary>
public class MassRatios
{
    public OpaqueMaterial Material { get; set; }
    public double NormalRatio { get; set; }
    public double HighLoadRatio { get; set; }
}
