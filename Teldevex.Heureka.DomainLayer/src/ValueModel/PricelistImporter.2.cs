/*
 * Reads a pricelist from a Jet database over OLE DB: pine and spruce timber prices per diameter
 * from NOTA-TIM, then pulp prices from NOTA-NAMN. Both queries are filtered by the pricelist
 * number and run over one open connection. Any failure is rethrown as HeurekaDBErrorException.
 */
using System;
using System.Data.OleDb;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ValueModel
{
    public static class PricelistImporter
    {
        /// <summary>
        /// Parse prices from Ipak database
        /// </summary>
        /// <param name="dbName">database location</param>
        /// <param name="pricelistId">pricelist identifier</param>
        public static Pricelist ImportFromIP(string dbName, int pricelistId)
        {
            // Opened with an empty user and password; the using block disposes the connection even
            // when an exception escapes.
            using (var oleDbConnection = new OleDbConnection(BuildConnectionString(dbName, "", "")))
            {
                try
                {
                    oleDbConnection.Open();

                    var priceList = new Pricelist();

                    // Removes any timber lists the new Pricelist starts with, so it holds only the
                    // pine and spruce lists added next.
                    priceList.Timber.Clear();

                    var pine = new TimberPricelist(SpeciesGroupCode.Pine);
                    var spruce = new TimberPricelist(SpeciesGroupCode.Spruce);

                    priceList.Timber.Add(pine);
                    priceList.Timber.Add(spruce);

                    // Columns are read by position below; pricelistId is an int, so the
                    // interpolated filter is always numeric.
                    var getTimberPricesCmd = new OleDbCommand($"SELECT Trsl,Diam,kv1,kv2,kv3 FROM [NOTA-TIM] WHERE Nr={pricelistId}", oleDbConnection);
                    using (OleDbDataReader dataReader = getTimberPricesCmd.ExecuteReader())
                    {
                        while (dataReader.Read())
                        {
                            var sp = dataReader.GetInt16(0);
                            // Diam must come back as a byte and the other columns as 16-bit
                            // integers, or the typed getters throw into the catch below.
                            int diam = dataReader.GetByte(1);
                            var p1 = dataReader.GetInt16(2);
                            var p2 = dataReader.GetInt16(3);
                            var p3 = dataReader.GetInt16(4);

                            // Species code 1 means pine and every other code goes to spruce; for
                            // example, Trsl 2 with Diam 24 writes into spruce[24].
                            var price = (sp == 1 ? pine : spruce)[diam];

                            price.ButtLogPrice = p1;
                            price.MiddleLogPrice = p2;
                            price.TopLogPrice = p3;
                        }

                        //close Data Reader
                        dataReader.Close();
                    }

                    var getPulpPricesCmd = new OleDbCommand($"SELECT Tmav,Gmav,LMav FROM [NOTA-NAMN] WHERE Nr={pricelistId}", oleDbConnection);
                    using (OleDbDataReader dataReader = getPulpPricesCmd.ExecuteReader())
                    {
                        // Each row overwrites the pulp prices, so the last row for this number
                        // wins, and no rows leave them unchanged.
                        while (dataReader.Read())
                        {
                            var pinePulp = dataReader.GetInt16(0);
                            var sprucePulp = dataReader.GetInt16(1);
                            var birchAspen = dataReader.GetInt16(2);

                            priceList.Pulp.Pine = pinePulp;
                            priceList.Pulp.Spruce = sprucePulp;
                            priceList.Pulp.Birch = birchAspen;
                            priceList.Pulp.Aspen = birchAspen;
                            priceList.Pulp.OtherBroadleaves = birchAspen;
                        }

                        //close Data Reader
                        dataReader.Close();
                    }

                    //close connection
                    oleDbConnection.Close();

                    return priceList;
                }
                catch (Exception ex)
                {
                    // Keeps the original exception as the inner one and tags the new exception
                    // with a HelpLink key.
                    throw new HeurekaDBErrorException("Failed to read pricelist from IPak database", ex)
                    {
                        HelpLink = "Ipak_Import_Failed"
                    };
                }
            }
        }
        /// <summary>
        /// Only the file path is quoted; user and password are inserted as given.
        /// </summary>
        public static string BuildConnectionString(string file, string user, string password)
        {
            return $"Provider=\"Microsoft.Jet.OLEDB.4.0\";" +
                   $"Data Source=\"{file}\";" +
                   $"User ID={user};" +
                   $"Password={password}";
        }
    }
}
