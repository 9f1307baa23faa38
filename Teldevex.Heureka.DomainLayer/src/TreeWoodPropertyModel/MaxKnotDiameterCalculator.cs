/*
 * Predicts the maximum knot diameter along a pine or spruce stem and stores it at both ends of
 * every section of a TreeWoodProperties. Calculate first derives the tree-level coefficients a1
 * and a3–a6 from tree, stand and site data and keeps them in fields. It then evaluates
 * calculateMaxKnotDiameter at each section boundary height, so that helper only gives valid
 * results after Calculate has set those fields for the same tree. The stem is split into three
 * height zones at a5 and a6, each with its own curve. The curves join so the value is continuous
 * at both boundaries and the slope is continuous at a6. diam20 supplies an estimated diameter that
 * enters a1.
 */
using System;
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.BaseLayer.HeurekaMath;

namespace Teldevex.Heureka.DomainLayer.TreeWoodPropertyModel {
    public class MaxKnotDiameterCalculator : TreeWoodPropertyCalculatorBase {
        /// <summary>
        /// Tree-dependent coefficients, overwritten on each Calculate call and read by
        /// calculateMaxKnotDiameter.
        /// </summary>
        double a1 = 0, a3 = 0, a4 = 0, a5 = 0, a6 = 0;
        /// <summary>
        /// Species-dependent constants keyed by pine and spruce only. Any other species would throw
        /// on lookup, which the guard in Calculate prevents.
        /// </summary>
        Dictionary<SpeciesGroupCode, double> a2 = new Dictionary<SpeciesGroupCode, double>();
        Dictionary<SpeciesGroupCode, double> a7 = new Dictionary<SpeciesGroupCode, double>();
        Dictionary<SpeciesGroupCode, double> a11 = new Dictionary<SpeciesGroupCode, double>();
        Dictionary<SpeciesGroupCode, double> a12 = new Dictionary<SpeciesGroupCode, double>();
        Dictionary<SpeciesGroupCode, double> a13 = new Dictionary<SpeciesGroupCode, double>();
        Dictionary<SpeciesGroupCode, double> a31 = new Dictionary<SpeciesGroupCode, double>();
        Dictionary<SpeciesGroupCode, double> a32 = new Dictionary<SpeciesGroupCode, double>();
        Dictionary<SpeciesGroupCode, double> a33 = new Dictionary<SpeciesGroupCode, double>();
        Dictionary<SpeciesGroupCode, double> a34 = new Dictionary<SpeciesGroupCode, double>();
        Dictionary<SpeciesGroupCode, double> a51 = new Dictionary<SpeciesGroupCode, double>();
        Dictionary<SpeciesGroupCode, double> a61 = new Dictionary<SpeciesGroupCode, double>();
        public MaxKnotDiameterCalculator() {
            initialize();
        }

        /// <summary>
        /// Fills the species tables and runs once per instance from the constructor. Calling it
        /// again would make Add throw on the duplicate keys.
        /// </summary>
        private void initialize() {
            a2.Add(SpeciesGroupCode.Pine, 0.244); a2.Add(SpeciesGroupCode.Spruce, 0.323);
            a11.Add(SpeciesGroupCode.Pine, 0.00941); a11.Add(SpeciesGroupCode.Spruce, 0.0182);
            a12.Add(SpeciesGroupCode.Pine, 4.56); a12.Add(SpeciesGroupCode.Spruce, 1.14);
            a13.Add(SpeciesGroupCode.Pine, 0.24); a13.Add(SpeciesGroupCode.Spruce, 0.0445);
            a31.Add(SpeciesGroupCode.Pine,-0.276); a31.Add(SpeciesGroupCode.Spruce,- 0.247);
            a32.Add(SpeciesGroupCode.Pine,- 0.0356); a32.Add(SpeciesGroupCode.Spruce,- 0.0051);
            a33.Add(SpeciesGroupCode.Pine, 0.276); a33.Add(SpeciesGroupCode.Spruce, 0.139);
            a34.Add(SpeciesGroupCode.Pine, 0.0102); a34.Add(SpeciesGroupCode.Spruce, 0.00193);
            a51.Add(SpeciesGroupCode.Pine, 0.181); a51.Add(SpeciesGroupCode.Spruce, 0.213);
            a61.Add(SpeciesGroupCode.Pine, 1.08); a61.Add(SpeciesGroupCode.Spruce, 0.942);
            a7.Add(SpeciesGroupCode.Pine, 0.2); a7.Add(SpeciesGroupCode.Spruce, 0.9);
        }

