using System;
using System.Collections.Generic;
using System.ComponentModel;
using Teldevex.Heureka.DomainLayer.CarbonAndNitrogen;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ValueModel;
namespace Teldevex.Heureka.DomainLayer.HarvestedWoodProducts {
    /// <summary>
    /// This class handles Harvested Wood Products.
    /// One instance of the class is used for each period
    /// A new instance is created for each treatment unit and 5 year period
    /// 
    /// It is used by both the TreatmentUnit and the TreatmentUnitEngines. Instead of Strategy pattern like other
    /// modules
    /// </summary>
    [TreatmentUnitResult(true, Description = "Carbon in Harvested Wood Products", RequiresOtherResults = true)]
    public class HarvestedWoodProducts : ICloneable {
        /// <summary>
        /// The control table is read once, in the constructor, from the control category of the
        /// period being built; the flow fractions and half-lives used later come from it.
        /// </summary>
        private SoilModelControlTable _controlTable;
        /// <summary>
        /// Converts solid volume under bark to tonnes of dry matter; with the carbon fraction
        /// below, 1 m3 gives 0.42 * 0.5 = 0.21 tonnes C.
        /// </summary>
        private const double _m3fub2ts = 0.42;
        private const double _ts2C = 0.5;

        /// <summary>
        /// Yearly decay constants derived from half-lives, k = ln 2 / halflife; a half-life of 35
        /// years gives k of about 0.0198.
        /// </summary>
        private readonly double _kSW;
        private readonly double _kWBP;
        private readonly double _kWP; 

        /// <summary>
        /// Volumes, inflows, stocks and CO2 are held as totals for the whole unit; the public
        /// properties divide by this area to report per hectare.
        /// </summary>
        private double _area;
        private double _timber;
        private double _pulp;
        private double _inflowSW;
        private double _inflowWBP;
        private double _inflowWP;
        /// <summary>
        /// Stocks at the end of the period (year 5); the next period reads them as its start
        /// stocks, so they stay in whole-unit totals, not per hectare.
        /// </summary>
        protected double StockSawnWood;
        protected double StockWoodBasedProducts;
        protected double StockWoodPulp;

        /// <summary>
        /// Stocks at year 0, which is what the StockXX properties report.
        /// </summary>
        private double _stockSwYear0;
        private double _stockWbpYear0;
        private double _stockWpYear0;
        
        private double _totalCO2;

        /// <summary>
        /// Instansiate a new object of class HarvestedWoodProducts for one treatment unit
        /// 
        /// Calculations are based on volumes from current period (i.e. before the stand has grown 5 years). Calculate start stock 
        /// based on previous period
        /// 
        /// note that timber and pulp divided  by period length in the period [0-5]
        /// gives the value fore year 0
        /// </summary>
        /// <param name="treatmentUnit">the work horse handling the treatment unit</param>
        /// <param name="period"></param>
        /// <param name="results"></param>
        public HarvestedWoodProducts(TreatmentUnit treatmentUnit, int period, IList<Result> results) {
            // Each period reads its own control table, so half-lives and flow fractions can change
            // between periods.
            IControlCategory cc = treatmentUnit.GetTreatmentControlCategory(period);
            _controlTable = (SoilModelControlTable)cc.GetControlTable(typeof(SoilModelControlTable), true);

            StockWoodPulp = 0.0;
            StockSawnWood = 0.0;
            StockWoodBasedProducts = 0.0;
            _totalCO2 = 0.0;

            //Calculate the k-values for the exponential decay function
            _kSW = Math.Log(2) / _controlTable.HarvestedWoodProductsHalflifeSettings.HalflifeSawnWood;
            _kWBP = Math.Log(2) / _controlTable.HarvestedWoodProductsHalflifeSettings.HalflifeWoodBasedPanels;
            _kWP = Math.Log(2) / _controlTable.HarvestedWoodProductsHalflifeSettings.HalflifeWoodPulp;

            _area = treatmentUnit.Area;
            double timber = 0.0;
            double pulp = 0.0;

            // get the timber and pulp
            foreach( ValueData valueData in results[period].Treatment(typeof(ValueData))){
                if (valueData != null) {
                    timber += valueData.TimberVolumeTotal * _area;
                    pulp += valueData.PulpVolumeTotal * _area;
                }
            }
            _timber = timber;
            _pulp = pulp;

            // Period 0 has no predecessor, so all three start stocks are zero.
            if (period == 0) {
                calculateHWPAndCO2(timber, pulp, 0, 0, 0);
                return;
            }
            // get values from previous result
            Result pResult = treatmentUnit.GetResult(period - 1);
            if (pResult == null) {
                throw new HeurekaModelErrorException("No previous result!");
            }

            // get the Carbon reserves (in HWP) from previous result
            HarvestedWoodProducts hwp = (HarvestedWoodProducts)pResult.Treatment(GetType())[0];
            // Start stocks are the previous period's year-5 stocks, which chains the carbon pool
            // from period to period.
            calculateHWPAndCO2(timber, pulp, hwp.StockSawnWood, hwp.StockWoodBasedProducts, hwp.StockWoodPulp);
        }


