/*
 * Backs a Rhino panel that shows farm simulation results for each crop group and each crop, as
 * totals and as bar charts. A results cache is attached once through ConnectResultsCache. Results
 * are recomputed when that cache raises Updated, or when RunNewResults runs from RefreshCommand or
 * from the custom-occupant toggle. Each run queries the cache with an occupant count and the
 * project's electricity carbon and cost coefficients, sorts the rows by crop colour, and stores
 * them in CropGroupResults and CropResults. Setting those arrays notifies every binding and
 * rebuilds the chart item arrays, while each metric selector rebuilds only its own charts. The
 * summary totals are recomputed from CropGroupResults each time they are read, and every chart
 * update does nothing until a cache is connected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Rhino;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Umi.RhinoServices.Buildings;
using Umi.Bia.Extensions;
using Umi.Bia.Rhino.Extensions;
using Umi.Bia.Rhino.Panel.Commands;
using Umi.Bia.Results;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Extensions;

namespace Umi.Bia.Rhino.Panel
{
  /// <summary>
  /// Implements INotifyPropertyChanged so WPF bindings can follow it. Instance has an internal
  /// setter, so only code in the same assembly can assign the shared panel instance.
  /// </summary>
  public class PanelViewModel : INotifyPropertyChanged
  {

    #region Fields

    /// <summary>
    /// Layout values for the vertical bar charts. Every vertical chart built here passes
    /// MaxBarHeight, BarWidth and BarSeparation to ChartBars.
    /// </summary>
    public const double BarSeparation = 5;
    public const double BarSeparationLarge = 20;
    public const double BarWidth = 8;
    public const double BarWidthLarge = 10;
    public const double MaxBarHeight = 80;

    /// <summary>
    /// Layout values for the horizontal charts. They are passed to HorizontalChartBars together
    /// with the shared BarSeparation.
    /// </summary>
    public const double MaxBarHeightHorizontal = 110;
    public const double MaxBarHeightHorizontalLarge = 200;
    public const double BarWidthHorizontal = 5;

    private readonly Dictionary<Guid, int> people = new Dictionary<Guid, int>();
    /// <summary>
    /// Source of the foodprint name and the known vegetable list shown in the panel. It is also
    /// passed to both cache queries when results are computed.
    /// </summary>
    private readonly VegetableManager vegetables;

    /// <summary>
    /// Holds the RelayCommand that RefreshCommand creates on first read, so every later read
    /// returns the same command object.
    /// </summary>
    private ICommand _command;
    private double _demandPerCapita;
    /// <summary>
    /// Integer flag exposed as IsCustomOccupants. RunNewResults does not read it; it reads the
    /// boolean field below.
    /// </summary>
    private int _isCustomOccupants = 1;
    /// <summary>
    /// When true, RunNewResults replaces the summed meal occupancy of the visible buildings with
    /// CustomOccupantsNumber.
    /// </summary>
    private bool _isCustomOccupants_bool;
    private int _peopleAccounted;
    private double _totalSiteFoodExpenditurePerCapita;
    /// <summary>
    /// Current chart selections. Each starts at its enum's zero value until the panel sets it.
    /// </summary>
    private CarbonMetric currentCarbonMetric;
    private CostMetric currentCostMetric;
    private EnergyMetric currentEnergyMetric;
    private FarmAreaPerCropView currentFarmAreaPerCropView;
    private FarmAreaView currentFarmAreaView;
    private FoodDemandView currentFoodDemandView;
    private FoodExpenditureView currentFoodExpenditureView;
    private ProductionPerCropView currentProductionPerCropView;
    private WaterUseView currentWaterUseView;
    /// <summary>
    /// Every array starts empty rather than null. This lets bindings, the Sum-based totals and the
    /// chart builders run before any results exist.
    /// </summary>
    private BarChartItem[] carbonChartItems = new BarChartItem[0];
    private BarChartItem[] carbonChartItemsNormalized = new BarChartItem[0];
    private BarChartItem[] costChartItems = new BarChartItem[0];
    private BarChartItem[] costChartItemsNormalized = new BarChartItem[0];
    private CropGroupResults[] cropGroupResults = new CropGroupResults[0];
    private CropResults[] cropResults = new CropResults[0];
    private BarChartItem[] energyChartItems = new BarChartItem[0];
    private BarChartItem[] energyChartItemsNormalized = new BarChartItem[0];
    private HorizontalBarChartItem[] farmAreaHorizontalChartItems = new HorizontalBarChartItem[0];
    private HorizontalBarChartItem[] farmAreaPerCropHorizontalChartItems = new HorizontalBarChartItem[0];
    private HorizontalBarChartItem[] foodDemandHorizontalChartItems = new HorizontalBarChartItem[0];
    private HorizontalBarChartItem[] foodExpenditureHorizontalChartItems = new HorizontalBarChartItem[0];
    private HorizontalBarChartItem[] foodExpenditureLargeHorizontalChartItems = new HorizontalBarChartItem[0];
    /// <summary>
    /// Shown only until the constructor copies the real foodprint name from the vegetable manager.
    /// </summary>
    private string foodprintName = "(unset)";
    private IEnumerable<Vegetable> knownVegetables = Enumerable.Empty<Vegetable>();
    private HorizontalBarChartItem[] productionPerCropHorizontalChartItems = new HorizontalBarChartItem[0];
    /// <summary>
    /// Stays null until ConnectResultsCache runs. Every Update*Chart method returns early while it
    /// is null.
    /// </summary>
    private ResultsCache resultsCache;
    private BarChartItem[] waterChartItems = new BarChartItem[0];
    private BarChartItem[] waterChartItemsNormalized = new BarChartItem[0];

    #endregion

    #region Constructors

    /// <summary>
    /// The handler copies both the foodprint name and the known vegetables on any property change
    /// of the manager, whichever property changed. Both values are then copied once directly,
    /// because the handler reacts only to later changes.
    /// </summary>
    public PanelViewModel(VegetableManager vegetables)
    {
      this.vegetables = vegetables;
      this.vegetables.PropertyChanged += (s, e) =>
      {
        this.FoodprintName = vegetables.Foodprint.Name;
        this.KnownVegetables = vegetables.KnownVegetables;
      };
      this.FoodprintName = vegetables.Foodprint.Name;
      this.KnownVegetables = vegetables.KnownVegetables;

      // update charts with starting data.
      this.UpdateEnergyChart();
      // Because no cache can be connected yet, these calls return at once and the charts keep
      // their empty arrays.
      this.UpdateEnergyChartNormalized();
      this.UpdateWaterChart();
      this.UpdateWaterChartNormalized();
      this.UpdateFoodDemandHorizontalChart();
      this.UpdateFoodExpenditureHorizontalChart();
      this.UpdateFarmAreaHorizontalChart();
      this.UpdateFarmAreaPerCropHorizontalChart();
      this.UpdateProductionPerCropHorizontalChart();
      this.UpdateCostChart();
      this.UpdateCostChartNormalized();
      this.UpdateCarbonChart();
      this.UpdateCarbonChartNormalized();

      // Each name must match the embedded resource's full manifest name, which is the default
      // namespace, the images folder and the file name joined by dots.
      Assembly assembly = typeof(PanelViewModel).Assembly;
      this.ImageCarbon = LoadImage("Umi.Bia.Rhino.images.Carbon.png", assembly);
      this.ImageCash = LoadImage("Umi.Bia.Rhino.images.Cash.png", assembly);
      this.ImageExportFile = LoadImage("Umi.Bia.Rhino.images.ExportFile.png", assembly);
      this.ImageFarmers = LoadImage("Umi.Bia.Rhino.images.Farmers.png", assembly);
      this.ImageImportFile = LoadImage("Umi.Bia.Rhino.images.ImportFile.png", assembly);
      this.ImageWater = LoadImage("Umi.Bia.Rhino.images.Water.png", assembly);
    }

    #endregion

    #region Properties

    /// <summary>
    /// Shared instance of the panel view model. Its setter is internal.
    /// </summary>
    public static PanelViewModel Instance { get; internal set; }

    private Vegetable[] Vegetables { get; }

    private IFarmSimulationResults[] farmSimulationResults { get; }

    public ExportFoodprintCommand ExportFoodprintCommand { get; } = new ExportFoodprintCommand();

    public BitmapImage ImageCarbon { get; }

    public BitmapImage ImageCash { get; }

    public BitmapImage ImageExportFile { get; }

    public BitmapImage ImageFarmers { get; }

    public BitmapImage ImageImportFile { get; }

    public ImportFoodprintCommand ImportFoodprintCommand { get; } = new ImportFoodprintCommand();

    public BitmapImage ImageWater { get; }

    /// <summary>
    /// The simulator is taken from FarmSimulator.Instance once, when this view model is
    /// constructed.
    /// </summary>
    public SimulateFarmsCommand SimulationCommand { get; } = new SimulateFarmsCommand(FarmSimulator.Instance);

    public string ProductionSectionHeader
    {
      get { return "Production (site)"; }
    }

    /// <summary>
    /// Returns true in the WPF designer so the farm controls appear enabled at design time. It
    /// returns false when there is no current UMI context. Otherwise it returns true only if at
    /// least one visible building is selected and every selected building is a farm. No setter
    /// raises a change for this name; bindings reread it when a null-name notification fires.
    /// </summary>
    public bool AreFarmSettingsEnabled
    {
      get
      {
        if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
          return true;

        if (UmiContext.Current == null)
          return false;

        IUmiBuilding[] buildings = RhinoDoc.ActiveDoc.GetSelectedBuildings(UmiContext.Current.Buildings.Visible).ToArray();
        // Any() is needed because All() on an empty selection returns true, which would enable
        // farm settings with nothing selected.
        return buildings.Any() && buildings.All(b=> b.IsFarm());
      }
    }

    /// <summary>
    /// Inverse of AreFarmSettingsEnabled, offered so bindings can use either sense without a
    /// converter.
    /// </summary>
    public bool AreFarmSettingsDisabled
    {
      get { return !this.AreFarmSettingsEnabled; }
    }

    /// <summary>
    /// Each Available* property lists every value of its enum as choices for a selector.
    /// Enum.GetValues returns them in ascending order of underlying value.
    /// </summary>
    public IEnumerable<ResultTypeEnergy> AvailableResultTypeEnergys
    {
      get { return Enum.GetValues(typeof(ResultTypeEnergy)).Cast<ResultTypeEnergy>(); }
    }

    public IEnumerable<ResultTypeWater> AvailableResultTypeWaters
    {
      get { return Enum.GetValues(typeof(ResultTypeWater)).Cast<ResultTypeWater>(); }
    }

    public IEnumerable<ResultTypeCarbon> AvailableResultTypeCarbons
    {
      get { return Enum.GetValues(typeof(ResultTypeCarbon)).Cast<ResultTypeCarbon>(); }
    }

    public IEnumerable<ResultTypeCost> AvailableResultTypeCosts
    {
      get { return Enum.GetValues(typeof(ResultTypeCost)).Cast<ResultTypeCost>(); }
    }

    public IEnumerable<EnergyMetric> AvailableEnergyMetrics
    {
      get { return Enum.GetValues(typeof(EnergyMetric)).Cast<EnergyMetric>(); }
    }

    public IEnumerable<WaterUseView> AvailableWaterUseViews
    {
      get { return Enum.GetValues(typeof(WaterUseView)).Cast<WaterUseView>(); }
    }

    public IEnumerable<FarmAreaView> AvailableFarAreaViews
    {
      get { return Enum.GetValues(typeof(FarmAreaView)).Cast<FarmAreaView>(); }
    }

    public IEnumerable<FarmAreaPerCropView> AvailableFarAreaPerCropViews
    {
      get { return Enum.GetValues(typeof(FarmAreaPerCropView)).Cast<FarmAreaPerCropView>(); }
    }

    public IEnumerable<ProductionPerCropView> AvailableProductionPerCropViews
    {
      get { return Enum.GetValues(typeof(ProductionPerCropView)).Cast<ProductionPerCropView>(); }
    }

    public IEnumerable<CostMetric> AvailableCostMetrics
    {
      get { return Enum.GetValues(typeof(CostMetric)).Cast<CostMetric>(); }
    }

    public IEnumerable<CarbonMetric> AvailableCarbonMetrics
    {
      get { return Enum.GetValues(typeof(CarbonMetric)).Cast<CarbonMetric>(); }
    }

    /// <summary>
    /// The setter has no equality check. The null property name tells WPF that every property
    /// changed, so all computed totals rebind. It then rebuilds the eleven charts that read
    /// crop-group rows. The two per-crop charts are left alone because they read CropResults.
    /// </summary>
    public CropGroupResults[] CropGroupResults
    {
      get { return this.cropGroupResults; }
      set
      {
        this.cropGroupResults = value;
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        this.UpdateEnergyChart();
        this.UpdateEnergyChartNormalized();
        this.UpdateWaterChart();
        this.UpdateWaterChartNormalized();
        this.UpdateFoodDemandHorizontalChart();
        this.UpdateFoodExpenditureHorizontalChart();
        this.UpdateFarmAreaHorizontalChart();
        this.UpdateCostChart();
        this.UpdateCostChartNormalized();
        this.UpdateCarbonChart();
        this.UpdateCarbonChartNormalized();
      }
    }

    /// <summary>
    /// Rebuilds only the farm-area-per-crop and production-per-crop charts, which are the two that
    /// read these per-crop rows.
    /// </summary>
    public CropResults[] CropResults
    {
      get { return this.cropResults; }
      set
      {
        this.cropResults = value;
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        this.UpdateFarmAreaPerCropHorizontalChart();
        this.UpdateProductionPerCropHorizontalChart();
      }
    }

    /// <summary>
    /// A change rebuilds both energy charts, absolute and per kg. No notification is raised for the
    /// metric itself; the chart item setters raise their own.
    /// </summary>
    public EnergyMetric CurrentEnergyMetric
    {
      get { return this.currentEnergyMetric; }
      set
      {
        if (value != this.currentEnergyMetric)
        {
          this.currentEnergyMetric = value;
          this.UpdateEnergyChart();
          this.UpdateEnergyChartNormalized();
        }
      }
    }

    /// <summary>
    /// A change rebuilds both water charts.
    /// </summary>
    public WaterUseView CurrentWaterUseView
    {
      get { return this.currentWaterUseView; }
      set
      {
        if (value != this.currentWaterUseView)
        {
          this.currentWaterUseView = value;
          this.UpdateWaterChart();
          this.UpdateWaterChartNormalized();
        }
      }
    }

    /// <summary>
    /// A change rebuilds the absolute and per-kg cost charts.
    /// </summary>
    public CostMetric CurrentCostMetric
    {
      get { return this.currentCostMetric; }
      set
      {
        if (value != this.currentCostMetric)
        {
          this.currentCostMetric = value;
          this.UpdateCostChart();
          this.UpdateCostChartNormalized();
        }
      }
    }

    /// <summary>
    /// A change rebuilds the absolute and per-kg carbon charts.
    /// </summary>
    public CarbonMetric CurrentCarbonMetric
    {
      get { return this.currentCarbonMetric; }
      set
      {
        if (value != this.currentCarbonMetric)
        {
          this.currentCarbonMetric = value;
          this.UpdateCarbonChart();
          this.UpdateCarbonChartNormalized();
        }
      }
    }


    /// <summary>
    /// A change rebuilds only the farm area chart.
    /// </summary>
    public FarmAreaView CurrentFarmAreaView
    {
      get { return this.currentFarmAreaView; }
      set
      {
        if (value != this.currentFarmAreaView)
        {
          this.currentFarmAreaView = value;
          this.UpdateFarmAreaHorizontalChart();
        }
      }
    }

    public FarmAreaPerCropView CurrentFarmAreaPerCropView
    {
      get { return this.currentFarmAreaPerCropView; }
      set
      {
        if (value != this.currentFarmAreaPerCropView)
        {
          this.currentFarmAreaPerCropView = value;
          this.UpdateFarmAreaPerCropHorizontalChart();
        }
      }
    }

    public ProductionPerCropView CurrentProductionPerCropView
    {
      get { return this.currentProductionPerCropView; }
      set
      {
        if (value != this.currentProductionPerCropView)
        {
          this.currentProductionPerCropView = value;
          this.UpdateProductionPerCropHorizontalChart();
        }
      }
    }

    public FoodDemandView CurrentFoodDemandView
    {
      get { return this.currentFoodDemandView; }
      set
      {
        if (value != this.currentFoodDemandView)
        {
          this.currentFoodDemandView = value;
          this.UpdateFoodDemandHorizontalChart();
        }
      }
    }

    public FoodExpenditureView CurrentFoodExpenditureView
    {
      get { return this.currentFoodExpenditureView; }
      set
      {
        if (value != this.currentFoodExpenditureView)
        {
          this.currentFoodExpenditureView = value;
          this.UpdateFoodExpenditureHorizontalChart();
        }
      }
    }

    /// <summary>
    /// The check compares array references. The chart builders always produce a new array with
    /// ToArray, so every rebuild raises a notification even when the contents match.
    /// </summary>
    public BarChartItem[] EnergyChartItems
    {
      get { return this.energyChartItems; }
      set
      {
        if (value != this.energyChartItems)
        {
          this.energyChartItems = value;
          this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(EnergyChartItems)));
        }
      }
    }

    public BarChartItem[] CostChartItems
    {
      get { return this.costChartItems; }
      set
      {
        if (value != this.costChartItems)
        {
          this.costChartItems = value;
          this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CostChartItems)));
        }
      }
    }

    public BarChartItem[] CarbonChartItems
    {
      get { return this.carbonChartItems; }
      set
      {
        if (value != this.carbonChartItems)
        {
          this.carbonChartItems = value;
          this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CarbonChartItems)));
        }
      }
    }

    public BarChartItem[] EnergyChartItemsNormalized
    {
      get { return this.energyChartItemsNormalized; }
      set
      {
        if (value != this.energyChartItemsNormalized)
        {
          this.energyChartItemsNormalized = value;
          this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(EnergyChartItemsNormalized)));
        }
      }
    }

    public BarChartItem[] WaterChartItemsNormalized
    {
      get { return this.waterChartItemsNormalized; }
      set
      {
        if (value != this.waterChartItemsNormalized)
        {
          this.waterChartItemsNormalized = value;
          this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WaterChartItemsNormalized)));
        }
      }
    }

    public BarChartItem[] CostChartItemsNormalized
    {
      get { return this.costChartItemsNormalized; }
      set
      {
        if (value != this.costChartItemsNormalized)
        {
          this.costChartItemsNormalized = value;
          this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CostChartItemsNormalized)));
        }
      }
    }

    public BarChartItem[] CarbonChartItemsNormalized
    {
      get { return this.carbonChartItemsNormalized; }
      set
      {
        if (value != this.carbonChartItemsNormalized)
        {
          this.carbonChartItemsNormalized = value;
          this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CarbonChartItemsNormalized)));
        }
      }
    }

    public HorizontalBarChartItem[] FarmAreaHorizontalChartItems
    {
      get { return this.farmAreaHorizontalChartItems; }
      set
      {
        if (value != this.farmAreaHorizontalChartItems)
        {
          this.farmAreaHorizontalChartItems = value;
          this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FarmAreaHorizontalChartItems)));
        }
      }
    }

    public HorizontalBarChartItem[] FarmAreaPerCropHorizontalChartItems
    {
      get { return this.farmAreaPerCropHorizontalChartItems; }
      set
      {
        if (value != this.farmAreaPerCropHorizontalChartItems)
        {
          this.farmAreaPerCropHorizontalChartItems = value;
          this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FarmAreaPerCropHorizontalChartItems)));
        }
      }
    }

    public HorizontalBarChartItem[] ProductionPerCropHorizontalChartItems
    {
      get { return this.productionPerCropHorizontalChartItems; }
      set
      {
        if (value != this.productionPerCropHorizontalChartItems)
        {
          this.productionPerCropHorizontalChartItems = value;
          this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ProductionPerCropHorizontalChartItems)));
        }
      }
    }

    public HorizontalBarChartItem[] FoodDemandHorizontalChartItems
    {
      get { return this.foodDemandHorizontalChartItems; }
      set
      {
        if (value != this.foodDemandHorizontalChartItems)
        {
          this.foodDemandHorizontalChartItems = value;
          this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FoodDemandHorizontalChartItems)));
        }
      }
    }

    public HorizontalBarChartItem[] FoodExpenditureHorizontalChartItems
    {
      get { return this.foodExpenditureHorizontalChartItems; }
      set
      {
        if (value != this.foodExpenditureHorizontalChartItems)
        {
          this.foodExpenditureHorizontalChartItems = value;
          this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FoodExpenditureHorizontalChartItems)));
        }
      }
    }
    public HorizontalBarChartItem[] FoodExpenditureLargeHorizontalChartItems
    {
      get { return this.foodExpenditureLargeHorizontalChartItems; }
      set
      {
        if (value != this.foodExpenditureLargeHorizontalChartItems)
        {
          this.foodExpenditureLargeHorizontalChartItems = value;
          this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FoodExpenditureLargeHorizontalChartItems)));
        }
      }
    }

    /// <summary>
    /// A notification is raised only when the text actually differs, so repeated manager events
    /// carrying the same name stay quiet.
    /// </summary>
    public string FoodprintName
    {
      get { return this.foodprintName; }
      set
      {
        if (value != this.foodprintName)
        {
          this.foodprintName = value;
          this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FoodprintName)));
        }
      }
    }

    /// <summary>
    /// Also notifies VegetableNameColumnWidth, because that width is computed from this list.
    /// </summary>
    public IEnumerable<Vegetable> KnownVegetables
    {
      get { return this.knownVegetables; }
      set
      {
        this.knownVegetables = value;
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(KnownVegetables)));
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(VegetableNameColumnWidth)));
      }
    }

    /// <summary>
    /// Raw sum of SiteFoodExpenditure, whereas TotalSiteFoodExpenditure divides the same sum by
    /// 1000. For rows of 2500 and 1500, this gives 4000 and the other gives 4.
    /// </summary>
    public double SiteFoodExpenditure
    {
      get
      {
        return this.CropGroupResults.Sum(r => r.SiteFoodExpenditure);
      }
    }

    public double TotalSiteFoodExpenditure
    {
      get { return this.CropGroupResults.Sum(p => p.SiteFoodExpenditure) / 1000; }
    }

    /// <summary>
    /// Divided by 1000. TotalCostTotalDollar below is the same sum without that scaling.
    /// </summary>
    public double TotalCostTotal
    {
      get { return this.CropGroupResults.Sum(p => p.CostTotal) / 1000; }
    }

    public double SitePremium
    {
      get { return this.CropGroupResults.Sum(p => p.SitePremium) / 1000; }
    }

    public double TotalCostTotalDollar
    {
      get { return this.CropGroupResults.Sum(p => p.CostTotal); }
    }

    /// <summary>
    /// Carbon, water, evapotranspiration and energy totals are plain sums of the row values, with
    /// no rescaling.
    /// </summary>
    public double CarbonTotal
    {
      get { return this.CropGroupResults.Sum(p => p.CarbonTotal); }
    }

    public double WaterTotal
    {
      get { return this.CropGroupResults.Sum(p => p.WaterUseCubicMeter); }
    }

    public double EvapotranspirationCubicMeterYear
    {
      get { return this.CropGroupResults.Sum(p => p.EvapotranspirationCubicMeterYear); }
    }

    public double EnergyTotal
    {
      get { return this.CropGroupResults.Sum(p => p.EnergyTotalKWh); }
    }

    public double CarbonBaseline
    {
      get
      {
        return this.CropGroupResults.Sum(r => r.CarbonBaseline);
      }
    }

    public double TotalTargetFarmingArea
    {
      get { return this.CropGroupResults.Sum(p => p.TotalTargetFarmingArea); }
    }

    /// <summary>
    /// Despite the name, the result is the summed DemandKg divided by 1000, the same as
    /// TotalDemand. For example, 12,500 kg of demand gives 12.5.
    /// </summary>
    public double DemandKg
    {
      get
      {
        return this.CropGroupResults.Sum(r => r.DemandKg)/1000;
      }
    }

    public double TotalDemand
    {
      get { return this.CropGroupResults.Sum(r => r.DemandKg)/1000; }
    }

    /// <summary>
    /// Also divided by 1000. Rows producing 3000 kg and 1000 kg give 4.
    /// </summary>
    public double ProductionKg
    {
      get { return this.CropGroupResults.Sum(r => r.ProductionKg) /1000; }
    }

    /// <summary>
    /// Rounded to two decimals, so a summed 3.14159 is shown as 3.14.
    /// </summary>
    public double TotalJobs
    {
      get { return Math.Round(this.CropGroupResults.Sum(r => r.Jobs), 2); }
    }

    public double CarbonBalance
    {
      get { return this.CropGroupResults.Sum(r => r.CarbonBalance); }
    }

    /// <summary>
    /// Returns null when demand is zero, so the panel shows no ratio instead of dividing by zero.
    /// Both sides are divided by 1000, so the scaling cancels: 6 usable over 8 demanded gives 0.75.
    /// </summary>
    public double? TotalMetDemandRatio
    {
      get
      {
        if (this.TotalDemand == 0)
        {
          return null;
        }
        return this.TotalUsableProduction / this.TotalDemand;
      }
    }

    /// <summary>
    /// Returns null when the carbon baseline is zero. Otherwise it divides the carbon total by the
    /// baseline: 30 over 40 gives 0.75.
    /// </summary>
    public double? TotalCarbonRatio
    {
      get
      {
        if (this.CarbonBaseline == 0)
        {
          return null;
        }
        return this.CarbonTotal / this.CarbonBaseline;
      }
    }

    /// <summary>
    /// Scaled by 1000 to match TotalDemand, which is what allows TotalMetDemandRatio to divide the
    /// two directly.
    /// </summary>
    public double TotalUsableProduction
    {
      get { return this.CropGroupResults.Sum(r => r.ConsumedProductionKg)/1000; }
    }

    public double EmittedCarbon
    {
      get { return this.CropGroupResults.Sum(r => r.EmittedCarbon); }
    }

    public double VegetableMetRatio { get; }

    /// <summary>
    /// Gives six units of width per character of the longest vegetable name. A longest name of
    /// "Tomatoes" (8 characters) gives 48.
    /// </summary>
    public int VegetableNameColumnWidth
    {
      get
      {
        return this.KnownVegetables.Select(v=> v.Name).Max(name=> name.Length) * 6;
      }
    }

    public BarChartItem[] WaterChartItems
    {
      get { return this.waterChartItems; }
      set
      {
        if (value != this.waterChartItems)
        {
          this.waterChartItems = value;
          this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WaterChartItems)));
        }
      }
    }

    /// <summary>
    /// Created on first read and then reused. The command can always execute, and running it
    /// performs a full RunNewResults.
    /// </summary>
    public ICommand RefreshCommand
    {
      get
      {
        return this._command ?? (this._command = new RelayCommand(() =>
        {
          this.RunNewResults();
        }, () =>
        {
          return true;
        }));
      }
    }

    /// <summary>
    /// Sums MealOccupancy over the visible buildings, or returns 0 when there is no current
    /// context. It does not reflect the custom occupant count.
    /// </summary>
    public int People
    {
      get
      {
        UmiContext context = UmiContext.Current;

        return context?.Buildings.Visible.Sum(b => b.MealOccupancy()) ?? 0;

      }
    }

    /// <summary>
    /// This setter and the two below each raise the same three notifications, so the per-capita
    /// group always refreshes as a set, whichever value changed.
    /// </summary>
    public double TotalSiteFoodExpenditurePerCapita
    {
      get => this._totalSiteFoodExpenditurePerCapita;
      set
      {
        this._totalSiteFoodExpenditurePerCapita = value;
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DemandKgPerCapita)));
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PeopleAccounted)));
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TotalSiteFoodExpenditurePerCapita)));
      }
    }

    public double DemandKgPerCapita
    {
      get => this._demandPerCapita;
      set
      {
        this._demandPerCapita = value;
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DemandKgPerCapita)));
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PeopleAccounted)));
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TotalSiteFoodExpenditurePerCapita)));
      }
    }

    public int PeopleAccounted
    {
      get => this._peopleAccounted;
      set
      {
        this._peopleAccounted = value;
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DemandKgPerCapita)));
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PeopleAccounted)));
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TotalSiteFoodExpenditurePerCapita)));
      }
    }

    /// <summary>
    /// Plain auto-property with no change notification. A new value takes effect on the next
    /// RunNewResults, while the custom flag is on.
    /// </summary>
    public int CustomOccupantsNumber { get; set; } = 1;

    /// <summary>
    /// Raises a null-name notification, which refreshes every binding on the view model.
    /// </summary>
    public int IsCustomOccupants
    {
      get => this._isCustomOccupants;
      set
      {
        this._isCustomOccupants = value;
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
      }
    }

    /// <summary>
    /// Toggling the flag reruns the results at once. RunNewResults reads
    /// UmiContext.Current.ProjectSettings directly and queries the results cache, so this setter
    /// needs an active context and a connected cache.
    /// </summary>
    public bool IsCustomOccupants_bool
    {
      get => this._isCustomOccupants_bool;
      set
      {
        this._isCustomOccupants_bool = value;
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsCustomOccupants_bool)));
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DemandKg)));
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DemandKgPerCapita)));
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PeopleAccounted)));
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TotalSiteFoodExpenditurePerCapita)));
        this.RunNewResults();

      }
    }

    #endregion

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Recomputes results from the current project settings and the chosen occupant count, then
    /// updates the per-capita figures.
    /// </summary>
    public void RunNewResults()
    {
      RhinoApp.WriteLine("Running results...");
      double carbonCoefficient = UmiContext.Current.ProjectSettings.ElectricityCarbon;
      double costCoefficient = UmiContext.Current.ProjectSettings.ElectricityDollars;

      // Uses the summed meal occupancy of the visible buildings, unless the custom flag below
      // replaces it with the fixed CustomOccupantsNumber.
      int? occupantCount = UmiContext.Current?.Buildings.Visible.Sum(b => b.MealOccupancy());
      if (this._isCustomOccupants_bool)
      {
        occupantCount = this.CustomOccupantsNumber;
      }
      // Set before the results are stored, so the per-capita bindings refresh even when no results
      // are queried.
      this.PeopleAccounted = occupantCount ?? 0;
      if (occupantCount != null)
      {
        // Both result sets are sorted in descending order of their crop colour's ARGB integer.
        // This keeps crop groups and crops in a stable colour order across every chart.
        this.CropGroupResults = this.resultsCache.ByCropGroup(
            vegetables,
            occupantCount.Value,
            carbonCoefficient,
            costCoefficient)
          .OrderByDescending(results => results.CropColor.ToArgb())
          .ToArray();

        this.CropResults = this.resultsCache.ByCrop(
            vegetables,
            occupantCount.Value,
            carbonCoefficient,
            costCoefficient)
          .OrderByDescending(results => results.CropColor.ToArgb())
          .ToArray();
      }
      // From the results just computed. DemandKg is already divided by 1000, so multiplying back by 1000 gives a per-person figure
      // in the units CropGroupResults reports. For example, DemandKg 12.5 with 100 people
      // accounted gives 125.
      this.DemandKgPerCapita = (this.DemandKg / this.PeopleAccounted)*1000;
      // Same scaling as the demand line above. A TotalSiteFoodExpenditure of 4 (a raw 4000) with
      // 100 people accounted gives 40.
      this.TotalSiteFoodExpenditurePerCapita = (this.TotalSiteFoodExpenditure / this.PeopleAccounted) * 1000;
    }

    /// <summary>
    /// May be called only once; a second call throws. It subscribes to the cache's Updated event
    /// and does not rebuild any charts itself. Charts fill only after the next results are stored.
    /// </summary>
    public void ConnectResultsCache(ResultsCache cache)
    {
      if (this.resultsCache != null)
      {
        throw new InvalidOperationException("A results cache is already connected");
      }

      this.resultsCache = cache;
      this.resultsCache.Updated += this.ResultsCache_Updated;
    }

    /// <summary>
    /// Picks the row value that matches the selected energy metric. Any metric value not listed
    /// falls back to the total. The same selector feeds the label, so each bar and its text always
    /// agree.
    /// </summary>
    private void UpdateEnergyChart()
    {
      if (this.resultsCache == null)
      {
        return;
      }

      Func<CropGroupResults, double> value =
        this.CurrentEnergyMetric == EnergyMetric.Total ? (Func<CropGroupResults, double>)(e => e.EnergyTotalKWh) :
        this.CurrentEnergyMetric == EnergyMetric.Lighting ? (Func<CropGroupResults, double>)(e => e.EnergyLightingKWh) :
        this.CurrentEnergyMetric == EnergyMetric.Equipment ? (Func<CropGroupResults, double>)(e => e.EnergyEquipmentKWh) :
        this.CurrentEnergyMetric == EnergyMetric.Heating ? (Func<CropGroupResults, double>)(e => e.EnergyHeatingKWh) :
        this.CurrentEnergyMetric == EnergyMetric.Cooling ? (Func<CropGroupResults, double>)(e => e.EnergyCoolingKWh) : (Func<CropGroupResults, double>)(e => e.EnergyTotalKWh);

      // ToArray copies CropGroupResults before charting. The label format N2 shows two decimals
      // with group separators, so 1234.5 becomes "1,234.50 kWh" under an invariant-style culture.
      this.EnergyChartItems = this.CropGroupResults.ToArray().ChartBars(
          value,
          r => r.CropColor,
          r => $"{value(r):N2} kWh",
          tallestBarHeight: MaxBarHeight,
          barWidth: BarWidth,
          barSeparation: BarSeparation)
        .ToArray();
    }

    /// <summary>
    /// Per-kilogram version of the energy chart. It applies the same metric choice and fallback to
    /// the *PerKg fields.
    /// </summary>
    private void UpdateEnergyChartNormalized()
    {
      if (this.resultsCache == null)
      {
        return;
      }

      Func<CropGroupResults, double> value =
        this.CurrentEnergyMetric == EnergyMetric.Total ? (Func<CropGroupResults, double>)(e => e.EnergyTotalKWhPerKg) :
        this.CurrentEnergyMetric == EnergyMetric.Lighting ? (Func<CropGroupResults, double>)(e => e.EnergyLightingKWhPerKg) :
        this.CurrentEnergyMetric == EnergyMetric.Equipment ? (Func<CropGroupResults, double>)(e => e.EnergyEquipmentKWhPerKg) :
        this.CurrentEnergyMetric == EnergyMetric.Heating ? (Func<CropGroupResults, double>)(e => e.EnergyHeatingKWhPerKg) :
        this.CurrentEnergyMetric == EnergyMetric.Cooling ? (Func<CropGroupResults, double>)(e => e.EnergyCoolingKWhPerKg) : (Func<CropGroupResults, double>)(e => e.EnergyTotalKWhPerKg);

      this.EnergyChartItemsNormalized = this.CropGroupResults.ToArray().ChartBars(
          value,
          r => r.CropColor,
          r => $"{value(r):N2} kWh/kg",
          tallestBarHeight: MaxBarHeight,
          barWidth: BarWidth,
          barSeparation: BarSeparation)
        .ToArray();
    }

    /// <summary>
    /// Every WaterUseView value charts WaterUseL, in litres with two decimals.
    /// </summary>
    private void UpdateWaterChart()
    {
      if (this.resultsCache == null)
      {
        return;
      }

      Func<CropGroupResults, double> value =
        this.CurrentWaterUseView == WaterUseView.Total ? (Func<CropGroupResults, double>)(e => e.WaterUseL) : (Func<CropGroupResults, double>)(e => e.WaterUseL);

      this.WaterChartItems = this.CropGroupResults.ToArray().ChartBars(
          value,
          r => r.CropColor,
          r => $"{value(r):N2} L",
          tallestBarHeight: MaxBarHeight,
          barWidth: BarWidth,
          barSeparation: BarSeparation)
        .ToArray();
    }

    /// <summary>
    /// Per-kilogram water chart. It charts WaterUseLPerKg for every view value.
    /// </summary>
    private void UpdateWaterChartNormalized()
    {
      if (this.resultsCache == null)
      {
        return;
      }

      Func<CropGroupResults, double> value =
        this.CurrentWaterUseView == WaterUseView.Total ? (Func<CropGroupResults, double>)(e => e.WaterUseLPerKg) : (e => e.WaterUseLPerKg);

      this.WaterChartItemsNormalized = this.CropGroupResults.ToArray().ChartBars(
          value,
          r => r.CropColor,
          r => $"{value(r):N2} L/kg",
          tallestBarHeight: MaxBarHeight,
          barWidth: BarWidth,
          barSeparation: BarSeparation)
        .ToArray();
    }

    /// <summary>
    /// Maps the cost metric to total, energy, water or labour cost. Any other value falls back to
    /// the total.
    /// </summary>
    private void UpdateCostChart()
    {
      if (this.resultsCache == null)
      {
        return;
      }

      Func<CropGroupResults, double> value =
        this.CurrentCostMetric == CostMetric.Total ? (Func<CropGroupResults, double>)(e => e.CostTotal) :
        this.CurrentCostMetric == CostMetric.Energy ? (Func<CropGroupResults, double>)(e => e.CostEnergyUseKWh) :
        this.CurrentCostMetric == CostMetric.Water ? (Func<CropGroupResults, double>)(e => e.CostWaterUseL) :
        this.CurrentCostMetric == CostMetric.Labor ? (Func<CropGroupResults, double>)(e => e.CostLabor) : (Func<CropGroupResults, double>)(e => e.CostTotal);

      // N0 rounds to whole units, so a cost of 1234.6 is labelled "1,235 $".
      this.CostChartItems = this.CropGroupResults.ToArray().ChartBars(
          value,
          r => r.CropColor,
          r => $"{value(r):N0} $",
          tallestBarHeight: MaxBarHeight,
          barWidth: BarWidth,
          barSeparation: BarSeparation)
        .ToArray();
    }

    /// <summary>
    /// Per-kilogram cost chart. It keeps two decimals because the values per kilogram are small.
    /// </summary>
    private void UpdateCostChartNormalized()
    {
      if (this.resultsCache == null)
      {
        return;
      }

      Func<CropGroupResults, double> value =
        this.CurrentCostMetric == CostMetric.Total ? (Func<CropGroupResults, double>)(e => e.CostTotalPerKg) :
        this.CurrentCostMetric == CostMetric.Energy ? (Func<CropGroupResults, double>)(e => e.CostEnergyUsePerKg) :
        this.CurrentCostMetric == CostMetric.Water ? (Func<CropGroupResults, double>)(e => e.CostWaterUsePerKg) :
        this.CurrentCostMetric == CostMetric.Labor ? (Func<CropGroupResults, double>)(e => e.CostLaborPerKg) : (Func<CropGroupResults, double>)(e => e.CostTotalPerKg);

      this.CostChartItemsNormalized = this.CropGroupResults.ToArray().ChartBars(
          value,
          r => r.CropColor,
          r => $"{value(r):N2} $/kg",
          tallestBarHeight: MaxBarHeight,
          barWidth: BarWidth,
          barSeparation: BarSeparation)
        .ToArray();
    }

    /// <summary>
    /// Maps the carbon metric to total, energy or water carbon. Any other value falls back to the
    /// total.
    /// </summary>
    private void UpdateCarbonChart()
    {
      if (this.resultsCache == null)
      {
        return;
      }

      Func<CropGroupResults, double> value =
        this.CurrentCarbonMetric == CarbonMetric.Total ? (Func<CropGroupResults, double>)(e => e.CarbonTotal) :
        this.CurrentCarbonMetric == CarbonMetric.Energy ? (Func<CropGroupResults, double>)(e => e.CarbonEnergy) :
        this.CurrentCarbonMetric == CarbonMetric.Water ? (Func<CropGroupResults, double>)(e => e.CarbonWater) : (Func<CropGroupResults, double>)(e => e.CarbonTotal);

      this.CarbonChartItems = this.CropGroupResults.ToArray().ChartBars(
          value,
          r => r.CropColor,
          r => $"{value(r):N0} tCO2eq",
          tallestBarHeight: MaxBarHeight,
          barWidth: BarWidth,
          barSeparation: BarSeparation)
        .ToArray();
    }

    /// <summary>
    /// Per-kilogram carbon values are small, so N5 keeps five decimals: 0.000123 is labelled
    /// "0.00012 tCO2eq/kg".
    /// </summary>
    private void UpdateCarbonChartNormalized()
    {
      if (this.resultsCache == null)
      {
        return;
      }

      Func<CropGroupResults, double> value =
        this.CurrentCarbonMetric == CarbonMetric.Total ? (Func<CropGroupResults, double>)(e => e.CarbonTotalPerKg) :
        this.CurrentCarbonMetric == CarbonMetric.Energy ? (Func<CropGroupResults, double>)(e => e.CarbonEnergyPerKg) :
        this.CurrentCarbonMetric == CarbonMetric.Water ? (Func<CropGroupResults, double>)(e => e.CarbonWaterPerKg) : (Func<CropGroupResults, double>)(e => e.CarbonTotalPerKg);

      this.CarbonChartItemsNormalized = this.CropGroupResults.ToArray().ChartBars(
          value,
          r => r.CropColor,
          r => $"{value(r):N5} tCO2eq/kg",
          tallestBarHeight: MaxBarHeight,
          barWidth: BarWidth,
          barSeparation: BarSeparation)
        .ToArray();
    }

    /// <summary>
    /// Reads the backing field rather than the property, which returns the same value. Every view
    /// value charts TotalTargetFarmingArea.
    /// </summary>
    private void UpdateFarmAreaHorizontalChart()
    {
      if (this.resultsCache == null)
      {
        return;
      }

      Func<CropGroupResults, double> value =
        this.currentFarmAreaView == FarmAreaView.Total ? (Func<CropGroupResults, double>)(e => e.TotalTargetFarmingArea) : (Func<CropGroupResults, double>)(e => e.TotalTargetFarmingArea);

      // Horizontal charts use the horizontal height and width constants but share the vertical
      // chart's BarSeparation.
      this.FarmAreaHorizontalChartItems = this.CropGroupResults.ToArray().HorizontalChartBars(
          value,
          r => r.CropColor,
          r => $"{value(r):N0} m2 of farms",
          tallestBarHeight: MaxBarHeightHorizontal,
          barWidth: BarWidthHorizontal,
          barSeparation: BarSeparation)
        .ToArray();
    }

    /// <summary>
    /// Charts per-crop rows from CropResults. The vegetable name is prefixed to each label, as in
    /// "Lettuce: 1,200 m2".
    /// </summary>
    private void UpdateFarmAreaPerCropHorizontalChart()
    {
      if (this.resultsCache == null)
      {
        return;
      }

      Func<CropResults, double> value =
        this.CurrentFarmAreaPerCropView == FarmAreaPerCropView.Total ? (Func<CropResults, double>)(e => e.TargetFarmingArea) : (Func<CropResults, double>)(e => e.TargetFarmingArea);

      this.FarmAreaPerCropHorizontalChartItems = this.CropResults.ToArray().HorizontalChartBars(
          value,
          r => r.CropColor,
          r => $"{r.Vegetable.Name}: {value(r):N0} m2",
          tallestBarHeight: MaxBarHeightHorizontal,
          barWidth: BarWidthHorizontal,
          barSeparation: BarSeparation)
        .ToArray();
    }

    /// <summary>
    /// Per-crop production in kilograms, labelled with the vegetable name and rounded to whole
    /// kilograms.
    /// </summary>
    private void UpdateProductionPerCropHorizontalChart()
    {
      if (this.resultsCache == null)
      {
        return;
      }

      Func<CropResults, double> value =
        this.CurrentProductionPerCropView == ProductionPerCropView.Total ? (Func<CropResults, double>)(e => e.ProductionKg) : (Func<CropResults, double>)(e => e.ProductionKg);

      this.ProductionPerCropHorizontalChartItems = this.CropResults.ToArray().HorizontalChartBars(
          value,
          r => r.CropColor,
          r => $"{r.Vegetable.Name}: {value(r):N0} kg",
          tallestBarHeight: MaxBarHeightHorizontal,
          barWidth: BarWidthHorizontal,
          barSeparation: BarSeparation)
        .ToArray();
    }

    /// <summary>
    /// Converts demand from kilograms to tonnes for the bars and labels. 12,400 kg becomes "12
    /// t/year".
    /// </summary>
    private void UpdateFoodDemandHorizontalChart()
    {
      if (this.resultsCache == null)
      {
        return;
      }

      Func<CropGroupResults, double> value =
        this.CurrentFoodDemandView == FoodDemandView.Total ? (Func<CropGroupResults, double>)(e => e.DemandKg/1000) : (e => e.DemandKg/1000);

      this.FoodDemandHorizontalChartItems = this.CropGroupResults.ToArray().HorizontalChartBars(
          value,
          r => r.CropColor,
          r => $"{value(r):N0} t/year",
          tallestBarHeight: MaxBarHeightHorizontal,
          barWidth: BarWidthHorizontal,
          barSeparation: BarSeparation)
        .ToArray();
    }

    /// <summary>
    /// Every view value charts SiteFoodExpenditure unscaled, rounded to whole dollars per year.
    /// </summary>
    private void UpdateFoodExpenditureHorizontalChart()
    {
      if (this.resultsCache == null)
      {
        return;
      }

      Func<CropGroupResults, double> value =
        this.CurrentFoodExpenditureView == FoodExpenditureView.Site ? (Func<CropGroupResults, double>)(e => e.SiteFoodExpenditure) : (e => e.SiteFoodExpenditure);

      this.FoodExpenditureHorizontalChartItems = this.CropGroupResults.ToArray().HorizontalChartBars(
          value,
          r => r.CropColor,
          r => $"{value(r):N0} $/year",
          tallestBarHeight: MaxBarHeightHorizontal,
          barWidth: BarWidthHorizontal,
          barSeparation: BarSeparation)
        .ToArray();
    }

    /// <summary>
    /// Opens the embedded resource by its full manifest name. StreamSource must be assigned between
    /// BeginInit and EndInit for the BitmapImage to take it.
    /// </summary>
    private static BitmapImage LoadImage(
      string resourceName,
      Assembly assembly)
    {
      Stream stream = assembly.GetManifestResourceStream(resourceName);
      BitmapImage bitmap = new BitmapImage();
      bitmap.BeginInit();
      bitmap.StreamSource = stream;
      bitmap.EndInit();

      return bitmap;
    }

    /// <summary>
    /// Runs whenever the connected cache raises Updated. Unlike RunNewResults, it always uses the
    /// summed meal occupancy of the visible buildings, even when the custom flag is on. It leaves
    /// PeopleAccounted and the per-capita figures unchanged.
    /// </summary>
    private void ResultsCache_Updated(
      object sender,
      EventArgs e)
    {
      UmiContext context = UmiContext.Current;
      int? occupantCount = context?.Buildings.Visible.Sum(b => b.MealOccupancy());

      double carbonCoefficient = UmiContext.Current.ProjectSettings.ElectricityCarbon;
      double costCoefficient = UmiContext.Current.ProjectSettings.ElectricityDollars;
      if (occupantCount != null)
      {
        // Sorted the same way as in RunNewResults, so the chart order stays the same whichever
        // path stored the results.
        this.CropGroupResults = this.resultsCache.ByCropGroup(
            this.vegetables,
            occupantCount.Value,
            carbonCoefficient,
            costCoefficient)
          .OrderByDescending(results => results.CropColor.ToArgb())
          .ToArray();
      }

      this.CropResults = this.resultsCache.ByCrop(
          this.vegetables,
          occupantCount.Value,
          carbonCoefficient,
          costCoefficient)
        .OrderByDescending(results => results.CropColor.ToArgb())
        .ToArray();
    }

  }
}