        public override void Calculate(TreeWoodProperties treeWoodProperties) {
            Tree tree = treeWoodProperties.Tree;
            SpeciesGroupCode speciesGroup = tree.SpeciesGroup;
            double height = tree.Height / 10f; //Cm to dm.
            double crownLength = treeWoodProperties.CrownLength;
            double d = tree.PredictionUnit.Trees.Before.MeanDiameterDG; //Cm. Diameter that the knot model is built upon.
            double siteIndex = tree.PredictionUnit.SiteData.TemperatureSum;
            double d20 = diam20(tree);
            // Besides other species, the guard rejects a non-positive stand mean diameter, which
            // would divide by zero in Dh, and a scaled height under 5, although the message names
            // only species.
            if ((speciesGroup != SpeciesGroupCode.Pine && speciesGroup != SpeciesGroupCode.Spruce) || d <= 0 || height < 5) {
                throw new System.ArgumentException("Max knot diameter can only be calculated for pine or spruce.");
            }
            // Clamping only affects these local values; diam20 still reads the unclamped
            // tree.Diameter.
            double age = HMath.MinMax(20, tree.AgeTotal, 160); //With these min and max values the equations will represent the model well.
            double diameter = HMath.MinMax(5, tree.Diameter, 50);
            // Relative size of the tree within its stand. For example, a diameter of 25 with a
            // stand mean of 20 gives 1.25.
            double Dh = diameter / d;
            // The variable named siteIndex holds the site's temperature sum, while a5 below uses
            // SiteData.SiteIndex.
            a1 = a11[speciesGroup] * siteIndex + a12[speciesGroup] * Dh + a13[speciesGroup] * d20; //a1 is species dependant.
            // a6 marks where the top zone begins. Lk = height − a6 equals a61 times the crown
            // length, so pine with a crown length of 40 gives Lk = 43.2.
            a6 = height - a61[speciesGroup] * crownLength; //a61 is species dependant.
            // Capping a5 at a6 − a7 keeps a6 − a5 at least a7 (0.2 for pine, 0.9 for spruce), so
            // the divisions by a6 − a5 never hit zero.
            a5 = Math.Min(a51[speciesGroup] * tree.PredictionUnit.SiteData.SiteIndex, a6 - a7[speciesGroup]); //a51 is species dependant.
            double Lk = height - a6;
            a3 = a31[speciesGroup] * diameter + a32[speciesGroup] * age + a33[speciesGroup] * crownLength + a34[speciesGroup] * diameter * crownLength; //Parameters are species dependant.
            // a4 is solved so the middle-zone curve and the top-zone curve have the same slope at
            // a6. Differentiating both at a6, equating them and solving for a4 gives exactly this
            // expression.
            a4 = (((a3 * Lk + a1 * a5 / (a2[speciesGroup] + a5)) / (a6 - a5)) + a3 / 2) / (Lk + Math.Pow(Lk, 2.0) / (a6 - a5));

            // One value is kept per boundary: SectionCount sections have SectionCount + 1
            // boundaries, since each section's lower end is the previous section's upper end.
            double[] maxKnotDiameters = new double[treeWoodProperties.SectionCount + 1];
            HeightFromGroundProperty heightFromGroundProperty = null;
            int i = 0;
            // Each section contributes its lower-end height. After the loop, the last section's
            // upper-end height closes the list.
            while (i < treeWoodProperties.SectionCount) {
                heightFromGroundProperty = (HeightFromGroundProperty)treeWoodProperties.GetProperty(typeof(HeightFromGroundProperty), i);
                maxKnotDiameters[i++] = calculateMaxKnotDiameter((double)heightFromGroundProperty.ValueAtLowerEnd, tree);
            }
            // Needs at least one section, since it reuses the last property read in the loop.
            maxKnotDiameters[i] = calculateMaxKnotDiameter((double)heightFromGroundProperty.ValueAtUpperEnd, tree);

            for (i = 0; i < treeWoodProperties.SectionCount; i++) {
                // Boundary i is the section's lower end and i + 1 its upper end, passed in the
                // constructor's upper-then-lower order.
                MaxKnotDiameterProperty maxKnotDiameterProperty =
                    new MaxKnotDiameterProperty(
                        maxKnotDiameters[i + 1],
                        maxKnotDiameters[i]);
                treeWoodProperties.SetProperty(maxKnotDiameterProperty, i);
            }
        }

