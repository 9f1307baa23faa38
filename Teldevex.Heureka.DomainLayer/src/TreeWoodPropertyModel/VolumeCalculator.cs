/*
 * Computes each section's volume as a cylinder whose diameter is the mean of the under-bark
 * diameters at its two ends, and stores it per section. It needs the diameter and length
 * properties set by GenerateTreeSections.
 */
using System;

namespace Teldevex.Heureka.DomainLayer.TreeWoodPropertyModel {
    public class VolumeCalculator : TreeWoodPropertyCalculatorBase {

        public override void Calculate(TreeWoodProperties treeWoodProperties) {
            for (int i = 0; i < treeWoodProperties.SectionCount; i++) {
                double volume = calculateVolume(treeWoodProperties, i);
                VolumeProperty volumeProperty = new VolumeProperty(volume);
                treeWoodProperties.SetProperty(volumeProperty, i);
            }
        }

        private double calculateVolume(TreeWoodProperties treeWoodProperties, int i) {
            DiameterUnderBarkProperty diameterUnderBarkProperty = (DiameterUnderBarkProperty)treeWoodProperties.GetProperty(typeof(DiameterUnderBarkProperty), i);
            SectionLengthProperty sectionLengthProperty = (SectionLengthProperty)treeWoodProperties.GetProperty(typeof(SectionLengthProperty), i);
            // Example: ends of 200 and 180 give a mean of 190, scaled to 19; with a length of 50
            // the volume is π/4 · 19² · 50 ≈ 14177.
            double diameter = 0.1 * ((double)diameterUnderBarkProperty.ValueAtLowerEnd + (double)diameterUnderBarkProperty.ValueAtUpperEnd) / 2.0;
            return Math.PI / 4.0 * diameter * diameter * (double)sectionLengthProperty.Value;
        }
    }
}