        [Browsable(false), Description("Timber Volumes used by HWP calculations"), Unit("m3fub/ha"),
        DisplayName("Timber"), NumberOfDecimals(4)]
        public double Timber {
            get {
                // A zero area reports zero instead of dividing by zero; the same guard is used on
                // every per-hectare property below.
                if (_area != 0.0) {
                    return _timber / _area;
                } else return 0.0;
            }
        }
        [Browsable(false), Description("Pulp Volumes used by HWP calculations"), Unit("m3fub/ha"),
        DisplayName("Pulp"), NumberOfDecimals(4)]
        public double Pulp {
            get {
                if (_area != 0.0) {
                    return _pulp / _area;
                } else return 0.0;
            }
        }

        [Browsable(true), Description("Total stock from harvested wood products"), Unit("tonnes C/ha"),
        DisplayName("Stock Total"), NumberOfDecimals(4)]
        public double StockTotal {
            get { return StockSW + StockWBP + StockWP; }
        }


        [Browsable(true), Description("Stock Sawn Wood"), Unit("tonnes C/ha"),
        DisplayName("Stock Sawn Wood"), NumberOfDecimals(4)]
        public double StockSW {
            get {
                if (_area != 0.0)
                    return _stockSwYear0 / _area;
                else
                    return 0.0;
            }
        }

        [Browsable(true), Description("Stock Wood Based Panels"), Unit("tonnes C/ha"),
        DisplayName("Stock Wood Based Panels"), NumberOfDecimals(4)]
        public double StockWBP {
            get {
                if (_area != 0.0)
                    return _stockWbpYear0 / _area;
                else
                    return 0.0;
            }
        }
        [Browsable(true), Description("Stock Pulp"), Unit("tonnes C/ha"),
        DisplayName("Stock Pulp"), NumberOfDecimals(4)]
        public double StockWP {
            get {
                if (_area != 0.0)
                    return _stockWpYear0 / _area;
                else
                    return 0.0;
            }
        }
        [Browsable(true), Description("Inflow Sawn Wood"), Unit("tonnes C/ha"),
        DisplayName("Inflow Sawn Wood"), NumberOfDecimals(4)]
        public double InflowSW {
            get {
                if (_area != 0.0)
                    return _inflowSW / _area;
                else
                    return 0.0;
            }
        }
        [Browsable(true), Description("Inflow Wood Based Panels"), Unit("tonnes C/ha"),
        DisplayName("Inflow Wood Based Panels"), NumberOfDecimals(4)]
        public double InflowWBP {
            get {
                if (_area != 0.0)
                    return _inflowWBP / _area;
                else
                    return 0.0;
            }
        }
        [Browsable(true), Description("Inflow Pulp"), Unit("tonnes C/ha"),
        DisplayName("Inflow Pulp"), NumberOfDecimals(4)]
        public double InflowWP {
            get {
                if (_area != 0.0)
                    return _inflowWP / _area;
                else
                    return 0.0;
            }
        }
        [Browsable(true), Description("CO2 Emission"), Unit("tonnes CO2/ha"), DisplayName("CO2 Emission"), NumberOfDecimals(4)]
        public double TotalCO2
        {
            get
            {
                if (_area != 0.0)
                    return _totalCO2 / _area;
                else
                    return 0.0;
            } 
        }

        /// <summary>
        /// Clone the HWP object
        ///
        /// Create a memberwise clone (shallow copy), clone all reference types.
        /// 
        /// All the attributes in this class are value types so the memberwise clone works.
        /// </summary>
        /// <returns>the cloned object</returns>
        public Object Clone() {
            // A shallow copy is enough because every field is a value type except the control
            // table, which stays shared with the original.
            return this.MemberwiseClone();
        }