        /// <summary>
        /// Picks one of three curves by height. Up to a5 it uses the rising curve a1·h/(a2 + h).
        /// From a6 upward it uses a quadratic in (h − height), which is zero at the tree top.
        /// Between them it takes the value reached at a5 plus a term that grows with the squared
        /// fraction of the way from a5 to a6. At h = a5 the middle formula equals the lower one,
        /// and at h = a6 it equals −a3·Lk + a4·Lk², the same as the top formula.
        /// </summary>
        private double calculateMaxKnotDiameter(double currentHeight, Tree tree) {
            currentHeight = currentHeight / 10.0; //Cm to dm.
            SpeciesGroupCode speciesGroup = tree.SpeciesGroup;
            double height = tree.Height / 10f; //Cm to dm.
            double Lk = height - a6;
            double mDk = 0;
            
            if (currentHeight <= a5) {
                mDk = (a1 * currentHeight) / (a2[speciesGroup] + currentHeight);
            }
            else if (currentHeight >= a6) {
                mDk = a3 * (currentHeight - height) + a4 * Math.Pow(currentHeight - height, 2);
            }
            else {
                mDk = (a1 * a5) / (a2[speciesGroup] + a5) + ((a3 * (-1) * Lk + a4 * Math.Pow(Lk, 2) - (a1 * a5) / (a2[speciesGroup] + a5)) * Math.Pow((currentHeight - a5) / (a6 - a5), 2));
            }
            return mDk;
        }

        /// <summary>
        /// Estimates a diameter from the tree's current diameter, site index, latitude and altitude
        /// through species-specific log-linear equations. Returns 0 for species other than pine and
        /// spruce, or for diameters under 5.
        /// </summary>
        private double diam20(Tree tree) {
            SpeciesGroupCode speciesGroup = tree.SpeciesGroup;
            if ((speciesGroup != SpeciesGroupCode.Pine && speciesGroup != SpeciesGroupCode.Spruce) || tree.Diameter < 5) {
                return 0;
            }
            double d10 = tree.Diameter;
            double d = d10 * 10; //This function is constructed with diameter in mm while diameter in Heureka is represented as cm.
            double lnd10 = Math.Log(d);
            // Age is held at 30, so for both pine and spruce the 20–60 branch is the one
            // evaluated.
            double age = 30;
            double lna = Math.Log(age);
            double l20 = 0;
            double lat = tree.PredictionUnit.SiteData.Latitude;
            double alt = tree.PredictionUnit.SiteData.Altitude;
            double x = tree.PredictionUnit.SiteData.SiteIndex;

            // Example for pine: a diameter of 20 gives d = 200, ln d ≈ 5.298 and ln age ≈ 3.401,
            // which enter the first pine equation together with the site index x.
            switch (speciesGroup) {
                case SpeciesGroupCode.Pine:
                    if (age >= 20 && age < 60) {
                        l20 = -2.4539 +
                            2.02644 * lnd10 -
                            0.23484 * lnd10 * lna -
                            0.011525 * x * lnd10 +
                            0.020703 * x * lna +
                            0.0001195 * alt +
                            0.0009976 * lat;
                        return 1.012 * Math.Exp(l20) * 0.1; //Return diameter in cm.
                    }
                    else if (age >= 60 && age <= 80) {
                        l20 = 9.6033 -
                            2.5927 * lna +
                            0.224508 * lnd10 * lna +
                            0.024471 * x +
                            0.0002656 * alt;
                        return 1.049 * Math.Exp(l20) * 0.1; //Return diameter in cm.
                    }
                    else if (age > 80) {
                        return (d10 / age) * 20;
                    }
                    break;
                case SpeciesGroupCode.Spruce:
                    if (age >= 20 && age < 60) {
                        l20 = -2.7001 -
                            0.16743 * age +
                            0.97298 * lnd10 + 
                            2.1572 * lna + 
                            0.001114 * Math.Pow(age, 2) - 
                            0.00000593 * age * d - 
                            0.0013417 * lat - 
                            0.00006935 * alt;
                        return 1.0157 * Math.Exp(l20) * 0.1; //Return diameter in cm.   
                    }
                    else if (age >= 60 && age <= 80) {
                        l20 = -0.6047 + 
                            1.631 * lnd10 - 
                            0.19333 * lnd10 * lna + 
                            0.0043195 * x * lna;
                        return 1.069 * Math.Exp(l20) * 0.1; //Return diameter in cm.
                    }
                    else if (age > 80) {
                        return (d10 / age) * 20;
                    }
                    break;
                default:
                    return (d10 / age) * 20;
            }
            return 1;
        }


    }
}
