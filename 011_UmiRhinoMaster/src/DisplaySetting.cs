/*
 * Summarizes one nullable building setting across a selection of objects so a settings view can
 * show a single value, a conflict, or a default. Get compiles the property expression, reads the
 * setting for each selected id from the settings cache, compares every value against the first,
 * and classifies the result into a SettingCase. The setting's default value is carried along in
 * every case except a missing cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Umi.RhinoMaster.ViewModels;
using Umi.RhinoMaster.Viewer;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Energy;
using Umi.RhinoServices.ObjectSettings;

namespace Umi.RhinoMaster;

public class DisplaySetting<T> where T : struct, IEquatable<T>
{
  /// <summary>
  /// ConsistentConcrete means every selected object has the same non-null value; AllDefault means
  /// every one is null, whether unset or absent from the cache.
  /// </summary>
  public enum SettingCase
  {
    ConsistentConcrete,
    Inconsistent,
    AllDefault,
    NoSelection
  }

  public SettingCase    Case         { get; set; }
  public T?             CurrentValue { get; set; }
  // Default values are used to determine when it is necessary to update the tracker, while CurrentValues are used to
  // determine conflicts among multiple selections.
  public T?             DefaultValue { get; set; }

  internal static DisplaySetting<T> Get(IObjectSettingsCache<CommonBuildingSettings> settingsCache,
                                        Expression<Func<CommonBuildingSettings, T?>> prop,
                                        IEnumerable<Guid> objectIds)
  {
    if (settingsCache is null) {
      return new () { Case = SettingCase.NoSelection };
    }

    var defaultValue  = CommonBuildingSettings.GetDefaultValue(prop);
    var propertyFunc  = prop.Compile();

    if (UmiContext.Current is null || Enumerable.Any(objectIds) is false)
    {
      return new ()
      {
        Case         = SettingCase.NoSelection,
        DefaultValue = defaultValue
      };
    }

    // Example: values 3, 3, null give Inconsistent at the third id; values null, null give
    // AllDefault; an empty selection has already returned NoSelection above.
    var firstValue = GetSetting(settingsCache, propertyFunc, Enumerable.First(objectIds));

    foreach (var id in Enumerable.Skip(objectIds, 1)) {
      if (GetSetting(settingsCache, propertyFunc, id).Equals(firstValue) is false) {
        return new ()
        {
          Case         = SettingCase.Inconsistent,
          DefaultValue = defaultValue
        };
      }
    }

    return new ()
    {
      Case         = firstValue.HasValue ? SettingCase.ConsistentConcrete : SettingCase.AllDefault,
      CurrentValue = firstValue,
      DefaultValue = defaultValue
    };
  }

  private static T? GetSetting(IObjectSettingsCache<CommonBuildingSettings> settingsCache,
                               Func<CommonBuildingSettings, T?>             propertyFunc,
                               Guid                                         id)
  {
    if (UmiContext.Current is null)
    {
      throw new InvalidOperationException("UMI internal error: Settings cannot be gotten because no project is active.");
    }

    // An id missing from the cache counts as null, the same as an unset value.
    var singleSettings = settingsCache.TryGet(id);
    return singleSettings is null ? null : propertyFunc(singleSettings);
  }
}
