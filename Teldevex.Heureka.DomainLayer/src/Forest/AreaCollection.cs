/*
 * A list of areas with lookup by guid or description, recursive flattening of the subtree, and
 * element-wise cloning through each Area's ICloneable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer;

#pragma warning disable 1591

namespace Teldevex.Heureka.DomainLayer.Forest {
  public class AreaCollection : List<Area>, ICloneable {
    public bool ContainsId(Guid areaGuid) {
      return this.Any(a => a.AreaGuid == areaGuid);
    }

    /// <summary>
    /// Gives the first match, or null when none matches.
    /// </summary>
    public Area Find(string description) {
      return this.FirstOrDefault(a => a.Description == description);
    }

    /// <summary>
    /// Lists these areas first, then each one's descendants; reading it loads child areas down the
    /// whole tree.
    /// </summary>
    public AreaCollection AllAreas {
      get {
        AreaCollection allAreas = new AreaCollection();
        allAreas.AddRange(this);
        foreach (Area a in this) {
          allAreas.AddRange(a.Children.AllAreas);
        }
        return allAreas;
      }
    }

    public override string ToString() {
      return string.Join(", ", this);
    }

    #region ICloneable Members
    public object Clone() {
      AreaCollection clone = new AreaCollection();
      foreach (Area a in this) {
        clone.Add((Area)((ICloneable)a).Clone());
      }
      return clone;
    }
    #endregion
  }
}
