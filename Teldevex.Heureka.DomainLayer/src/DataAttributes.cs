using System;
using System.Reflection;

namespace Teldevex.Heureka.DomainLayer
{
	/// <summary>
	/// Defines a lookup link between two tables.
	/// </summary>
	/// <remarks>
	/// The TableNameAlias is added by Database.GetProperties to the PropertyInfo object.
	/// <para>
	/// The information is used to automatically retrieve a value from a
	/// "lookup table". If for instance PredictionUnit.LandOwnershipCode is indicated
	/// as a property that a LookUp of the TableName LandOwnership
	/// with a JoinColumnName "LandOwnershipCode" will look at the value of
	/// PredictionUnit.LandOwnershipCode (the property information allows this), and then look up the row in the table
	/// returning the value in the column DisplayColumnName (in this case LandOwnership.Description),
	/// the result is returned to the user.
	/// </para> </remarks>
	[AttributeUsage(AttributeTargets.Property)]
	[CLSCompliant(true)]
	public class LookUpPropertyAttribute : Attribute
	{
		/// <summary>
		/// Values are set only in the constructors and exposed read-only, so an attribute instance
		/// never changes after it is built.
		/// </summary>
		private string _tableName;
		private string _tableNameAlias;
		private string _joinColumnName;
		private string _valueColumnName;
		/// <summary>
		/// With the four-argument constructor this holds an empty string, never null.
		/// </summary>
		private string _restriction;

		/// <param name="tableName">Name of table to join from.</param>
		/// <param name="tableNameAlias">Name of table to join with.</param>
		/// <param name="joinColumnName">Join column.</param>
		/// <param name="valueColumnName">Value to get.</param>
		public LookUpPropertyAttribute(string tableName, string tableNameAlias, string joinColumnName, string valueColumnName)
			: this(tableName, tableNameAlias, joinColumnName, valueColumnName, "")
		{
		}

		/// <param name="tableName">Name of table to join from.</param>
		/// <param name="tableNameAlias">Name of table to join with.</param>
		/// <param name="joinColumnName">Join column.</param>
		/// <param name="valueColumnName">Value to get.</param>
		/// <param name="restriction">Column restriction.</param>
		public LookUpPropertyAttribute(string tableName, string tableNameAlias, string joinColumnName, string valueColumnName, string restriction)
		{
			_tableName = tableName;
			_tableNameAlias = tableNameAlias;
			_joinColumnName = joinColumnName;
			_valueColumnName = valueColumnName;
			_restriction = restriction;
		}

		/// <summary>
		/// Name of the table to join to.
		/// </summary>
		public string TableName
		{
			// Despite the name, this is the table the lookup joins to, where DisplayColumnName is
			// read.
			get { return _tableName; }
		}

		/// <summary>
		/// Name of the table to join from.
		/// </summary>
		public string TableNameAlias
		{
			// This is the table joined from, which holds the JoinColumnName value.
			get { return _tableNameAlias; }
		}

		/// <summary>
		/// Join column name
		/// </summary>
		public string JoinColumnName
		{
			get { return _joinColumnName; }
		}

		/// <summary>
		/// Value column name
		/// </summary>
		public string DisplayColumnName
		{
			// Returns the valueColumnName constructor argument.
			get { return _valueColumnName; }
		}

		/// <summary>
		/// Restriction column name
		/// </summary>
		public string Restriction
		{
			get { return _restriction; }
		}

		/// <summary>
		/// Get the <see cref="LookUpPropertyAttribute"/> for the property,
		/// returns <c>null</c> if the attribute isn't defined.
		/// </summary>
		/// <param name="property">Object property.</param>
		/// <returns>The look up property attribute.</returns>
		public static LookUpPropertyAttribute Get(PropertyInfo property)
		{
			// Return if attribute isn't set
			return Attribute.GetCustomAttribute(property, typeof(LookUpPropertyAttribute)) as LookUpPropertyAttribute;
		}
	}


	/// <summary>
	/// Defines the number of decimals displayed in data list component.
	/// </summary>

	[AttributeUsage(AttributeTargets.Property)]
	[CLSCompliant(true)]
	public class NumberOfDecimalsAttribute : Attribute
	{
		private int _numberOfDecimals;

		/// <summary>
		/// The number of decimals to show.
		/// </summary>
		public int NumberOfDecimals
		{
			get { return _numberOfDecimals; }
			// The setter lets code change the precision after construction, and the change affects
			// everything that shares this attribute instance.
			set { _numberOfDecimals = value; }
		}

		/// <summary>
		/// Number of decimals
		/// </summary>
		/// <param name="precision"></param>
		public NumberOfDecimalsAttribute(int precision)
		{
			_numberOfDecimals = precision;
		}

		/// <summary>
		/// The number of decimals.
		/// </summary>
		/// <param name="property">Property</param>
		/// <returns>The number attribute.</returns>
		public static NumberOfDecimalsAttribute Get(PropertyInfo property)
		{
			// Return if attribute isn't set
			return Attribute.GetCustomAttribute(property, typeof(NumberOfDecimalsAttribute)) as NumberOfDecimalsAttribute;
		}
	}

}
