/*
 * Builds a Pricelist from a Jet database in one pass over a single OleDb connection. It reads
 * per-diameter-class butt, middle and top log prices for pine and spruce from NOTA-TIM. It then
 * reads pine, spruce and broadleaf pulp prices from NOTA-NAMN. Both queries are filtered by the
 * same pricelist number through CreateCommand.
 */
using System;
using System.Data.OleDb;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.ValueModel;

/// <summary>Read species and site specific pricelist from Ipak4w database</summary>
public static class PricelistImporter {
	/// <summary>Import timber and pulp pricelist from Ipak database file</summary>
	public static Pricelist ImportFromIP(string dbName, int pricelistId) {
		using OleDbConnection oleDbConnection = new (BuildConnectionString(dbName, "", ""));
		// Any failure while opening, querying or reading is rethrown as HeurekaDBErrorException
		// with HelpLink set, and the using declaration disposes the connection in every case.
		try {
			oleDbConnection.Open();
			Pricelist pl = new ();
			// Clearing first leaves the result with exactly the two timber lists added below.
			pl.Timber.Clear();
			TimberPricelist pine = new (SpeciesGroupCode.Pine), spruce = new (SpeciesGroupCode.Spruce);
			pl.Timber.Add(pine);
			pl.Timber.Add(spruce);
			// OleDb binds the single parameter by position to the ? placeholder, so the parameter
			// name does not matter.
			using (OleDbDataReader reader = CreateCommand("SELECT Trsl,Diam,kv1,kv2,kv3 FROM [NOTA-TIM] WHERE Nr=?", pricelistId, oleDbConnection).ExecuteReader()) {
				while (reader.Read()) {
					Int16 speciesGroup = reader.GetInt16(0);
					Int32 diameterClass = reader.GetByte(1);
					Int16 butt = reader.GetInt16(2);           // kv1
					Int16 mid = reader.GetInt16(3);            // kv2
					Int16 top = reader.GetInt16(4);            // kv3
					// Species group 1 goes to pine and every other value to spruce, so a row with
					// group 2 and diameter class 20 writes spruce[20].
					WeightedTimberPrice clas = (speciesGroup==1 ? pine : spruce)[diameterClass];
					clas.ButtLogPrice = butt;
					clas.MiddleLogPrice = mid;
					clas.TopLogPrice = top;
				}
				reader.Close();
			}
			using (OleDbDataReader reader = CreateCommand("SELECT Tmav,Gmav,LMav FROM [NOTA-NAMN] WHERE Nr=?", pricelistId, oleDbConnection).ExecuteReader()) {
				// If several rows match, the last one wins; if none match, the pulp prices keep
				// their default values.
				while (reader.Read()) {
					Int16 pinePrice = reader.GetInt16(0);        // Tmav
					Int16 sprucePrice = reader.GetInt16(1);      // Gmav is in fact spruce (the original Swedish name is Gran=Spruce)
					Int16 broadleaves = reader.GetInt16(2); // LMav = Lövkubb pris
					pl.Pulp.Pine = pinePrice;
					pl.Pulp.Spruce = sprucePrice;
					// The one broadleaf price is copied to birch, aspen and other broadleaves
					// alike.
					pl.Pulp.Birch = broadleaves;
					pl.Pulp.Aspen = broadleaves;
					pl.Pulp.OtherBroadleaves = broadleaves;
				}
				reader.Close();
			}
			oleDbConnection.Close();
			return pl;
		} catch (Exception ex) {
			throw new HeurekaDBErrorException("Failed to read pricelist from IPak database", ex) {HelpLink = "Ipak_Import_Failed"};
		}
	} //ImportFromIP

	/// <summary>Create a command with the pricelist number as parameter</summary>
	static OleDbCommand CreateCommand(string sql, int pricelistId, OleDbConnection connection) {
		OleDbCommand command = new (sql, connection);
		command.Parameters.AddWithValue("@Nr", pricelistId);
		return command;
	} //CreateCommand

	/// <summary>Create connection string from ipak for use with oleDb connection</summary>
	public static string BuildConnectionString(string file, string user, string password) {
		// ImportFromIP passes an empty user ID and password, and only the file path is quoted.
		string connectionStringFormat = @"Provider=""Microsoft.Jet.OLEDB.4.0"";Data Source=""{0}"";User ID={1};Password={2}";
		return string.Format(connectionStringFormat, file, user, password);
	} //BuildConnectionString
}
