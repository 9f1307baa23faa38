namespace Teldevex.Heureka.BaseLayer.DbHandling
{
	using System;
	using System.Collections.Generic;
	using System.Data.SqlClient;
	using System.Runtime.Serialization;
	
	/// <summary>
	// Generell datalagerklassa, som klarar att serialisera / deserialisera sig själv.
	// Klassen fungerar som ett objekt av typen DBInfo 
	// med en connectionstring till servern.
	/// </summary>
	[Serializable]
	public class DBInfo : ISerializable
	{
		private DBType _type;
		private string _connectionString;
			
		#region Egenskaper
		/// <summary>
		/// Typ av lageraccess
		/// </summary>
		public DBType Type
		{
			get { return _type; }
            set { _type = value; }
		}

		/// <summary>
		/// Anslutningssträng till lagerdatabasen
		/// </summary>
		public string ConnectionString
		{
			get { return _connectionString; }
            set { _connectionString = value; }
		}
		#endregion

		#region Initialisering
		/// <summary>
		/// Initialiserar lagringsobjektet med specificerad anslutningssträng och typ
		/// </summary>
		/// <param name="type">Typ av lageraccess</param>
		/// <param name="connectionString">Anslutningssträng till lagerdatabasen</param>
		public DBInfo(DBType type, string connectionString)
		{
			this._type = type;
			this._connectionString = connectionString;
		}

		/// <summary>
		/// Only SQL Server strings are recognised; anything SqlConnectionStringBuilder rejects
		/// yields Undefined with an empty string rather than an exception.
		/// </summary>
		public DBInfo(string connectionString)
		{
			try
			{
				// The builder is created only to validate the string; its result is not kept.
				SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
				this._type = DBType.SqlServer;
			}
			catch(KeyNotFoundException)
			{
				this._type = DBType.Undefined;
				this._connectionString = string.Empty;
				return;
			}
			catch(ArgumentException)
			{
				this._type = DBType.Undefined;
				this._connectionString = string.Empty;
				return;
			}
			catch(FormatException)
			{
				this._type = DBType.Undefined;
				this._connectionString = string.Empty;
				return;
			}
			catch(Exception exception)
			{
				throw exception;
			}

			// Reached only when parsing succeeded, so the original text is stored as given.
			this._connectionString = connectionString;
		}
		#endregion

		#region Egna metoder
		public override string ToString()
		{
			string result = this._connectionString;

			// Null or empty strings are returned as they are, without parsing.
			if (this._connectionString != null && this._connectionString.Length > 0)
			{
				if (this._type == DBType.SqlServer)
				{
					SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(this._connectionString);
					// For example a server "srv01" and database "Plan" display as "srv01: Plan".
					result = builder.DataSource + ": " + builder.InitialCatalog;
				}
			}

			return result;
		}

		public override bool Equals(object obj)
		{
			DBInfo other = obj as DBInfo;
			if (other == null)
			{
				return false;
			}
			// Connection strings are compared as exact text, so equivalent strings with different
			// key order or case are unequal.
			return other._type == this._type && other._connectionString == this._connectionString;
		}

		public override int GetHashCode()
		{
			// Built from the same fields that Equals compares, so equal objects hash alike.
			return this._type.GetHashCode() ^ (this._connectionString == null ? 0 : this._connectionString.GetHashCode());
		}
		#endregion

		#region ISerializable Members
		/// <summary>
		/// Kontruktor med stöd för deserialisering av ett DBInfoObjekt
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		private DBInfo(SerializationInfo info, StreamingContext context)
		{
			// Any stored type value of 1 or more is read back as SqlServer; lower values become
			// Undefined.
			if (info.GetInt32("Type") >= 1)
			{
				this._type = DBType.SqlServer;
			}
			else
			{
				this._type = DBType.Undefined;
			}
			this._connectionString = info.GetString("ConnectionString");
		}

		/// <summary>
		/// Serialiserar objektets egenskaper och data
		/// </summary>
		/// <param name="info">SerializationInfo objekt som skall fyllas med data</param>
		/// <param name="context"></param>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The type is written as its integer value, which the deserialising constructor reads
			// back under the same key.
			info.AddValue("Type", (int)this._type);
			info.AddValue("ConnectionString", this._connectionString);
		}
		
		#endregion
	}
}
