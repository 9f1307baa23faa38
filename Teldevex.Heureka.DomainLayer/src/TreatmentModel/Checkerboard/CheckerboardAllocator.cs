/*
 * Splits a treatment unit into two half-area checkerboard units, decides when a final felling may
 * be applied to one of them, and merges the pair back into one unit whose treatments and
 * prediction units come from both halves. SplitTreatmentUnit links the halves to each other as
 * siblings and marks the second half as the child of the first; MergeTreatmentUnits clears that
 * linkage on the merged result. Before a run, VerifyForestDomainSettingsWithDialog checks the
 * per-category management settings of each forest domain and warns through a message box on the
 * first inconsistency it finds.
 */
using System;
using System.Windows.Forms;
using System.Linq;
using System.Collections.Generic;
using Z = Teldevex.Heureka.DomainLayer.Properties.Resources;

using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Checkerboard
{
    /// <summary>
    /// Static class that handles allocation of checkerboard management.
    /// </summary>
    public static class CheckerboardAllocator
    {
        /// <summary>
        /// Verifies that all management in a template/simulation either have checkerboard
        /// management on all generations or no generation at all. 
        /// Also verifies that if split, then all are split
        /// </summary>
        /// <param name="template">The template</param>
        /// <returns>True if all checkerboard management generations are OK, false otherwise</returns>
        public static bool VerifyForestDomainSettingsWithDialog(ForestDomainTemplate template, Func<IControlCategory, TreatmentManagement> getManagementFunc, Func<IControlCategory, bool> checkerBoardRemainSeparate)
        {
            // Only active, not excluded domains that hold at least one treatment unit are checked.
            var forestDomains = template.ForestDomains.Where(fd => fd.Active && !fd.Excluded && fd.TreatmentUnitCount > 0);
            foreach (var fd in forestDomains)
            {
                // The first two flags are reset for each control category connection, while the
                // split flags collect over every connection of the domain, so the split rule spans
                // the whole domain.
                var anyCheckerboardManagement = false;
                var allCheckerboardManagement = true;
                var anyCheckerBoardWithSplit = false;
                var allCheckerBoardAreSplit = true;
                // Updates the flags for one category: a checkerboard category sets the any-flag
                // and records whether it remains separate, and any other management clears the
                // all-flag.
                void checkCC(IControlCategory cc)
                {
                    var mgmt = getManagementFunc(cc);
                    if (mgmt == TreatmentManagement.Checkerboard)
                    {
                        anyCheckerboardManagement = true;
                        if (checkerBoardRemainSeparate(cc))
                        {
                            anyCheckerBoardWithSplit = true;
                        }
                        else
                        {
                            allCheckerBoardAreSplit = false;
                        }
                    }
                    else
                    {
                        allCheckerboardManagement = false;
                    }
                }
                foreach (var cconn in fd.ControlCategoryConnections)
                {
                    anyCheckerboardManagement = false;
                    allCheckerboardManagement = true;
                    checkCC(cconn.Generation1Category);
                    foreach (IControlCategory cc in cconn.Generation2Categories)
                    {
                        checkCC(cc);
                    }
                    // Mixed generations fail: generation 1 on checkerboard with one generation 2
                    // category on another management gives any=true and all=false; the first
                    // failing domain ends the check.
                    if (anyCheckerboardManagement && !allCheckerboardManagement)
                    {
                        MessageBox.Show(
                            string.Format(Z.CheckerboardAllocator_Checkerboard_management_all_generations,
                                fd.Name, cconn),
                            Application.ProductName,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                        return false;
                    }
                }
                // Fails when some checkerboard categories in the domain remain separate and others
                // do not; a domain without checkerboard keeps allCheckerBoardAreSplit true and
                // passes.
                if (anyCheckerBoardWithSplit && !allCheckerBoardAreSplit)
                {
                    MessageBox.Show(
                        string.Format(Z.CheckerboardAllocator_Same_split_setting,
                            fd.Name),
                        Application.ProductName,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Splits a treatment unit into two pieces. 
        /// </summary>
        /// <param name="tUnit">The TreatmentUnit to split</param>
        /// <param name="rename">flag for determining wether or not the treatment units should be
        /// given new names or not.</param>
        /// <returns>An TreatmentUnit array</returns>
        public static TreatmentUnit[] SplitTreatmentUnit(TreatmentUnit tUnit, bool rename)
        {
            // Each half is a clone with the given Guid and half of the area and adjusted area
            // factor, so an area of 4.0 gives two units of 2.0.
            TreatmentUnit split(TreatmentUnit t, Guid g)
            {
                var tu = t.CloneWithNewGuid(g);
                tu.Area = t.Area * 0.5;
                tu.AdjustedAreaFactor = t.AdjustedAreaFactor * 0.5;
                return tu;
            }

            var res = new TreatmentUnit[2];
            // The halves get the Guids that follow the source Guid by one and by two in
            // increment's byte order, so splitting the same unit again yields the same Guids.
            var guid = increment(tUnit.TreatmentUnitGuid);
            res[0] = split(tUnit, guid);
            guid = increment(guid);
            res[1] = split(tUnit, guid);

            // The halves point at each other; only the second is flagged as child and names the
            // first as its parent, while the first has no parent.
            res[0].CheckerboardSibling = res[1];
            res[0].CheckerboardChild = false;
            res[1].CheckerboardSibling = res[0];
            res[1].CheckerboardChild = true;
            if (rename)
            {
                res[0].Description += " CB Black";
                res[1].Description += " CB White";
            }
            res[0].ParentTreatmentUnitGuid = null;
            res[1].ParentTreatmentUnitGuid = res[0].TreatmentUnitGuid;
            return res;
        }

        /// <summary>
        /// Checks if one of the checkerboard children is suitable for a felling.
        /// </summary>
        public static bool CheckerboardFellingApplicable(TreatmentType treatment, int treatmentPeriod, double parentMeanHeightExclOverstorey, TreatmentUnit child, TreatmentModelControlTable tmct, TreatmentUnitEngine engine)
        {
            // Only the two final felling types can be applied; every other treatment gives false.
            switch (treatment)
            {
                case TreatmentType.FinalFelling:
                case TreatmentType.FinalFellingSeedTrees:
                    if (child.CurrentPeriod == treatmentPeriod)
                    {
                        return false; // already done
                    }
                    // Years between the treatment period and the child's current period; felling
                    // is forced once this reaches the configured maximum number of periods times
                    // 5, so 3 periods give 15 years.
                    var yearsElapased = child.GetYear(child.CurrentPeriod) - child.GetYear(treatmentPeriod);
                    var yearsElapasedParam = tmct.CheckerboardFellingMaxPeriods * 5d;
                    if (yearsElapased >= yearsElapasedParam)
                    {
                        return true; // forced felling
                    }
                    // Below the forced limit, the child must pass the engine's final felling test
                    // and the parent's mean height excluding overstorey must reach the configured
                    // checkerboard felling height.
                    if (!engine.IsFinalFellingApplicable(child, 0d, false))
                    {
                        return false; // further check won't be performed
                    }
                    return parentMeanHeightExclOverstorey >= tmct.CheckerboardFellingHeight;
            }

            return false;
        }

        /// <summary>
        /// Merges two TreatmentUnits.
        /// </summary>
        /// <param name="tUnits">TreatmentUnit array</param>
        /// <returns>A merged tUnit</returns>
        public static TreatmentUnit MergeTreatmentUnits(TreatmentUnit[] tUnits, int firstSplitTreatmentPeriod = 0)
        {
            // The unit with the lower current period is the base of the merge; on a tie, index 0
            // is used.
            var first = tUnits[1].CurrentPeriod < tUnits[0].CurrentPeriod ? 1 : 0;
            var tUnit1 = tUnits[first];
            var tUnit2 = tUnits[1 - first];
            // The merged unit takes the base unit's original treatment unit Guid and the summed
            // area and area factor, and loses the sibling and child links.
            var tUnitOut = tUnit1.CloneNoPredictionUnitsWithNewGuid(tUnit1.OriginalTreatmentUnitGuid);
            tUnitOut.Area = tUnit1.Area + tUnit2.Area;
            tUnitOut.AdjustedAreaFactor = tUnit1.AdjustedAreaFactor + tUnit2.AdjustedAreaFactor;
            tUnitOut.CheckerboardChild = false;
            tUnitOut.CheckerboardSibling = null;
            tUnitOut.MergedFromCheckerboard = true;
            tUnitOut.ParentTreatmentUnitGuid = null;
            tUnitOut.ManagementSystem = TreatmentManagement.Checkerboard;
            // Prediction units of both halves are cloned into the merged unit and every weight is
            // halved, so two prediction units of weight 1 each contribute 0.5.
            var pUnits1 = tUnit1.PredictionUnits.Clone(tUnitOut);
            var pUnits2 = tUnit2.PredictionUnits.Clone(tUnitOut);
            tUnitOut.PredictionUnits.AddRange(pUnits1);
            tUnitOut.PredictionUnits.AddRange(pUnits2);
            foreach (var pUnit in tUnitOut.PredictionUnits)
            {
                pUnit.AssignWeight(pUnit.Weight * 0.5);
            }

            // For each period from the first unit's after-proposals start up to the base unit's
            // current period, treatments of both halves get half their treated area (a missing
            // area becomes 0.5) and a color: 1 for those from tUnits[0], 2 for those from
            // tUnits[1].
            for (var i = tUnits[0].AfterProposalsStartPeriod; i < tUnit1.CurrentPeriod; i++)
            {
                foreach (var t in tUnitOut.Treatments[i])
                {
                    t.TreatedArea = t.TreatedArea.HasValue ? t.TreatedArea * 0.5 : 0.5;
                    t.CheckerboardColor = (CheckerboardColor)(first == 0 ? 1 : 2);
                }
                foreach (var t in tUnit2.Treatments[i])
                {
                    t.TreatedArea = t.TreatedArea.HasValue ? t.TreatedArea * 0.5 : 0.5;
                    // The second half's treatment objects are changed in place and appended after
                    // the base unit's treatments for the period.
                    tUnitOut.Treatments.Add(i, t);
                    t.CheckerboardColor = (CheckerboardColor)(first == 1 ? 1 : 2);
                }

                // Trees cloned from the second half refer to treatments by index, so their cut
                // index is shifted by the base unit's treatment count for that period; index 0
                // becomes 2 when the base unit has two treatments.
                foreach (var pu in pUnits2)
                {
                    foreach (var tree in pu.Trees)
                    {
                        var c = tree.IndexOfTreatmentThatCutStemsInPeriod(i);
                        if (c != null)
                        {
                            tree.SetIndexOfTreatmentThatCutStemsInPeriod(i, c + tUnit1.Treatments[i].Length);
                        }
                    }
                }
            }

            tUnitOut.GenerateResults();
            // After results are regenerated, a period is marked before/after different when either
            // half, within its own MaxPeriod, had a difference there.
            for (var i = 0; i < tUnitOut.MaxPeriod; i++)
            {
                if ((i < tUnits[0].MaxPeriod && !tUnits[0].GetResult(i).BeforeAndAfterSame) ||
                    (i < tUnits[1].MaxPeriod && !tUnits[1].GetResult(i).BeforeAndAfterSame))
                {
                    tUnitOut.GetResult(i).SetBeforeAndAfterDifferent();
                }
            }

            return tUnitOut;
        }

        /// <summary>
        /// Adds one to the Guid's bytes, visiting them in the listed order: a byte at 255 rolls to
        /// 0 and carries to the next one, and the first byte below 255 is raised and the Guid
        /// returned. If all sixteen bytes roll over, a Guid of zero bytes is returned.
        /// </summary>
        private static Guid increment(Guid guid)
        {
            var bytes = guid.ToByteArray();
            var order = new byte[] { 15, 14, 13, 12, 11, 10, 9, 8, 6, 7, 4, 5, 0, 1, 2, 3 };
            for (var i = 0; i < 16; i++)
            {
                if (bytes[order[i]] == 255)
                {
                    bytes[order[i]] = 0; // too large -> increment next
                }
                else
                {
                    bytes[order[i]]++; // ok -> stop looping
                    return new Guid(bytes);
                }
            }

            return new Guid(new byte[16]);
        }
    }
}
