/*
 * Caches building volumes keyed by object id, computing them off the UI thread. Add first marks
 * each id as pending with a null entry, then computes volumes on a worker task; Remove and Clear
 * drop entries under the same lock, so a volume that finishes after its id was removed is not
 * written back. A shared counter tracks overlapping Add and Remove calls.
 */
using Rhino.Geometry.Collections;
using Rhino.Runtime;
using Rhino;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.ObjectSettings;

namespace Umi.RhinoMaster;

public class ObjectVolumeStore
{
  public ConcurrentDictionary<Guid, double?> Volumes => volumes;

  /// <summary>
  /// Returns true only if the modification counter is zero after this call's own decrement, meaning
  /// no other Add or Remove was running at that moment.
  /// </summary>
  public async Task<bool> Add(IEnumerable<IUmiBuilding> buildings)
  {
    try
    {
      Interlocked.Increment(ref this.currentlyModifying);
      this.SetPending(buildings.Select(o => o.Id));
      await Task.Run(() => UpdateVolumes(buildings.ToArray()));
    }
    finally { Interlocked.Decrement(ref this.currentlyModifying); }

    return this.currentlyModifying == 0;
  }

  private void SetPending(IEnumerable<Guid> ids)
  {
    lock (this.updateLock)
    {
      foreach (var id in ids)
      {
        this.Volumes[id] = null;
      }
    }
  }

  private void UpdateVolumes(IEnumerable<IUmiBuilding> buildings)
  {
    foreach (var building in buildings) {
      // It's possible the object was deleted since it was last sent to the output conduit.
      if (this.Volumes.ContainsKey(building.Id)) {
        // Read outside the lock because the volume may be computed lazily and slowly; a null
        // result removes the entry instead of leaving it pending.
        double? newVolume = building.Volume; // try to acquire lazy evaluated volume

        lock (this.updateLock) {
          if (this.Volumes.ContainsKey(building.Id)) { // check for concurrent modification
            if (newVolume.HasValue) {
              this.Volumes[building.Id] = newVolume;
            }
            else {
              this.Volumes.TryRemove(building.Id, out _);
            }
          }
        }
      }
    }
  }

  public void Clear()
  {
    lock (this.updateLock)
    {
      this.Volumes.Clear();
    }
  }

  public void Remove(Guid id) => Remove(Enumerable.Repeat(id, 1));

  public void Remove(IEnumerable<Guid> ids)
  {
    if (ids.Any() is false) {
      return;
    }

    try {
      Interlocked.Increment(ref this.currentlyModifying);

      lock (this.updateLock) {
        foreach (var id in ids) {
          this.Volumes.TryRemove(id, out _);
        }
      }
    }
    finally {
      Interlocked.Decrement(ref this.currentlyModifying);
    }
  }

  private int                                          currentlyModifying;
  private readonly object                              updateLock  = new();
  private readonly ConcurrentDictionary<Guid, Double?> volumes     = new (concurrencyLevel: 2, capacity: 100);
}
