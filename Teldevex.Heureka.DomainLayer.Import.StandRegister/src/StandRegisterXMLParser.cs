/*
 * Reads a forest plan XML file with XmlSerializer and turns each compartment into
 * semicolon-separated import lines plus detached stand layer and shape rows. CreateImportFormat
 * walks plan, parcels and compartments; for each compartment it gathers site and population
 * observations into dictionaries keyed by observation type, builds layer rows grouped by tree
 * layer type in createLayerRows, reads polygon rings in parseShapes, and formats one line per
 * layer (or one for a compartment without layers) in createCsvData. Typed observation lookups go
 * through assignObservation, which turns conversion failures into warnings instead of stopping the
 * import. Messages of all levels leave through the OnImporterError event, and a missing plan node
 * is reported and then thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Teldevex.Heureka.BaseLayer.GIS;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Forest.DB;
using Teldevex.Heureka.DomainLayer.GIS;
using Teldevex.Heureka.DomainLayer.Import.Xml;
using Teldevex.Heureka.DomainLayer.Import.Xml.SkosImport;

namespace Teldevex.Heureka.DomainLayer.Import.StandRegister
{
    /// <summary>
    /// Holds the target dataset, an optional coordinate converter and a lazily built Fsskos lookup;
    /// each call to CreateImportFormat creates new detached rows from the same dataset's tables.
    /// </summary>
    public class StandRegisterXMLParser
    {
        /// <summary>
        /// Supplies the StandObjectLayer and StandObjectShape tables whose NewRow methods build
        /// every layer and shape row; the rows are not added to these tables here.
        /// </summary>
        private dsForest _forestDb;
        private Fsskos _fsskos;
        /// <summary>
        /// Null unless the constructor got a DBInfo; while null, createCsvData keeps its fixed
        /// county code instead of looking one up.
        /// </summary>
        private CoordinateConverter _cc;

        /// <summary>
        /// Source handed to Fsskos the first time the Fsskos property is read.
        /// </summary>
        const string FsskosUrl = "http://files.example/FileRepository/Forestand/fsskos.xml";
        
        /// <summary>
        /// Carries every informational, warning and error message; with no subscriber the messages
        /// are dropped, and raising an Error does not by itself stop the import.
        /// </summary>
        public event EventHandler<XmlImportErrorEventArgs> OnImporterError;

        /// <summary>
        /// Both arguments are optional: without dsTarget a new empty dsForest supplies the row
        /// tables, and without db no county lookup is made.
        /// </summary>
        public StandRegisterXMLParser(dsForest dsTarget = null, BaseLayer.DbHandling.DBInfo db = null)
        {
            _forestDb = dsTarget ?? new dsForest();

            if (db != null)
            {
                _cc = new CoordinateConverter(db);
            }
        }
        
        /// <summary>
        /// Created on first use only, so a file whose codes are all plain enum values never builds
        /// the Fsskos lookup.
        /// </summary>
        private Fsskos Fsskos { get { return _fsskos ?? (_fsskos = new Fsskos(FsskosUrl)); } }

        /// <summary>
        /// Convenience overload that discards the layer and shape rows and returns only the CSV
        /// lines.
        /// </summary>
        public List<Tuple<Guid, string>> CreateImportFormat(string filepath)
        {
            IList<dsForest.StandObjectLayerRow> layerRows;
            IList<dsForest.StandObjectShapeRow> shapeRows;

            return CreateImportFormat(filepath, out layerRows, out shapeRows);
        }

        /// <summary>
        /// Returns one tuple per line: the header paired with Guid.Empty first, then each stand
        /// object guid with its line; layerRows and shapeRows get the matching detached rows,
        /// linked to those guids through StandObjectGuid.
        /// </summary>
        public List<Tuple<Guid, string>> CreateImportFormat(string filepath, 
            out IList<dsForest.StandObjectLayerRow> layerRows, out IList<dsForest.StandObjectShapeRow> shapeRows)
        {
            var import = new List<Tuple<Guid, string>>()
            {
                new Tuple<Guid, string>(Guid.Empty, StandRegisterFileCreator.CreateHeaderRow())     // row 0 is the header row
            };

            layerRows = new List<dsForest.StandObjectLayerRow>();
            var shapes = new List<dsForest.StandObjectShapeRow>();

            // Deserializes the whole file at once; a missing file or invalid XML throws out of
            // this method.
            var xmlroot = loadXml(filepath);

            // Reported through the event before it is thrown, so a subscriber sees the message
            // even though the call fails.
            if (xmlroot.plan == null)
            {
                var message = "No plan node found"; 
                onError(message);
                throw new Exception(message);
            }

            // Only the first inventory entry is read; a plan without one throws here.
            var inventory = xmlroot.plan.Place_Plan.inventory[0].Inventory;
            // The observation date is cut with Truncate(4); with no date the current year is used,
            // so the same file can give different lines in different years.
            var inventoryYear = inventory.observationDate != null ? inventory.observationDate.Truncate(4) : DateTime.Now.Year.ToString();
            
            foreach (var parcel in xmlroot.plan.Place_Plan.parcel)
            {
                foreach (var parcelCompartment in parcel.Place_Parcel.compartment)
                {
                    var compartment = parcelCompartment.Place_Compartment;

                    if (compartment == null)        // layer is null if it's not updated after a mark operation
                    {
                        continue;
                    }

                    // A later observation of the same type replaces an earlier one, so each
                    // observation type gives one value per compartment for site data and one per
                    // population for population data.
                    var siteData = getSiteObservationsDictionary(compartment);
                    // Lazy sequence; createLayerRows enumerates it once, building each
                    // population's dictionary as it goes.
                    var populationData = getPopulationObservationsDictionary(compartment);
                    
                    double? volume;
                    PopulationData compartmentData;
                    // volume gets the per-hectare sum over the compartment's counted populations,
                    // and compartmentData the last population that carried a species distribution,
                    // or null.
                    var layers = createLayerRows(compartment, populationData, siteData, out volume, out compartmentData);

                    // parse shape data

                    var landUse = default(Code_LandUseTrad?);

                    // The type test guards the null-conditional chain and also checks that
                    // CodeTrad holds this enum type, so landUse stays null in every other case.
                    if (compartment.characterising.LandUseSet?.landUse?.LandUse?.CodeTrad is Code_LandUseTrad)
                    {
                        landUse = (Code_LandUseTrad) compartment.characterising.LandUseSet.landUse.LandUse.CodeTrad;
                    }

                    // A compartment without layer rows still yields a line when it has a land use
                    // other than barr, so its area and site data still reach the import.
                    if (!layers.Any())
                    {
                        if (!landUse.HasValue || landUse == Code_LandUseTrad.barr)
                        {
                            onWarning("No valid layer rows found for compartment " + getPlaceDisplayString(compartment));
                            continue;
                        }

                        // A fresh guid, because with no layers there is no layer key to hang the
                        // shapes and the line on.
                        var compartmentGuid = Guid.NewGuid();

                        // The coordinate averages are discarded and east and north are passed as
                        // 0, so no county lookup happens for this line and the fixed county code
                        // stays.
                        var newShapes = parseShapes(compartment, compartmentGuid, out _, out _);
                        shapes.AddRange(newShapes);
                        
                        // Totals, mean age and volume are all 0, so createCsvData falls back to
                        // compartmentData for mean age and volume; an empty SpeciesCollection is
                        // passed instead of null, so the species columns are written from it
                        // rather than left blank.
                        var csv = createCsvData(compartment, siteData, xmlroot.plan.Place_Plan.placeName, parcel.Place_Parcel.placeName, inventoryYear, 0, 0, 
                            0, 0, 0, 0, landUse, compartmentData, new SpeciesCollection());

                        import.Add(new Tuple<Guid, string>(compartmentGuid, csv));
                    }
                    else
                    {
                        // createLayerRows keys layers by tree layer type, so a compartment has at
                        // most two layers, main and fully layered.
                        var layerMainGuid = layers.First().Key;

                        // Shapes attach only to this first layer's guid; a second layer of the
                        // same compartment gets its own line but no shape rows, while both share
                        // the averaged coordinates.
                        var newShapes = parseShapes(compartment, layerMainGuid, out var north, out var east);

                        shapes.AddRange(newShapes);

                        foreach (var layer in layers)
                        {
                            // Per-layer totals for the line; they restart for every layer.
                            var basalArea = 0.0;
                            var stems = 0.0;
                            var meanAgeWeight = 0.0;
                            var meanAgeWeightTotal = 0.0;

                            // Every row also goes to the caller's layerRows list, which thus holds
                            // the rows of all layers of all compartments in file order.
                            foreach (var row in layer.Value.Rows)
                            {
                                layerRows.Add(row);

                                basalArea += row.BasalArea;
                                stems += row.Stems;

                                // Mean age is weighted by basal area; example: rows aged 40 with
                                // 10 m2/ha and aged 80 with 30 m2/ha give (400 + 2400) / 40 = 70.
                                // Rows without an age add to neither the sum nor the weight.
                                if (!row.IsMeanAgeNull())
                                {
                                    meanAgeWeight += row.MeanAge * row.BasalArea;
                                    meanAgeWeightTotal += row.BasalArea;
                                }
                            }

                            // When no aged row has a basal area above 0 the weight stays 0 and so
                            // does meanAgeWeight, which makes createCsvData look for a mean age in
                            // compartmentData instead.
                            if (meanAgeWeightTotal > 0.0)
                            {
                                meanAgeWeight /= meanAgeWeightTotal;
                            }

                            // proportions is computed from this layer's own rows only.
                            SpeciesCollection proportions = calculateProportions(layer.Value.Rows);

                            // Falls back to the compartment-level species distribution only when
                            // every row of the layer has both a null basal area and null stems.
                            if (proportions == null)
                            {
                                proportions = calculateProportions(compartmentData);
                            }

                            // All layers get the same compartment-level site data, coordinates and
                            // volume; only basal area, stems, mean age and proportions differ
                            // between them.
                            var csv = createCsvData(compartment, siteData, xmlroot.plan.Place_Plan.placeName, parcel.Place_Parcel.placeName, inventoryYear,
                                east, north, basalArea, stems, meanAgeWeight, volume, landUse, compartmentData, proportions);

                            import.Add(new Tuple<Guid, string>(layer.Key, csv));
                        }
                    }
                }
            }

            // Shapes collected over all compartments are handed out once the loop has finished.
            shapeRows = shapes;

            return import;
        }

        /// <summary>
        /// Builds species-group proportions from a population's species distribution observation,
        /// trying area, then volume, then stems; returns null when there is no population data or
        /// no usable distribution.
        /// </summary>
        private SpeciesCollection calculateProportions(PopulationData compartmentdata)
        {
            if (compartmentdata == null)
            {
                return null;
            }

            SpeciesCollection collection = null;

            SpeciesAmountPropertyType[] proportions = null;

            // Each attempt returns true only when the observation exists and the lambda ran
            // without throwing, so the volume and stems versions are read only after the earlier
            // ones fail.
            if (!assignObservation<Observation_PopulationPropertyTypeObservation_PopulationObsP_SpeciesDistributionArea>
                (compartmentdata, o => proportions = o.result.SpeciesDistribution) 
                && !assignObservation<Observation_PopulationPropertyTypeObservation_PopulationObsP_SpeciesDistributionVolume>
                (compartmentdata, o => proportions = o.result.SpeciesDistribution))
            {
                assignObservation<Observation_PopulationPropertyTypeObservation_PopulationObsP_SpeciesDistributionStems>
                    (compartmentdata, o => proportions = o.result.SpeciesDistribution);
            }

            // proportions can still be null after a successful assignment when the observation's
            // SpeciesDistribution is null, and then the result is null as well.
            if (proportions != null)
            {
                collection = new SpeciesCollection();

                foreach (var p in proportions)
                {
                    // An amount listed for several species is split evenly; example: 60 for two
                    // species gives 30 to each. The sums are not normalized here, so they keep the
                    // scale of the observation's amounts.
                    var amount = p.SpeciesAmount.amount / p.SpeciesAmount.Species.Length;

                    foreach (var s in p.SpeciesAmount.Species.OfType<Code_Species>().ToArray())
                    {
                        // Species are mapped to their group code, so two species of one group add
                        // into the same entry.
                        var code = SpeciesCodeConverter.GetSpeciesGroupCode(SisEnumConverter.SpeciesCode(s));

                        collection[code] += (double)amount;
                    }
                }
            }

            return collection;
        }

        /// <summary>
        /// Proportions from the layer's own rows, weighted by basal area when any row has one,
        /// otherwise by stems.
        /// </summary>
        private SpeciesCollection calculateProportions(IList<dsForest.StandObjectLayerRow> layerRows)
        {
            // Basal area weighting is chosen as soon as any single row has a basal area; an empty
            // list counts as all null for both tests and ends in null.
            if (layerRows.All(r => r.IsBasalAreaNull()) == false)
            {
                var collection = new SpeciesCollection();

                foreach (var row in layerRows)
                {
                    collection[row.SpeciesGroupCode] += row.BasalArea;
                }

                // Rows of several species in one group add into one entry before Normalize is
                // applied to the whole collection.
                return collection.Normalize();
            }
            
            if (layerRows.All(r => r.IsStemsNull()) == false)
            {
                var collection = new SpeciesCollection();

                foreach (var row in layerRows)
                {
                    collection[row.SpeciesGroupCode] += row.Stems;
                }

                return collection.Normalize();
            }

            return null;
        }

        /// <summary>
        /// Label for messages: "name (placeId)" when both are set, only one of them when the other
        /// is missing or empty, and place.id when both are; example: name A12 and placeId 77 give
        /// "A12 (77)".
        /// </summary>
        private string getPlaceDisplayString(PlaceType place)
        {
            string placeInfo = place.placeName ?? string.Empty;
            
            if (string.IsNullOrEmpty(placeInfo))
            {
                placeInfo = place.placeId ?? string.Empty;
            }
            else if (!string.IsNullOrEmpty(place.placeId))
            {
                placeInfo += " (" + place.placeId + ")";
            }

            if (string.IsNullOrEmpty(placeInfo))
            {
                placeInfo = place.id;
            }

            return placeInfo;
        }

        /// <summary>
        /// Turns the compartment's polygon rings into detached shape rows that all carry
        /// mainLayerGuid, outer rings with Hole false and inner rings with Hole true, and returns
        /// the mean of all exterior-ring coordinate pairs as east and north.
        /// </summary>
        private IList<dsForest.StandObjectShapeRow> parseShapes(Place_CompartmentType compartment, Guid mainLayerGuid, out double northAvg, out double eastAvg)
        {
            int pointCount = 0;
            eastAvg = 0.0;
            northAvg = 0.0;

            // This early return and the one below leave both averages at 0 rather than NaN; 0 also
            // fails the positive-coordinate test in createCsvData.
            if (compartment.Surface == null)
            {
                return new dsForest.StandObjectShapeRow[0];
            }

            IList<dsForest.StandObjectShapeRow> shapes = new List<dsForest.StandObjectShapeRow>();

            IEnumerable<SurfacePropertyType> surfaceMembers = null;

            // A multi-surface contributes each of its members and a single surface itself; any
            // other geometry type gives no shapes.
            if (compartment.Surface is MultiSurfacePropertyType)
            {
                surfaceMembers = ((MultiSurfacePropertyType)compartment.Surface).MultiSurface.surfaceMember;
            }
            else if (compartment.Surface is SurfacePropertyType)
            {
                surfaceMembers = new[] {(SurfacePropertyType) compartment.Surface};
            }

            if (surfaceMembers == null)
            {
                return new dsForest.StandObjectShapeRow[0];
            }

            foreach (var surface in surfaceMembers)
            {
                // Members that are not polygons are skipped, and only the first text element of a
                // ring is read as its coordinate list.
                var poly = surface.Item as PolygonType;

                if (poly != null && poly.exterior != null && poly.exterior.Item != null && poly.exterior.Item.Item != null
                    && poly.exterior.Item.Item.Text.Length != 0)
                {
                    var row = _forestDb.StandObjectShape.NewStandObjectShapeRow();
                    row.StandObjectGuid = mainLayerGuid;
                    // The coordinate text is stored unchanged as the shape; the parsing below
                    // serves only the average.
                    row.Shape = poly.exterior.Item.Item.Text[0];
                    row.Hole = false;
                    shapes.Add(row);

                    // Coordinates are space separated and parsed with invariant culture, so
                    // decimals must use a period; a double space gives an empty token that
                    // double.Parse rejects, and that exception leaves CreateImportFormat.
                    var shapeArray =
                        poly.exterior.Item.Item.Text[0].Split(' ')
                            .Select(s => double.Parse(s, CultureInfo.InvariantCulture))
                            .ToArray();

                    // Coordinates are read as easting/northing pairs; an odd count makes
                    // shapeArray[i + 1] throw IndexOutOfRangeException. Example: "10 20 30 40"
                    // gives pointCount 2, eastAvg 20, northAvg 30 after the division.
                    for (int i = 0; i < shapeArray.Length; i += 2)
                    {
                        // pointCount runs over all exterior rings of all members, so the averages
                        // cover every polygon of the compartment, not only the first.
                        pointCount++;

                        eastAvg += shapeArray[i];
                        northAvg += shapeArray[i + 1];
                    }
                }

                // Holes are read even when the polygon's exterior was missing or empty, and they
                // never change the coordinate averages.
                if (poly != null && poly.interior != null)
                {
                    foreach (var inner in poly.interior)
                    {
                        // Interior rings without text are skipped without a message.
                        if (inner.Item.Item == null || inner.Item.Item.Text.Length == 0)
                        {
                            continue;
                        }

                        var row = _forestDb.StandObjectShape.NewStandObjectShapeRow();
                        row.StandObjectGuid = mainLayerGuid;
                        row.Shape = inner.Item.Item.Text[0];
                        row.Hole = true;
                        shapes.Add(row);
                    }
                }
            }

            // When no exterior ring was read, pointCount is 0 and both averages become NaN from
            // 0/0; a NaN coordinate then fails the east > 0 and north > 0 test in createCsvData, so
            // the county lookup is skipped.
            eastAvg /= pointCount;
            northAvg /= pointCount;

            return shapes;
        }

        /// <summary>
        /// Builds one semicolon-separated line with a column per StandRegisterImportFileFieldV3
        /// value, placed at that value's index; a column that is never assigned stays null and
        /// comes out empty.
        /// </summary>
        private string createCsvData(PlaceType place, Dictionary<Type, ObservationType> site,
            string arealevel2, string arealevel3, string inventoryYear,
            double east, double north, double basalAreaTotal, double stemsTotal, double meanAge, double? volume,
            Code_LandUseTrad? landUse,
            PopulationData compartmentData, 
            SpeciesCollection proportions)
        {
            // The array is as long as the enum has values, and each field's integer value is used
            // directly as its index.
            object[] data = new object[Enum.GetValues(typeof (StandRegisterImportFileFieldV3)).Length];

            data[(int) StandRegisterImportFileFieldV3.InventoryYear] = inventoryYear;
            data[(int) StandRegisterImportFileFieldV3.AreaLevel2] = arealevel2;
            data[(int) StandRegisterImportFileFieldV3.AreaLevel3] = arealevel3;
            // StandId prefers the place name and falls back to placeId.
            data[(int) StandRegisterImportFileFieldV3.StandId] = place.placeName ?? place.placeId;
            data[(int)StandRegisterImportFileFieldV3.CoordEast] = east;
            data[(int)StandRegisterImportFileFieldV3.CoordNorth] = north;

            // isZero is true when there is no land use or it is barr; it only decides whether
            // missing site index data is reported below.
            bool isZero = !landUse.HasValue || landUse.Value == Code_LandUseTrad.barr;

            // Altitude is converted to metres; a missing or unconvertible value gets 100 and a
            // warning, since assignObservation returns false in both cases.
            if (!assignObservation<Observation_SitePropertyTypeObservation_SiteObsS_Altitude>
                (site, o => data[(int) StandRegisterImportFileFieldV3.Altitude] = getQuantityValue(o, UoM.m)))
            {
                onWarning("No altitude for compartment " + getPlaceDisplayString(place) + ". Using 100m by default");
                data[(int)StandRegisterImportFileFieldV3.Altitude] = 100;
            }

            // A latitude in metres goes through GISHelpers.LatitudeFromSweref99TMCoordinate with a
            // fixed first argument, one in degrees is copied through getQuantityValue, and any
            // other unit leaves the column empty.
            if (site.TryGetValue(typeof (Observation_SitePropertyTypeObservation_SiteObsS_Latitude), out var obs))
            {
                var lat = (Observation_SitePropertyTypeObservation_SiteObsS_Latitude) obs;

                if (lat.result.uom == UoM.m)
                {
                    var val = decimal.ToDouble(lat.result.Value);
                    var res = GISHelpers.LatitudeFromSweref99TMCoordinate(560256, val);

                    data[(int) StandRegisterImportFileFieldV3.Latitude] = res;
                }
                if (lat.result.uom == UoM.deg)
                {
                    assignObservation<Observation_SitePropertyTypeObservation_SiteObsS_Latitude>
                        (site, o => data[(int)StandRegisterImportFileFieldV3.Latitude] = getQuantityValue(o, UoM.deg));   
                }
            }

            // Each remaining site field is optional: a missing observation leaves its column empty
            // and a failed conversion adds a warning through assignObservation.
            assignObservation<Observation_SitePropertyTypeObservation_SiteObsS_Climate>
                (site, o => data[(int) StandRegisterImportFileFieldV3.ClimateCode] = SisEnumConverter.ClimateCode(getEnumValue<Code_Climate>(o)));
            assignObservation<Observation_SitePropertyTypeObservation_SiteObsS_AnnualIncrement>
                (site, o => data[(int) StandRegisterImportFileFieldV3.CurrentAnnualIncrement] = getQuantityValue(o));
            assignObservation<Observation_SitePropertyTypeObservation_SiteObsS_SoilMoisture>
                (site, o => data[(int) StandRegisterImportFileFieldV3.SoilMoistureCode] = (int) SisEnumConverter.SoilMoisture(getEnumValue<Code_SoilMoisture>(o)));
            assignObservation<Observation_SitePropertyTypeObservation_SiteObsS_SoilDepth>
                (site, o => data[(int) StandRegisterImportFileFieldV3.SoilDepth] = (int) SisEnumConverter.SoilDepth(getEnumValue<Code_SoilDepth>(o)));
            assignObservation<Observation_SitePropertyTypeObservation_SiteObsS_CoastDistance>
                (site, o => data[(int) StandRegisterImportFileFieldV3.DistanceToCoast] = (int) getQuantityValue(o, UoM.m));
            assignObservation<Observation_SitePropertyTypeObservation_SiteObsS_MaturityClass>
                (site, o => data[(int) StandRegisterImportFileFieldV3.MaturityClass] = (int) SisEnumConverter.MaturityClass(getEnumValue<Code_MaturityClass>(o)));
            assignObservation<Observation_SitePropertyTypeObservation_SiteObsS_ManagementClass>
                (site, o => data[(int) StandRegisterImportFileFieldV3.ManagementClass] = (int) SisEnumConverter.ManagementClass(getComplexDataType<ManagementClassPropertyType, Code_ManagementClass>(o, mcpt => mcpt.ManagementClass.@class)));
            assignObservation<Observation_SitePropertyTypeObservation_SiteObsS_SurfaceStructure>
                (site, o => data[(int)StandRegisterImportFileFieldV3.Surface] = (int) SisEnumConverter.Surface(getEnumValue<Code_SurfaceStructure>(o)));
            assignObservation<Observation_SitePropertyTypeObservation_SiteObsS_Vegetation>
                (site, o => data[(int) StandRegisterImportFileFieldV3.VegetationTypeCode] = (int) SisEnumConverter.VegetationType(getEnumValue<Code_Vegetation>(o)));
            assignObservation<Observation_SitePropertyTypeObservation_SiteObsS_GroundLayer>
                (site, o => data[(int) StandRegisterImportFileFieldV3.GroundLayer] = (int) SisEnumConverter.GroundLayer(getEnumValue<Code_GroundLayer>(o)));
            assignObservation<Observation_SitePropertyTypeObservation_SiteObsS_SlopeDirection>
                (site, o => data[(int) StandRegisterImportFileFieldV3.SlopeDirection] = (int) SisEnumConverter.SlopeDirection(getEnumValue<Code_SlopeDirection>(o)));
            // The slope class is clamped to 1..5; example: 7 becomes 5 and 0 becomes 1.
            assignObservation<Observation_SitePropertyTypeObservation_SiteObsS_SlopeClass>
                (site, o => data[(int) StandRegisterImportFileFieldV3.SlopeType] = HMath.MinMax(1, (int) o.result, 5));

            // Compartment area in hectares seeds both total and productive area; the productive
            // one may be reduced by the nature conservation share below.
            var area = getQuantityValue(place.area, UoM.ha);
            data[(int)StandRegisterImportFileFieldV3.TotalArea] = area;           // Ytlig (ha)
            data[(int)StandRegisterImportFileFieldV3.ProductiveArea] = area; // Produktiv areal son enligt heureka inte är buffertzoner (ha)

            if (meanAge < double.Epsilon && compartmentData != null)
            {
                // compartment does not have the mean age. try to get it from the population

                assignObservation<Observation_PopulationPropertyTypeObservation_PopulationObsP_MeanAge>
                    (compartmentData, o => meanAge = getQuantityValue(o, UoM.year));
            }

            // A volume that is null or below double.Epsilon is replaced by compartmentData's
            // AreaStandVolume in m3 per ha when that observation exists.
            if (volume.GetValueOrDefault(0.0) < double.Epsilon && compartmentData != null)
            {
                // same for the volume

                assignObservation<Observation_PopulationPropertyTypeObservation_PopulationObsP_AreaStandVolume>
                    (compartmentData, o => volume = getQuantityValue(o, UoM.m3ha));
            }

            // Written only after the fallback above, so the population's mean age appears when the
            // layer rows gave none.
            data[(int) StandRegisterImportFileFieldV3.MeanAge] = meanAge;

            // Each known species key k goes to column 47 + k; when proportions is null the species
            // columns stay empty.
            if (proportions != null)
            {
                foreach (var key in SpeciesCollection.KeysWithoutUnknown)
                {
                    // Formatted with invariant culture, so the value already uses a period.
                    data[48 + (int) key-1] = proportions[key].ToString(CultureInfo.InvariantCulture);
                }
            }

            // DiameterType is always written as "0" here, whatever the DiameterType flags of the
            // layer rows are.
            data[(int) StandRegisterImportFileFieldV3.DiameterType] = "0";

            // keyhabitatshare is currently used to set the buffer zone

            double? bufferZoneValue = null;

            // The first factor holding nature values is used; with no factors the null-conditional
            // chain gives null and the buffer step is skipped.
            var natureValuesType = (Factors_NatureValuesType) place.factors?.FirstOrDefault(f => f.Item is Factors_NatureValuesType)?.Item;

            // Only a positive key habitat share counts; example: area 4.0 and share 0.5 write 0.5
            // as nature conservation area and 3.5 as productive area.
            if (natureValuesType?.consideration != null && natureValuesType.consideration.Consideration.keyHabitatShare > 0)
            {
                bufferZoneValue = decimal.ToDouble(natureValuesType.consideration.Consideration.keyHabitatShare);

                data[(int) StandRegisterImportFileFieldV3.NatureConservationArea] = bufferZoneValue;
                data[(int) StandRegisterImportFileFieldV3.ProductiveArea] = area - bufferZoneValue; // Produktiv areal son enligt heureka inte är buffertzoner (ha)
            }

            // site index

            var sis = false;
            SiteIndexSpecPropertyType sispec = null;

            // Only one site index kind is read, in the order SIS, SIH, SII, chosen by which
            // observation exists and not by whether it converts.
            if (site.ContainsKey(typeof(Observation_SitePropertyTypeObservation_SiteObsS_SIS)))
            {
                assignObservation<Observation_SitePropertyTypeObservation_SiteObsS_SIS>
                    (site, o => sispec = getPropertyValue<SiteIndexSpecPropertyType>(o, "spec"));

                // sis records whether the SIS column got a value; for SIH and SII the same value
                // fills both the SIH and the SIS column.
                sis |= assignObservation<Observation_SitePropertyTypeObservation_SiteObsS_SIS>
                    (site, o => data[(int) StandRegisterImportFileFieldV3.SIS] = getQuantityValue(o, UoM.m));
            }
            else if (site.ContainsKey(typeof(Observation_SitePropertyTypeObservation_SiteObsS_SIH)))
            {
                assignObservation<Observation_SitePropertyTypeObservation_SiteObsS_SIH>
                    (site, o => sispec = getPropertyValue<SiteIndexSpecPropertyType>(o, "spec"));

                assignObservation<Observation_SitePropertyTypeObservation_SiteObsS_SIH>
                    (site, o => data[(int) StandRegisterImportFileFieldV3.SIH] = getQuantityValue(o, UoM.m));

                sis |= assignObservation<Observation_SitePropertyTypeObservation_SiteObsS_SIH>
                    (site, o => data[(int) StandRegisterImportFileFieldV3.SIS] = getQuantityValue(o, UoM.m));
            }
            else if (site.ContainsKey(typeof(Observation_SitePropertyTypeObservation_SiteObsS_SII)))
            {
                assignObservation<Observation_SitePropertyTypeObservation_SiteObsS_SII>
                    (site, o => sispec = getPropertyValue<SiteIndexSpecPropertyType>(o, "spec"));

                assignObservation<Observation_SitePropertyTypeObservation_SiteObsS_SII>
                    (site, o => data[(int) StandRegisterImportFileFieldV3.SIH] = getQuantityValue(o, UoM.m));

                sis |= assignObservation<Observation_SitePropertyTypeObservation_SiteObsS_SII>
                    (site, o => data[(int) StandRegisterImportFileFieldV3.SIS] = getQuantityValue(o, UoM.m));
            }
            
            // The error is raised only when no SIS value was written and land use is missing or
            // barr; the line is still returned.
            if (!sis && isZero)
            {
                onError("No SIS found for compartment " + getPlaceDisplayString(place));
            }

            // The site index species comes from the spec property of whichever index kind was
            // read; its absence is warned about under the same land-use condition as the error
            // above.
            if (sispec == null)
            {
                if (isZero)
                {
                    onWarning("No site index species found for compartment " + getPlaceDisplayString(place));
                }
            }
            else
            {
                data[(int) StandRegisterImportFileFieldV3.SiteIndexSpecies] = sispec.SiteIndexSpec.Species;
            }

            data[(int) StandRegisterImportFileFieldV3.BasalArea] = basalAreaTotal;
            data[(int) StandRegisterImportFileFieldV3.Stems] = stemsTotal;
            // County code starts as the string "5" and is replaced below only when a lookup
            // returns a value.
            data[(int) StandRegisterImportFileFieldV3.CountyCode] = "5";

            // The lookup needs positive coordinates and a converter from the constructor; NaN or 0
            // averages from parseShapes fail this test.
            if (east > 0.0 && north > 0.0 && _cc != null)
            {
                var county = _cc.GetCountyCode(east, north);

                if (county != null)
                {
                    data[(int)StandRegisterImportFileFieldV3.CountyCode] = (int)county;
                }
            }

            // Volume stays empty when neither the layers nor compartmentData supplied one.
            if (volume != null)
            {
                data[(int) StandRegisterImportFileFieldV3.Volume] = (double) volume;
            }

            if (landUse.HasValue)
            {
                data[(int)StandRegisterImportFileFieldV3.LandUse] = (int) SisEnumConverter.LandUse(landUse.Value);
            }

            // Nulls become empty strings and every comma becomes a period, so a number formatted
            // as 12,5 by the current culture is written as 12.5; commas inside names are changed
            // the same way.
            return string.Join(";", data.Select(o => (o ?? string.Empty).ToString().Replace(",", ".")));
        }

        /// <summary>
        /// Turns each population into layer rows, one per species with a positive share, merges
        /// rows of the same layer type into one container, and finally keys each container by a new
        /// stand object guid.
        /// </summary>
        private IDictionary<Guid, LayerContainer> createLayerRows(Place_CompartmentType compartment, IEnumerable<PopulationData> populations, 
            Dictionary<Type, ObservationType> siteData, out double? volume, out PopulationData compartmentData)
        {
            compartmentData = null;
            // One counter for the whole compartment, so LayerNo keeps rising across populations
            // and layer types; example: a main layer with pine and spruce gets 0 and 1, and a
            // later fully layered row gets 2.
            var currentLayerNo = 0;

            // Area in hectares, used to turn absolute stem numbers and volumes into per-hectare
            // values.
            var area = getQuantityValue(compartment.area, UoM.ha);
			var layersByType = new Dictionary<TreeLayerTypeCode, LayerContainer>();
            Code_MaturityClass? maturityClassType = null;
            // A clear maturity class on the site marks every population of the compartment as an
            // empty species set.
            assignObservation<Observation_SitePropertyTypeObservation_SiteObsS_MaturityClass>
                (siteData, o => maturityClassType = getEnumValue<Code_MaturityClass>(o));

            double? totalVolume = null;

            foreach (var population in populations)
            {
                // Used only in messages; a population without a Population object is skipped
                // entirely by the test below.
                var populationId = population.Population == null ? string.Empty : population.Population.id;

                if (population.Population != null)
                {
                    TreeLayerTypeCode layerType;
                    Code_TreeLayer? treeLayer;

                    // A tree layer that cannot be parsed becomes null and falls to the default
                    // case, so it is warned about and skipped instead of stopping the import.
                    try
                    {
                        treeLayer = parseTreeLayerEnum(population.Population.TreeLayer);
                    }
                    catch
                    {
                        treeLayer = null;
                    }

                    switch (treeLayer)
                    {
                        case Code_TreeLayer.obs:
                        {
                            layerType = TreeLayerTypeCode.FullyLayered;
                            break;
                        }
                        // Dominant, intermediate and understorey populations all merge into one
                        // main layer; obs, the observation of the whole stand, becomes the fully layered one.
                        case Code_TreeLayer.dom:
                        case Code_TreeLayer.inter:
                        case Code_TreeLayer.und:
                        {
                            layerType = TreeLayerTypeCode.MainLayerOrOneLayer;
                            break;
                        }
                        default:
                        {
                            onWarning("Unsupported layer type " + population.Population.TreeLayer + " for population " + populationId);
                            continue;
                        }
                    }

                    // skip dead wood (but the "stamträd" might have "dead" category...)

                    if (population.Population.TreeCategory != null)
                    {
                        bool isDead = false;

                        // A population counts as dead wood if any of its categories is dead; a
                        // category of an unknown type throws, and that exception is not caught
                        // here.
                        foreach (var treecategory in (object[])population.Population.TreeCategory)
                        {
                            var category = parseTreeCategoryEnum(treecategory);

                            if (category == Code_TreeCategory.dead)
                            {
                                isDead = true;
                                break;
                            }
                        }

                        if (isDead)
                        {
                            onInformation("Skipping dead wood population " + populationId);
                            continue;
                        }                        
                    }

                    // parse population data

                    double? tempVolume = null;
                    double? meanHeight = null;
                    double? meanDiameter = null;
                    double? basalArea = null;
                    double? meanAge = null;
                    double? stems = null;

                    var rawDiameter = false;

                    // The first diameter kind present wins, in the order mean tree diameter, mean
                    // diameter, weighted diameter; only the weighted one sets rawDiameter, which
                    // goes into each row's DiameterType.
                    if (population.ContainsKey(typeof(Observation_PopulationPropertyTypeObservation_PopulationObsP_MeanTreeDiameter)))
                    {
                        assignObservation<Observation_PopulationPropertyTypeObservation_PopulationObsP_MeanTreeDiameter>
                            (population, o => meanDiameter = getQuantityValue(o, UoM.cm));
                    }
                    else if (population.ContainsKey(typeof(Observation_PopulationPropertyTypeObservation_PopulationObsP_MeanDiameter)))
                    {
                        assignObservation<Observation_PopulationPropertyTypeObservation_PopulationObsP_MeanDiameter>
                            (population, o => meanDiameter = getQuantityValue(o, UoM.cm));
                    }
                    else if (population.ContainsKey(typeof(Observation_PopulationPropertyTypeObservation_PopulationObsP_WeightedDiameter)))
                    {
                        // custom tag

                        assignObservation<Observation_PopulationPropertyTypeObservation_PopulationObsP_WeightedDiameter>
                            (population, o => meanDiameter = getQuantityValue(o, UoM.cm));
                        rawDiameter = true;
                    }

                    // Mean height is converted to centimetres, like the diameter.
                    assignObservation<Observation_PopulationPropertyTypeObservation_PopulationObsP_MeanHeight>
                        (population, o => meanHeight = getQuantityValue(o, UoM.cm));
                    // The unit is read from the result before converting; example: 0.0025 m2/m2
                    // gives 25 m2/ha, and any unit other than m2/ha or m2/m2 leaves basalArea
                    // null.
                    assignObservation<Observation_PopulationPropertyTypeObservation_PopulationObsP_StandBasalArea>
                        (population, o =>
                        {
                            var quantity = getPropertyValue<Quantity>(o, "result");

                            if (quantity.uom == UoM.m2ha) 
                            {
                                basalArea = getQuantityValue(o, UoM.m2ha);
                            }
                            else if (quantity.uom == UoM.m2m2)
                            {
                                // m2 per m2 times the 10000 m2 of a hectare gives m2 per ha.
                                basalArea = getQuantityValue(o, UoM.m2m2) * 10000;
                            }
                        });

                    assignObservation<Observation_PopulationPropertyTypeObservation_PopulationObsP_MeanAge>
                        (population, o => meanAge = getQuantityValue(o, UoM.year));
                    // The per-hectare stem number is preferred; the absolute number is read only
                    // when it is missing.
                    assignObservation<Observation_PopulationPropertyTypeObservation_PopulationObsP_AreaStemNumber>
                        (population, o => stems = getQuantityValue(o, UoM.stemNumberPerHa));
                    assignObservation<Observation_PopulationPropertyTypeObservation_PopulationObsP_AreaStandVolume>
                        (population, o => tempVolume = getQuantityValue(o, UoM.m3ha));

                    // stems can sometimes be absolute. In such cases, convert to per hectare

                    if (stems == null)
                    {
                        assignObservation<Observation_PopulationPropertyTypeObservation_PopulationObsP_AbsoluteStemNumber>
                            (population, o => stems = getQuantityValue(o, UoM.stemNumberPerHa));

                        if (stems != null)
                        {
                            // Example: 500 stems on a 2.5 ha compartment give 200 stems per ha.
                            stems = stems / area;
                        }
                    }

                    if (meanAge == null)
                    {
                        // Area-weighted age is used only when no mean age was given.
                        assignObservation<Observation_PopulationPropertyTypeObservation_PopulationObsP_AreaWeightedAge>
                            (population, o => meanAge = getQuantityValue(o, UoM.year));                        
                    }

                    // volume can sometimes be absolute. In such cases, convert to per hectare

                    if (tempVolume == null)
                    {
                        assignObservation<Observation_PopulationPropertyTypeObservation_PopulationObsP_AbsoluteStandVolume>
                            (population, o => tempVolume = getQuantityValue(o, UoM.m3fub));

                        if (tempVolume != null)
                        {
                            // Example: 300 m3fub on 2.5 ha gives 120 per ha.
                            tempVolume = tempVolume / area;
                        }
                    }

                    // The sum is taken before the checks below, so it includes populations that
                    // later give no rows, such as those with a species distribution or those
                    // dropped for missing stems; dead-wood and unsupported-layer populations are
                    // already excluded.
                    if (tempVolume != null)
                    {
                        // totalVolume stays null until some population supplies a volume, so the
                        // caller can tell no volume from a volume of 0.
                        if (totalVolume == null)
                        {
                            totalVolume = 0.0;
                        }

                        totalVolume += (double)tempVolume;
                    }

                    var species = new SpeciesDict();

                    SpeciesDistributionPropertyType distributionVolume = null;
                    SpeciesDistributionPropertyType distributionStems = null;
                    SpeciesDistributionPropertyType distributionArea = null;

                    assignObservation<Observation_PopulationPropertyTypeObservation_PopulationObsP_SpeciesDistributionVolume>
                        (population, o => distributionVolume = getPropertyValue<SpeciesDistributionPropertyType>(o, "result"));
                    assignObservation<Observation_PopulationPropertyTypeObservation_PopulationObsP_SpeciesDistributionStems>
                        (population, o => distributionStems = getPropertyValue<SpeciesDistributionPropertyType>(o, "result"));
                    assignObservation<Observation_PopulationPropertyTypeObservation_PopulationObsP_SpeciesDistributionArea>
                        (population, o => distributionArea = getPropertyValue<SpeciesDistributionPropertyType>(o, "result"));

                    // Any species distribution observation makes the population the compartment
                    // data and gives no rows for it; when several populations have one, the last
                    // one read wins.
                    var useSpeciesDistribution = distributionVolume != null || distributionStems != null || distributionArea != null;

                    if (useSpeciesDistribution)
                    {
                        compartmentData = population;
                    }
                    else
                    {
                        // there's nothing here. Only the main layer gets an empty row, there might be something in the main compartment though

                        var useEmptySpeciesSet = meanAge != null && meanAge < double.Epsilon 
                            || stems != null && stems < double.Epsilon
                            || tempVolume != null && tempVolume < double.Epsilon
                            || maturityClassType.HasValue && maturityClassType.Value == Code_MaturityClass.clear;

                        // With an empty species set only a fully layered population goes on, to
                        // get one placeholder row; every other layer type is skipped.
                        if (useEmptySpeciesSet && layerType != TreeLayerTypeCode.FullyLayered)
                        {
                            continue;
                        }

                        // no distribution data. a few can be missing if population is the same, but not all

						if (distributionArea != null)
						{
                            foreach (var amount in distributionArea.SpeciesDistribution)
                            {
                                foreach (var s in parseTreeSpeciesEnum(amount.SpeciesAmount.Species))
                                {
                                    var code = SisEnumConverter.SpeciesCode(s);

                                    if (!species.ContainsKey(code))
                                    {
                                        species[code] = 0.0;
                                    }

                                    species[code] += decimal.ToSingle(amount.SpeciesAmount.amount);
                                }
                            }
                        }
                        else if (distributionStems != null)
                        {
                            foreach (var amount in distributionStems.SpeciesDistribution)
                            {
                                foreach (var s in parseTreeSpeciesEnum(amount.SpeciesAmount.Species))
                                {
                                    var code = SisEnumConverter.SpeciesCode(s);

                                    if (!species.ContainsKey(code))
                                    {
                                        species[code] = 0.0;
                                    }

                                    species[code] += decimal.ToSingle(amount.SpeciesAmount.amount);
                                }
                            }
                        }
                        else if (distributionVolume != null)
                        {
                            foreach (var amount in distributionVolume.SpeciesDistribution)
                            {
                                foreach (var s in parseTreeSpeciesEnum(amount.SpeciesAmount.Species))
                                {
                                    var code = SisEnumConverter.SpeciesCode(s);

                                    if (!species.ContainsKey(code))
                                    {
                                        species[code] = 0.0;
                                    }

                                    species[code] += decimal.ToSingle(amount.SpeciesAmount.amount);
                                }
                            }
                        }
                        else if (population.Population != null && population.Population.TreeSpecies != null)
                        {
                            // With only a list of tree species and no amounts, each species gets
                            // the same weight of 1.0 before normalizing; example: pine and birch
                            // both get 1.0.
                            foreach (var s in parseTreeSpeciesEnum(population.Population.TreeSpecies))
                            {
                                var code = SisEnumConverter.SpeciesCode(s);

                                if (!species.ContainsKey(code))
                                {
                                    species[code] = 0.0;
                                }

                                species[code] = 1.0;
                            }
                        }
                        else if (!useEmptySpeciesSet)
                        {
                            onWarning("No species set for population " + populationId);
                            continue;
                        }

                        // Fills in one missing value out of stems, basal area and diameter from
                        // the other two; with two or three missing nothing changes.
                        if (stems == null || basalArea == null || meanDiameter == null)
                        {
                            calculateAdditionalData(ref stems, ref basalArea, ref meanDiameter);
                        }

                        // Only populations with real species data must have all three values; each
                        // missing one gives a warning and drops the population.
                        if (!useEmptySpeciesSet && !useSpeciesDistribution)
                        {
                            // when using an empty speciesset, extra data is not necessary

                            if (stems == null)
                            {
                                onWarning("No stems for population " + populationId);
                                continue;
                            }

                            if (basalArea == null)
                            {
                                onWarning("No basal area for populaton " + populationId);
                                continue;
                            }

                            if (meanDiameter == null)
                            {
                                onWarning("No diameter for population" + populationId);
                                continue;
                            }
                        }

                        // normalize group amount to 1.0 (100%)

                        species = (SpeciesDict)species.Normalize();

                        // create large tree layer row

                        if (!layersByType.TryGetValue(layerType, out var layer))
                        {
                            // A new container is stored in layersByType only at the end of this
                            // step, so populations of the same layer type add their rows to one
                            // shared container.
                            layer = new LayerContainer();
                        }

                        // The placeholder row has 0 as species and group code and 0 for every
                        // measure, but keeps the diameter flag.
                        if (useEmptySpeciesSet)
                        {
                            var newRow = _forestDb.StandObjectLayer.NewStandObjectLayerRow();

                            newRow["LayerNo"] = currentLayerNo++;
                            newRow["LayerType"] = (int) layerType;
                            newRow["SpeciesCode"] = 0;
                            newRow["SpeciesGroupCode"] = 0;
                            newRow["MeanAge"] = 0;
                            newRow["MeanDiameter"] = 0;
                            newRow["MeanHeight"] = 0;
                            newRow["BasalArea"] = 0;
                            newRow["Stems"] = 0;
                            newRow["DiameterType"] = rawDiameter;
                            layer.Rows.Add(newRow);
                        }
                        else
                        {
                            // Only species with a positive share get a row, so each row stands for
                            // one species of the population.
                            foreach (var specie in species.Where(kv => kv.Value > 0.0))
                            {
                                var newRow = _forestDb.StandObjectLayer.NewStandObjectLayerRow();

                                newRow["LayerNo"] = currentLayerNo++;
                                newRow["LayerType"] = (int) layerType;
                                newRow["SpeciesCode"] = (int) specie.Key;
                                // The group code stored with each row feeds the layer-level
                                // proportions in CreateImportFormat.
                                newRow["SpeciesGroupCode"] = SpeciesCodeConverter.GetSpeciesGroupCode(specie.Key);

                                if (meanAge != null)
                                {
                                    newRow["MeanAge"] = (double) meanAge;
                                }

                                if (meanDiameter != null)
                                {
                                    newRow["MeanDiameter"] = (double) meanDiameter;
                                }

                                if (meanHeight != null)
                                {
                                    newRow["MeanHeight"] = (double) meanHeight;
                                }

                                if (basalArea != null)
                                {
                                    // basal area is given per ha, and multiplied by the proportion of the group

                                    newRow["BasalArea"] = (double) basalArea * specie.Value;
                                }

                                if (stems != null)
                                {
                                    // stems are given per ha, and multiplied by the proportion of the group

                                    newRow["Stems"] = (double) stems * specie.Value;
                                }

                                newRow["DiameterType"] = rawDiameter;
                                layer.Rows.Add(newRow);
                            }
                        }

                        // this will always be true since we let layers without any trees be created in some cases
                        // but just to be sure - because having special case layers without proper data
                        // may break things

                        if (layer.Rows.Any())
                        {
                            layersByType[layerType] = layer;
                        }
                    }                    
                }
            }

            // The sum of per-hectare volumes over all counted populations, or null if none had
            // one.
            volume = totalVolume;

            var layersByGuid = new Dictionary<Guid, LayerContainer>();

            foreach (var layer in layersByType)
            {
                // One new guid per layer type becomes both the dictionary key and the
                // StandObjectGuid of every row in that layer, so a compartment's layers never
                // share a guid.
                Guid guid = Guid.NewGuid();

                foreach (var row in layer.Value.Rows)
                {
                    row["StandObjectGuid"] = guid;
                    // Each row its own key, which the layer table requires.
                    row["StandObjectLayerGuid"] = Guid.NewGuid();
                }

                layersByGuid[guid] = layer.Value;
            }
			
            return layersByGuid;
        }

        /// <summary>
        /// Observations of one population keyed by their runtime type, together with the population
        /// object itself for its layer, category and species fields.
        /// </summary>
        private class PopulationData : Dictionary<Type, ObservationType>
        {
            public Object_PopulationType Population { get; set; }
        }

        /// <summary>
        /// List of the rows built for one tree layer type; createLayerRows adds to Rows directly.
        /// </summary>
        private class LayerContainer
        {
            public IList<dsForest.StandObjectLayerRow> Rows;

            public LayerContainer()
            {
                Rows = new List<dsForest.StandObjectLayerRow>();
            }

            public LayerContainer(IList<dsForest.StandObjectLayerRow> rows)
            {
                Rows = rows;
            }
        }

        /// <summary>
        /// Accepts a plain enum value or a remote code resolved through Fsskos, and throws for
        /// anything else; a failed Fsskos lookup gives the default value of the enum instead of
        /// throwing.
        /// </summary>
        private Code_TreeCategory parseTreeCategoryEnum(object category)
        {
            if (category is Code_TreeCategory)
            {
                return (Code_TreeCategory) category;
            }
            else if (category is RemoteCodePropertyType)
            {
                return getEnumFromForestandDataXml<Code_TreeCategory>((RemoteCodePropertyType) category);
            }
            else
            {
                throw new Exception("Invalid tree category");
            }            
        }

        /// <summary>
        /// Same rule as the category parser; createLayerRows catches the exception and treats the
        /// layer as unsupported.
        /// </summary>
        private Code_TreeLayer parseTreeLayerEnum(object treeLayer)
        {
            if (treeLayer is Code_TreeLayer)
            {
                return (Code_TreeLayer)treeLayer;
            }
            else if (treeLayer is RemoteCodePropertyType)
            {
                return getEnumFromForestandDataXml<Code_TreeLayer>((RemoteCodePropertyType)treeLayer);
            }
            else
            {
                throw new Exception("Invalid tree layer");
            }            
        }

        /// <summary>
        /// Plain species values are copied and a remote code may expand to several species;
        /// elements of any other type are skipped without a message.
        /// </summary>
        private Code_Species[] parseTreeSpeciesEnum(object[] species)
        {
            var result = new List<Code_Species>();

            foreach (var s in species)
            {
                if (s is Code_Species)
                {
                    result.Add((Code_Species) s);
                }

                if (s is RemoteCodePropertyType)
                {
                    var enums = getEnumsFromForestandDataXml<Code_Species>((RemoteCodePropertyType) s);

                    result.AddRange(enums);
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// The file is opened read-only and closed after deserializing, also when deserializing
        /// throws.
        /// </summary>
        private ForestandData loadXml(string xmlPath)
        {
            using (var file = new FileStream(xmlPath, FileMode.Open, FileAccess.Read))
            {
                var serializer = new XmlSerializer(typeof (ForestandData));
                return (ForestandData)serializer.Deserialize(file);
            }
        }

        /// <summary>
        /// Collects observations from every site object of the place into one dictionary; a later
        /// observation of the same runtime type replaces an earlier one, even across site objects.
        /// </summary>
        private Dictionary<Type, ObservationType> getSiteObservationsDictionary(PlaceType place)
        {
            var dict = new Dictionary<Type, ObservationType>();

            foreach (var obj in place.@object.Where(o => o.Item is Object_SiteType).Select(o => (Object_SiteType) o.Item))
            {
                if (obj.obs != null)
                {
                    foreach (var obs in obj.obs)
                    {
                        if (obs.Item != null)
                        {
                            dict[obs.Item.GetType()] = (ObservationType) obs.Item;
                        }
                    }
                }
            }

            return dict;
        }

        /// <summary>
        /// Yields one dictionary per population that has observations; populations without any
        /// never reach createLayerRows. Because of yield, each enumeration builds fresh
        /// dictionaries.
        /// </summary>
        private IEnumerable<PopulationData> getPopulationObservationsDictionary(PlaceType place)
        {
            var allpop = place.@object.Where(o => o.Item is Object_PopulationType).Select(o => (Object_PopulationType)o.Item);

            foreach (var pop in allpop)
            {
                if (pop.obs != null)
                {
                    var dict = new PopulationData
                    {
                        Population = pop
                    };

                    foreach (var obs in pop.obs)
                    {
                        dict[obs.Item.GetType()] = (ObservationType)obs.Item;
                    }

                    yield return dict;
                }
            }
        }

        /// <summary>
        /// Looks up the observation stored under exactly T and passes it to assignFunc; returns
        /// true only when it was found and assignFunc finished. Any exception inside, including
        /// conversion errors from the helpers below, becomes a warning with its message, so a bad
        /// value does not stop the import by itself.
        /// </summary>
        private bool assignObservation<T>(Dictionary<Type, ObservationType> dict, Action<T> assignFunc) where T : ObservationType
        {
            ObservationType obs;

            bool success = false;

            if (dict.TryGetValue(typeof(T), out obs))
            {
                try
                {
                    var typedObs = (T)obs;

                    assignFunc(typedObs);
                    success = true;
                }
                catch (Exception e)
                {
                    onWarning(e.Message);
                    success = false;
                }                
            }

            return success;
        }

        /// <summary>
        /// Returns the result quantity as given, with no unit conversion.
        /// </summary>
        private float getQuantityValue(ObservationType obj)
        {
            return decimal.ToSingle(getPropertyValue<Quantity>(obj, "result").Value);
        }

        /// <summary>
        /// Converts the result quantity into unit and rethrows a failure with the element name
        /// added, which assignObservation then reports as a warning.
        /// </summary>
        private float getQuantityValue(ObservationType obj, UoM unit)
        {
            var q = getPropertyValue<Quantity>(obj, "result");

            try
            {
                return getQuantityValue(q, unit);
            }
            catch(Exception e)
            {
                var elementName = obj.GetType().Name;

                var xmlName = obj.GetType().GetCustomAttribute<XmlRootAttribute>();

                if (xmlName != null)
                {
                    elementName = xmlName.ElementName;
                }
                else
                {
                    // Without an XmlRoot attribute the part after the last underscore is used;
                    // example: Observation_SitePropertyTypeObservation_SiteObsS_Altitude gives
                    // Altitude.
                    elementName = elementName.Substring(elementName.LastIndexOf("_") + 1);
                }
                
                throw new Exception("Error parsing value for " + elementName + ": " + e.Message);
            }
        }

        private float getQuantityValue(Quantity q, UoM unit)
        {
            // Scales by HMath.UnitConvertFactor from the quantity's unit name to the target unit
            // name in decimal, and only then narrows to float.
            var f = decimal.ToSingle(q.Value * (decimal)HMath.UnitConvertFactor(q.uom.ToString(), unit.ToString()));

            return f;
        }

        /// <summary>
        /// Reads a public property by name through reflection; it must exist and be declared
        /// exactly as T, otherwise an exception is thrown.
        /// </summary>
        private T getPropertyValue<T>(ObservationType obj, string propertyName)
        {
            var prop = obj.GetType().GetProperty(propertyName);

            if (prop != null && prop.PropertyType == typeof(T))
            {
                return (T)prop.GetValue(obj, null);
            }

            throw new Exception("unable to find property " + propertyName);
        }

        /// <summary>
        /// Converts the result through its string form, so that text must parse as a value of T or
        /// Enum.Parse throws.
        /// </summary>
        private T getEnumValue<T>(ObservationType obj) where T : struct, IConvertible
        {
            var prop = obj.GetType().GetProperty("result");

            if (prop != null)
            {
                var value = prop.GetValue(obj, null);

                return (T)Enum.Parse(typeof(T), value.ToString());
            }
            else
            {
                throw new Exception("unable to find property 'result'");
            }
        }

        /// <summary>
        /// Requires result to be declared exactly as T, then lets getEnumValueFunc pull the wanted
        /// value out of it.
        /// </summary>
        private U getComplexDataType<T,U>(ObservationType obj, Func<T, U> getEnumValueFunc)
        {
            var prop = obj.GetType().GetProperty("result");

            if (prop == null)
            {
                throw new Exception("unable to find property 'result'");
            }

            if (prop.PropertyType != typeof(T))
            {
                throw new Exception("Invalid type of property 'result' in observation");
            }

            var value = (T)prop.GetValue(obj, null);

            return getEnumValueFunc(value);
        }

        /// <summary>
        /// Returns the first resolved value, or the default value of T when the lookup gives none.
        /// </summary>
        private T getEnumFromForestandDataXml<T>(RemoteCodePropertyType category) where T : struct, IConvertible
        {
            var t = getEnumsFromForestandDataXml<T>(category);

            if (t.Length == 0)
            {
                return new T();
            }

            return t[0];
        }

        /// <summary>
        /// Any Fsskos failure, including building it on first use, becomes an error message and an
        /// empty array, so callers go on with no values.
        /// </summary>
        private T[] getEnumsFromForestandDataXml<T>(RemoteCodePropertyType category) where T : struct, IConvertible
        {
            try
            {
                return Fsskos.GetEnum<T>(category.Href);
            }
            catch(Exception e)
            {
                onError("Could not get data from Fsskos: " + e.Message);

                return new T[0];
            }            
        }

        /// <summary>
        /// Returns at once when nothing is missing; otherwise at most one value is derived, and
        /// only when exactly one of the three is null.
        /// </summary>
        private void calculateAdditionalData(ref double? stems, ref double? basalArea, ref double? diameter)
        {
            if (stems != null && basalArea != null && diameter != null)
            {
                // all is OK

                return;
            }

            // The branches exclude each other; for the basal area case a diameter in cm squared
            // times pi/4 gives cm2 per stem and 0.0001 turns it into m2, so 1000 stems at 20 cm
            // give 1000 * 400 / 4 * pi * 0.0001, about 31.4 m2 per ha.
            if (stems == null && basalArea != null && diameter != null)
            {
                // stems missing 

                stems = MeanDiameterConverter.CalculateStemsFromDg((double) basalArea, (double) diameter);
            }
            else if (diameter == null && stems != null && basalArea != null)
            {
                // diameter is missing

                diameter = MeanDiameterConverter.CalculateMeanDiameterDg((double) basalArea, (double) stems);
            }
            else if (basalArea == null && diameter != null && stems != null)
            {
                // basal area is missing

                basalArea = (double) stems * (double) diameter * (double) diameter / 4.0 * Math.PI * 0.0001;
            }
        }

        private void onInformation(string message)
        {
            fireEventWithMessage(ErrorLevel.Informational, message);
        }

        private void onWarning(string message)
        {
            fireEventWithMessage(ErrorLevel.Warning, message);
        }

        private void onError(string message)
        {
            fireEventWithMessage(ErrorLevel.Error, message);
        }

        /// <summary>
        /// All three message helpers go through here; with no subscriber the null check makes
        /// raising a message do nothing.
        /// </summary>
        private void fireEventWithMessage(ErrorLevel level, string message)
        {
            if (OnImporterError != null)
            {
                OnImporterError(this, new XmlImportErrorEventArgs(level, message));
            }
        }
    }
}
