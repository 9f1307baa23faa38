/*
 * Service contract for listing stratifications and fetching one by its GUID.
 */
using System;
using System.Collections.Generic;
using Teldevex.Heureka.BaseLayer.Services;

namespace Teldevex.Heureka.DomainLayer.StratificationPackage
{
    public interface ISampleDesignService : IService
    {
        IList<Stratification> ListStratifications();

        Stratification GetStratification(Guid stratificationGUID);
    }
}