        /// <summary>
        /// calculates the Harvested Wood Products and the CO2 emissions caused by changes in HWP. 
        /// Basically four tasks are accomplished 
        /// 
        /// 1   The yearly increment of HWP is calculated from the wood harvested during the period; the increment
        ///     is redistributed on three categories of products 
        /// 2   Levels of stocks on HWP's are calculated from startstock, increment and halflives
        /// 3   CO2-emissions are calculated from stocks of HWP
        /// 4   The results are saved to the class fileds, accessible via properties. Stock fields represents year 0,
        ///     stocks on both year 0 and at the begining of the period are used to calculate the CO2
        /// 
        /// In theory we always have stock on HWP and always emit CO2, if biomass is harvested and HWP is in use. This means 
        /// the module will always calculate
        /// </summary>
        /// <param name="timber">Harvested timber volume</param>
        /// <param name="pulp">Harvested pulp volume</param>
        /// <param name="swstart">Stock of sawn wood at period start, year -5</param>
        /// <param name="wbpstart">Stock of wood based panels (WBP) at period start, year -5</param>
        /// <param name="wpstart">Stock of wood pulp at period start, year -5</param>
        protected void calculateHWPAndCO2(double timber, double pulp, double swstart, double wbpstart, double wpstart) {
            // assumptions 1: all cuttings in a period occurs at the same time (at year 0)

            // sum up increment harvested wood, both timber and pulp, 
            // convert to m3fub to tsdm (tons of dry matter)
            // to grams of C and to tonnes C : multiply by constants and divide by period length
            //
            // calc the increment of HWP emitted during the period, it will be distibuted amongst the products

            double timberinc = timber / 5 * _m3fub2ts * _ts2C;
            double pulpinc = pulp / 5 * _m3fub2ts * _ts2C;

            // fraction of sawn wood (FS) and panels incl paper (FP)
            double fs = _controlTable.HarvestedWoodProductsFlowSettings.FlowSawnWood;
            double fp = _controlTable.HarvestedWoodProductsFlowSettings.FlowWoodBasedPanels;
            double fw = _controlTable.HarvestedWoodProductsFlowSettings.FlowWoodPulp;

            // calc inflow sawn wood (first from timber), inflow wbp (from pulp + timber not sawn) 
            double swinflow = timberinc * fs;
            double wbpinflow = (pulpinc + timberinc - swinflow) * fp;
            double wpinflow = (pulpinc + timberinc - swinflow) * fw;

            // Save the stocks (increments) for the whole period
            _inflowSW = swinflow * 5;
            _inflowWBP = wbpinflow * 5;
            _inflowWP = wpinflow * 5;

            // calc the levels of storage in each category, return an array with the six levels
            // ie [5] is the level at the end of the last period
            double[] swstorage = calcYearlyStorageForProduct(swstart, swinflow, _kSW);
            double[] co2sw = calcYearlyCO2ForProduct(swstorage);

            double[] wbpstorage = calcYearlyStorageForProduct(wbpstart, wbpinflow, _kWBP);
            double[] co2wbp = calcYearlyCO2ForProduct(wbpstorage);

            double[] wpstorage = calcYearlyStorageForProduct(wpstart, wpinflow, _kWP);
            double[] co2wp = calcYearlyCO2ForProduct(wpstorage);

            // calculate how much the storage of HWP decreased (prev year - this year) each year 
            // and convert result CO2
            _totalCO2 = 0.0;
            for (int i = 0; i < 5; i++) {
                _totalCO2 += co2sw[i] + co2wbp[i] + co2wp[i];
            }

            // StockXXXX field is the level of storage at the end of the period
            // XXXXyear0 is the storage level year 0
            StockSawnWood = swstorage[5];
            StockWoodBasedProducts = wbpstorage[5];
            StockWoodPulp = wpstorage[5];

            _stockSwYear0 = swstorage[0];
            _stockWbpYear0 = wbpstorage[0];
            _stockWpYear0 = wpstorage[0];
        }


        /// <summary>
        /// Calculate the stock of one wood product category (e.g. carbon in storage) for a five year period.
        /// 
        /// carbon is reduced along a decay curve (using k)
        ///   input_HWP * (1-exp(-k)) / k  (fraction decaying in 5 year, or the same as integral summation)
        /// minus
        ///   decaying HWP stock
        ///   
        /// s[t=5] * (1-exp(-k)) / k
        /// minus
        ///   decaying HWP stock * exp(-k)
        /// 
        /// note t is 0 to end so t+5 = 6
        /// </summary>
        /// <param name="startStock">startStock carbon traveling with the stand</param>
        /// <param name="yearlyInflow">amount of harvested wood ts * 0.5 * 0.42 /5</param>
        /// <param name="k">Constant representing decay curve, calulted from halflife</param>
        /// <returns></returns>
        private static double[] calcYearlyStorageForProduct(double startStock, double yearlyInflow, double k) {
            // Each year's stock is last year's stock decayed by exp(-k), plus the year's inflow
            // integrated over the same decay, inflow * (1 - exp(-k)) / k. With k 0.02 and an
            // inflow of 1, the added amount is about 0.990.
            double[] stock = new double[6];  //yearly stock, t[0] is start value
            stock[0] = startStock;

            for (int i = 1; i <= 5; i++) {
                stock[i] = yearlyInflow * (1 - Math.Exp(-k)) / k + stock[i - 1] * Math.Exp(-k);
            }
            return stock;
        }


        /// <summary>
        /// Calculate the yearly emission of carbon for a 5 year period, store the values in the 
        /// array as t/ha/yr, CO2 emissions are negative
        /// </summary>
        /// <param name="stock">the levels (fotr each year) of carbon which are bound in HWP</param>
        /// <returns></returns>
        private static Double[] calcYearlyCO2ForProduct(double[] stock) {
            // carbon -> CO2 :  mu44
            double[] co2Array = new double[5];

            for (int i = 0; i < 5; i++) {
                // Carbon is converted to CO2 by the molar mass ratio 44/12. The minus sign makes a
                // falling stock a positive emission.
                co2Array[i] = (stock[i + 1] - stock[i]) * -3.6666666666666665; //-44 / 12
            }

            return co2Array;
        }

    }
}
