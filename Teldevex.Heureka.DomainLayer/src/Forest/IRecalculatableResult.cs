/*
 * Cloneable result with dirty tracking by period and year, an update from results, and a Clean
 * call.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    public interface IRecalculatableResult : ICloneable
    {
        void SetDirty(int period, double year);
        bool IsDirty { get; }

        void Update(IList<Result> results);
        void Clean();
    }
}
