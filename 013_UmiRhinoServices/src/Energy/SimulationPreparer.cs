/*
 * Turns a set of buildings into energy simulations, one per simulator. PrepareSimulations checks
 * the prerequisites, simulator assignment and templates. SimulatorResolver then groups the
 * buildings into run sets, and each set is validated. Each surviving set is paired with context
 * geometry. Errors print a message and give Failure; a refused validation or nothing left to run
 * gives Cancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Umi.RhinoServices;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Facades;
using Umi.RhinoServices.Validation;
using Umi.RhinoServices.Validation.Rules;
using Umi.RhinoServices.Validation.TemplateLibraryValidation;

namespace Umi.RhinoServices.Energy
{
	internal class SimulationPreparer : ISimulationPreparer
	{
		private readonly IValidator consoleValidator;
		private readonly IContextGeometryGatherer contextGeometryGatherer;
		private readonly IFileSystem fileSystem;
		private readonly IValidator interactiveValidator;
		private readonly IRhinoFacade rhino;
		private readonly EnergySimulatorRegistrar simulatorRegistrar;
		private readonly ITemplateLibraryValidator templateLibraryValidator;

		public SimulationPreparer(IValidator consoleValidator, IContextGeometryGatherer contextGeometryGatherer,
			IFileSystem fileSystem, IValidator interactiveValidator, IRhinoFacade rhino,
			EnergySimulatorRegistrar simulatorRegistrar, ITemplateLibraryValidator templateLibraryValidator)
		{
			this.consoleValidator = consoleValidator ?? throw new ArgumentNullException(nameof(consoleValidator));
			this.contextGeometryGatherer = contextGeometryGatherer ??
			                               throw new ArgumentNullException(nameof(contextGeometryGatherer));
			this.fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
			this.interactiveValidator =
				interactiveValidator ?? throw new ArgumentNullException(nameof(interactiveValidator));
			this.rhino = rhino ?? throw new ArgumentNullException(nameof(rhino));
			this.simulatorRegistrar = simulatorRegistrar ?? throw new ArgumentNullException(nameof(simulatorRegistrar));
			this.templateLibraryValidator = templateLibraryValidator ??
			                                throw new ArgumentNullException(nameof(templateLibraryValidator));
		}

		/// <summary>
		/// An exception from one simulator is printed to the Rhino command line, and the remaining
		/// simulators are still notified.
		/// </summary>
		public void NotifySimulatorsOfResultsPurge()
		{
			foreach (var simulator in simulatorRegistrar.KnownSimulators)
				try
				{
					simulator.OnResultsPurged();
				}
				catch (Exception ex)
				{
					RhinoApp.WriteLine("Energy simulator '" + simulator.Name +
					                   "' threw an exception while handling a pre-checkpointed simulation notification event: " +
					                   ex.Message);
				}
		}

		/// <summary>
		/// The checks run in a fixed order and stop at the first problem, so a missing template
		/// library is reported before a missing EnergyPlus folder or weather file.
		/// </summary>
		public SimulationPreparationResult PrepareSimulations(IReadOnlyCollection<IUmiBuilding> buildings,
			UmiContext context, RhinoDoc doc, bool interactive)
		{
			Brep[] globalShading;
			Brep[] globalThermalBoundaries;
			try
			{
				if (context.TemplateLibrary == null)
				{
					rhino.WriteLine(
						"UMI energy error: No template library is set. Please select one before running an energy simulation.");

					return new SimulationPreparationResult(Result.Failure);
				}

				if (!fileSystem.DirectoryExists(UmiPaths.EnergyPlus))
				{
					rhino.WriteLine(
						"UMI energy error: EnergyPlus could not be found in the expected location. Repair your UMI installation and contact support if the problem persists.");

					return new SimulationPreparationResult(Result.Failure);
				}

				if (context.WeatherFilePath == null)
				{
					rhino.WriteLine("UMI energy error: No weather file is set. Please re-select a weather file.");

					return new SimulationPreparationResult(Result.Failure);
				}

				if (!fileSystem.FileExists(context.WeatherFilePath))
				{
					rhino.WriteLine(
						"UMI energy error: The weather file was not found on disk. Please re-select a weather file.");

					return new SimulationPreparationResult(Result.Failure);
				}

				// A failed assignment check gives Cancel, not Failure. So does an empty run-set
				// list, which covers a run set that failed validation as well as every group
				// ending with no accepted buildings.
				if (!EnsureSimulatorsAssigned(buildings, interactive)) return new SimulationPreparationResult(Result.Cancel);
				if (!ValidateTemplateLibrary(buildings)) return new SimulationPreparationResult(Result.Failure);

				var runSets = GatherRunSets(buildings, interactive).ToArray();
				if (!runSets.Any()) return new SimulationPreparationResult(Result.Cancel);

				// Context geometry is gathered only after all validation passes. The
				// thermal-boundary array is shared by every simulation, while shading is a fresh
				// array for each run set.
				globalThermalBoundaries = contextGeometryGatherer.ThermalBoundaries(doc);
				globalShading = contextGeometryGatherer.Shading(doc);

				// Example: 3 global shading breps and a run set whose non-accepted buildings give
				// 2 breps produce a simulation with 5 shading breps and a context holding only its
				// accepted buildings.
				return new SimulationPreparationResult(
					runSets.Select(runSet => new EnergySimulation(
						runSet.Simulator,
						context.WithOnlyBuildings(runSet.AcceptedBuildings),
						globalShading.Concat(runSet.Shading).ToArray(),
						globalThermalBoundaries)).ToArray());
			}
			catch (Exception ex)
			{
				// An exception from the checks, the validators or the geometry gathering becomes a
				// Failure result, with its message printed.
				rhino.WriteLine("UMI energy error: " + ex.Message);

				return new SimulationPreparationResult(Result.Failure);
			}
		}

		/// <summary>
		/// Validates the run sets in resolver order and returns an empty sequence as soon as one
		/// fails. Groups in which no buildings were accepted are dropped.
		/// </summary>
		private IEnumerable<SimulatorRunSetValidationResult> GatherRunSets(IReadOnlyCollection<IUmiBuilding> buildings,
			bool interactive)
		{
			var resolver = new SimulatorResolver(buildings, simulatorRegistrar);
			var runSets = resolver.CreateRunSets(b => contextGeometryGatherer.AsBrep(b.Geometry));
			// The interactive flag chooses the validator here and in EnsureSimulatorsAssigned.
			var validator = interactive ? interactiveValidator : consoleValidator;
			var validatedRunSets = new List<SimulatorRunSetValidationResult>();
			foreach (var runSet in runSets)
			{
				var validatedRunSet = runSet.ApplyValidator(validator);
				if (!validatedRunSet.Success) return Enumerable.Empty<SimulatorRunSetValidationResult>();
				validatedRunSets.Add(validatedRunSet);
			}

			return validatedRunSets.Where(runSet => runSet.AcceptedBuildings.Any());
		}

		/// <summary>
		/// Uses a single LoadedSimulatorValidationRule built from the registered simulator names,
		/// and keeps only the pass flag in Item1.
		/// </summary>
		private bool EnsureSimulatorsAssigned(IEnumerable<IUmiBuilding> buildings, bool interactive)
		{
			var validator = interactive ? interactiveValidator : consoleValidator;
			var simulatorNames = simulatorRegistrar.KnownSimulators.Select(s => s.Name).ToArray();
			var registrySimulatorValidity =
				validator.Validate(buildings,
					new IBuildingValidationRule[] {new LoadedSimulatorValidationRule(simulatorNames)});

			return registrySimulatorValidity.Item1;
		}

		/// <summary>
		/// Only buildings that have a template are checked. Every failure is printed before
		/// returning false, so all template problems show at once.
		/// </summary>
		private bool ValidateTemplateLibrary(IEnumerable<IUmiBuilding> buildings)
		{
			rhino.WriteLine("UMI energy: Validating template library...");
			var failures = templateLibraryValidator.Validate(buildings.Where(b => b.Template != null).Select(b => b.Template))
				.ToArray();
			foreach (var failure in failures)
				rhino.WriteLine("UMI template validation error: " + failure.Message);

			if (failures.Any()) return false;
			rhino.WriteLine("UMI energy: Template library validated successfully.");
			return true;
		}
	}
}
