/*
 * Converts breast-height diameter and height to a stump diameter as dbh / (1 + 0.28·ln((0.1·height
 * + 1)/2.3)). For example, dbh 20 and height 230 give about 12.07.
 */
using System;
using System.CodeDom;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    public class StumpDiameter
    {
        public static double GetStumpDiameter(double dbh, double height)
        {
            double b = 0.28; // Fixed coefficient
            double lnht = 0.1 * height; // height in meters
            double result = dbh / (1 + b * Math.Log((lnht + 1) / 2.3));

            return result;
        }

        private StumpDiameter() { }
    }
}
