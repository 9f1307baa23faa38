/*
 * Provides three pieces of numeric support: mapping arithmetic operators to and from their
 * symbols, splitting a truncated Weibull distribution into intervals, and a matrix of nullable
 * doubles. The Weibull constructor takes the shape and scale and computes the x values at the 5%
 * and 95% cumulative levels. It then fills one bound array, either with cumulative levels or with
 * evenly spaced x values, and the count, midpoint and percentile methods all read that array.
 * Matrix stores a null-able grid whose size fields InitMatrix keeps in step with the array; its
 * resize and remove methods change the instance in place and return it. Matrix also writes and
 * reads its cells through the SerializationWriter and SerializationReader pair.
 */
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using System;
using System.Runtime.Serialization;

namespace Teldevex.Heureka.BaseLayer.HeurekaMath
{
	/// <summary>
	/// Each method maps the four operators and falls back to an empty string, 0 or
	/// MathOperator.Unknown for anything else, so FromString(ToString(op)) returns op for the four
	/// known operators.
	/// </summary>
	public class MathOperatorHelper
	{
		public static string ToString(MathOperator op)
		{
			switch (op)
			{
				case MathOperator.Addition:
					return "+";
				case MathOperator.Subtraction:
					return "-";
				case MathOperator.Multiplication:
					return "*";
				case MathOperator.Division:
					return "/";
				default:
					return "";
			}
		}
		/// <summary>
		/// Integer division truncates toward zero, so 7 / 2 gives 3 and -7 / 2 gives -3; b = 0
		/// throws DivideByZeroException under Division, and in an unchecked context overflow wraps
		/// around.
		/// </summary>
		public static int calculate(int a, int b, MathOperator op)
		{
			switch (op)
			{
				case MathOperator.Addition:
					return a + b;
				case MathOperator.Subtraction:
					return a - b;
				case MathOperator.Multiplication:
					return a * b;
				case MathOperator.Division:
					return a / b;
				default:
					return 0;
			}
		}

		/// <summary>
		/// Unlike the int overload, dividing by 0 here returns infinity or NaN instead of throwing.
		/// </summary>
		public static double calculate(double a, double b, MathOperator op)
		{
			switch (op)
			{
				case MathOperator.Addition:
					return a + b;
				case MathOperator.Subtraction:
					return a - b;
				case MathOperator.Multiplication:
					return a * b;
				case MathOperator.Division:
					return a / b;
				default:
					return 0;
			}
		}
		/// <summary>
		/// The match is exact and case-sensitive; a null string also falls to the default and gives
		/// Unknown.
		/// </summary>
		public static MathOperator FromString(string op)
		{
			switch (op)
			{
				case "+":
					return MathOperator.Addition;
				case "-":
					return MathOperator.Subtraction;
				case "*":
					return MathOperator.Multiplication;
				case "/":
					return MathOperator.Division;
				default:
					return MathOperator.Unknown;
			}
		}
	}
	/// <summary>
	/// Correspond to Class Weibull in the current standard setup of visual basic
	/// Handles all sampling vectors and so on
	/// </summary>
	public class Weibull
	{
		public class WeibullParameters
		{
			public double Shape { get; set; }
			public double Scale { get; set; }
			public double Location { get; set; }
			/// <summary>
			/// Location defaults to 0, and the getPercentile and CumulativeFValue methods below do
			/// not use it; only GetXFromClassMiddle adds it.
			/// </summary>
			public WeibullParameters(double shape, double scale, double location = 0.0)
			{
				Shape = shape;
				Scale = scale;
				Location = location;
			}
		}

		/// <summary>
		/// Under EqualFintervals this holds cumulative levels between 0 and 1; under
		/// EqualXintervals it holds x values. Each reading method assumes one of these layouts.
		/// </summary>
		private double[] _xValueUpperBound;  //vector xX2In in visual basic
		private readonly double _totalNumberOfObservations; //nIn in visual basic
		private readonly int _maxNumberOfClasses; //mMaxKlasserIn in visual basic
		private double _numberOfTreesPerInterval; //nkIn
		private readonly int _numberOfIntervals; //mKlasserIn
		private readonly double _scale; // bayta1Fgn us Weibull Function
		private readonly double _shape; //g2in
		private readonly double _alpha; //xAlfaIn
		private readonly double _minPercentile; //xMin as min percentile in visual basic on 0.05
		private readonly double _maxPercentile; //xMax
		/// <summary>
		/// Constructor for current standard
		/// </summary>
		/// <param name="totalNumberOfObservations">total number of observations corresponds to all weibull observations summed together</param>
		/// <param name="maxNumberOfClasses">maximum number of classes</param>
		/// <param name="weibullParam">Weibull Parameters for shape, scale and location</param>
		/// <param name="simulatonType">Equal F intervals use fixed percentile steps, equal X intervals use equal size x steps</param>
		public Weibull(double totalNumberOfObservations, int maxNumberOfClasses, WeibullParameters weibullParam,
			SimulatonType simulatonType)
		{
			_totalNumberOfObservations = totalNumberOfObservations;
			_maxNumberOfClasses = maxNumberOfClasses;

			_scale = weibullParam.Scale;
			_shape = weibullParam.Shape;
			_alpha = weibullParam.Location;

			// These calls must come after _scale and _shape are set and before the interval setup,
			// because SetupEqualSizeXIntervals starts from _minPercentile and steps toward
			// _maxPercentile.
			_minPercentile = getPercentile(0.05);
			_maxPercentile = getPercentile(0.95);

			// The observation count is rounded with Math.Round's default to-even rule (2.5 becomes
			// 2), and that rounded count, 1 and _maxNumberOfClasses are passed to HMath.MinMax.
			_numberOfIntervals = HMath.MinMax(1, (int)Math.Round(_totalNumberOfObservations, 0), _maxNumberOfClasses);
			if (simulatonType == SimulatonType.EqualFintervals)
			{
				SetupXIntervals();
			}
			else if (simulatonType == SimulatonType.EqualXintervals)
			{
				SetupEqualSizeXIntervals();
			}
		}

		public double NumberOfTreesPerInterval
		{
			get { return _numberOfTreesPerInterval; }
		}

		public double MinPercentile
		{
			get { return _minPercentile; }
		}
		public double MaxPercentile
		{
			get { return _maxPercentile; }
		}

		public int NumberOfIntervals
		{
			get { return _numberOfIntervals; }
		}

		/// <summary>
		/// Sets up the different x Intervals
		/// </summary>
		public void SetupXIntervals()
		{
			// The 90% between the 5% and 95% levels is split evenly; with 3 intervals dF is 0.3
			// and the stored levels are 0.35, 0.65 and 0.95.
			var dF = (0.9 / NumberOfIntervals);
			// The float cast rounds the per-interval share to single precision before it is stored
			// as a double.
			_numberOfTreesPerInterval = (float)(_totalNumberOfObservations / NumberOfIntervals);

			_xValueUpperBound = new double[NumberOfIntervals];

			//thise end points in the slots for the number of classes
			for (int i = 0; i < NumberOfIntervals; i++)
			{
				var x = 0.05 + (i + 1) * dF;
				// The small tolerance lets the last level, which floating-point error can compute
				// as slightly above 0.95, still be stored.
				if (x > 0.950001) //This test seems pointless in VB... but we keep it here...
					break;
				_xValueUpperBound[i] = (float)x;
			}
		}

		/// <summary>
		/// Sets up an equal size x interval.
		/// </summary>
		/// min and max percentiles are the default start and end intervals
		public void SetupEqualSizeXIntervals()
		{
			// This produces NumberOfIntervals + 1 bounds from _minPercentile to _maxPercentile;
			// for example, a 1 to 4 span with 3 intervals gives 1, 2, 3 and 4.
			var interval = (_maxPercentile - _minPercentile) / NumberOfIntervals;
			_xValueUpperBound = new double[NumberOfIntervals + 1];
			_xValueUpperBound[0] = MinPercentile;
			for (int i = 1; i <= NumberOfIntervals; i++)
			{
				_xValueUpperBound[i] = _xValueUpperBound[i - 1] + interval;
			}
		}

		/// <summary>
		/// Get the different x values of the intervals
		/// </summary>
		public double[] GetNumberOfObservations()
		{
			// The method reads NumberOfIntervals + 1 bounds, as SetupEqualSizeXIntervals lays them
			// out. Each interval's probability mass is scaled so that the counts sum to the total
			// over the truncated range. For example, CDF values 0.05, 0.5 and 0.95 with 90
			// observations give Ftot 0.9 and counts 45 and 45.
			var F = GetCumulativeFValues(_xValueUpperBound);
			var Ftot = F[NumberOfIntervals] - F[0];
			double[] nX = new double[NumberOfIntervals];
			for (int i = 0; i < NumberOfIntervals; i++)
				nX[i] = _totalNumberOfObservations / Ftot * (F[i + 1] - F[i]);

			return nX;
		}

		/// <summary>
		/// Returns the mid interval value xMidIntervalIn
		/// </summary>
		public double[] GetXFromClassMiddle()
		{
			// Each midpoint averages two neighbouring x bounds, which needs the NumberOfIntervals
			// + 1 layout, and is then shifted by the location parameter.
			double[] xMidIntervalIn = new double[NumberOfIntervals];
			for (int i = 0; i < NumberOfIntervals; i++)
				xMidIntervalIn[i] = 0.5 * (_xValueUpperBound[i] + _xValueUpperBound[i + 1]) + _alpha;

			return xMidIntervalIn;
		}
		/// <summary>
		/// Finds the x value for a fix percentile level F Follows a Weibull distribution
		/// </summary>
		/// F is F-statistic which has weibull distribution
		private double getPercentile(double F)
		{
			// This is the inverse of CumulativeFValue without location. With shape 1 and scale 10,
			// F = 0.05 gives 10 * -ln(0.95), about 0.513.
			return _scale * Math.Pow(-Math.Log(1 - F), 1.0 / _shape);
		}

		public double GetStochasticPercentile(Random r)
		{
			// This uses inverse-transform sampling: a uniform draw stands in for 1 - F, which has
			// the same distribution, so the result is a Weibull variate with the stored shape and
			// scale.
			return _scale * Math.Pow(-Math.Log(r.NextDouble()), 1.0 / _shape);
		}

		public float[] GetPercentileValues()
		{
			// Each stored bound is treated as a cumulative level, as SetupXIntervals lays them
			// out, and converted to x. Each result is the midpoint between the previous x and the
			// new one, starting from the 5% x value.
			var xStart = _minPercentile;
			float[] xMidPoint = new float[NumberOfIntervals];
			for (int i = 0; i < _xValueUpperBound.Length; i++)
			{
				float x = (float)_xValueUpperBound[i];
				double xEnd = getPercentile(x);
				xMidPoint[i] = (float)(0.5 * (xStart + xEnd));
				xStart = xEnd;
			}
			return xMidPoint;
		}

		/// <summary>
		/// Collective density function on interval x [0;inf] i.e. total collective density of observations
		/// </summary>
		public double CumulativeFValue(double x)
		{
			// Zero and negative x give 0, which keeps Math.Pow away from negative bases; above 0
			// the value is the Weibull CDF, 1 - exp(-(x/scale)^shape).
			if (x <= 0.0)
				return 0;
			return 1 - Math.Exp(-Math.Pow(x / _scale, _shape));
		}

		/// <summary>
		/// Collective density function on interval x [0;inf] i.e. total collective density of observations
		/// </summary>
		public double[] GetCumulativeFValues(double[] x)
		{
			// The output has the same length and order as the input, one CDF value per x.
			double[] ret = new double[x.Length];
			for (int i = 0; i < x.Length; i++)
			{
				ret[i] = CumulativeFValue(x[i]);
			}
			return ret;
		}

		/// <summary>
		/// Enumerator type defining how to calculate the number of trees in each interval
		/// </summary>
		public enum SimulatonType
		{
			EqualXintervals,
			EqualFintervals
		}
	}
	/// <summary>
	/// Cells are nullable, and each operation states how it treats null cells. Height is the first
	/// index and width the second throughout.
	/// </summary>
	[Serializable()]
	public class Matrix : ICloneable
	{
		/// <summary>
		/// This constructor leaves _data null, so a derived class must call InitMatrix before using
		/// the indexers.
		/// </summary>
		protected Matrix()
		{
			_width = 0;
			_height = 0;
		}

		public Matrix(SerializationInfo info, StreamingContext context)
		{
			// Only format version 1, which GetObjectData writes, is accepted.
			int version = info.GetInt32("Version");
			if (version != 1)
				throw new InvalidOperationException("Unexpected version of Matrix");

			using (SerializationReader sr = SerializationReader.GetReader(info))
				ReadSerializationData(sr);
		}

		/// <summary>
		/// Every cell, including the case of a null value, is set to the given value; the
		/// two-argument constructors leave cells null.
		/// </summary>
		public Matrix(int ySize, int xSize, Double? value)
		{
			InitMatrix(ySize, xSize, value);
		}

		public Matrix(int ySize, int xSize)
		{
			InitMatrix(ySize, xSize);
		}

		public Matrix(int size)
		{
			InitMatrix(size, size);
		}

		protected void InitMatrix(int ySize, int xSize, Double? value)
		{
			InitMatrix(ySize, xSize);
			for (int y = 0; y < ySize; y++)
				for (int x = 0; x < xSize; x++)
					this[y, x] = value;
		}

		protected void InitMatrix(int ySize, int xSize)
		{
			// Zero sizes are allowed and give an empty matrix; only negative sizes throw.
			if (ySize < 0 || xSize < 0)
				throw new InvalidOperationException("Matrix size must be positive");

			_width = xSize;
			_height = ySize;
			_data = new Double?[_height, _width];
		}

		public int Width
		{
			get { return _width; }
			protected set { _width = value; }
		}
		public int Height
		{
			get { return _height; }
			protected set { _height = value; }
		}

		public Matrix RowSums()
		{
			// The sums start at 0, but lifted nullable addition makes a row's sum null as soon as
			// one of its cells is null.
			Matrix m = new Matrix(Height, 1, 0);
			for (int y = 0; y < Height; y++)
				for (int x = 0; x < Width; x++)
					m[y, 0] = m[y, 0] + this[y, x];

			return m;
		}

		public Matrix EigenVector()
		{
			// Squaring five times after the first product raises the matrix to the 64th power. The
			// row sums of that power, once normalized, approximate the dominant eigenvector when
			// one eigenvalue clearly dominates in magnitude.
			const int iterations = 5;
			Matrix A = this * this;
			for (int i = 0; i < iterations; i++)
				A *= A;

			Matrix v = A.RowSums();
			return v.Normalize();
		}

		public Matrix Normalize()
		{
			// Null cells are left out of the sum and stay null in the result. If the sum is 0,
			// every non-null cell becomes infinity or NaN.
			Double sum = 0;
			Matrix retM = new Matrix(Height, Width);
			for (int y = 0; y < Height; y++)
				for (int x = 0; x < Width; x++)
					if (this[y, x] != null)
						sum += (double)this[y, x];

			for (int y = 0; y < Height; y++)
				for (int x = 0; x < Width; x++)
					retM[y, x] = this[y, x] / sum;

			return retM;
		}

		public Matrix ResizeMatrix(int size)
		{
			return ResizeMatrix(size, size);
		}

		public Matrix ResizeMatrix(int newY, int newX)
		{
			if (newX < 0 || newY < 0)
				throw new InvalidOperationException("New matrix size must be positive");

			Double?[,] old = _data;
			int oldHeight = _height;
			int oldWidth = _width;

			// Cells outside the old size start as null, and the overlapping top-left block is
			// copied; resizing 3x3 to 2x4 keeps a 2x3 block.
			InitMatrix(newY, newX, null);
			int xx = (newX < oldWidth) ? newX : oldWidth;
			int yy = (newY < oldHeight) ? newY : oldHeight;

			for (int y = 0; y < yy; y++)
				for (int x = 0; x < xx; x++)
					_data[y, x] = old[y, x];

			return this;
		}

		public Matrix RemoveRowColumn(int index)
		{
			return RemoveRow(index).RemoveColumn(index);
		}

		public Matrix RemoveRow(int index)
		{
			// An index past the last row returns the matrix unchanged rather than throwing.
			if (index >= Height)
				return this;

			Double?[,] old = _data;
			int oldHeight = _height;
			int oldWidth = _width;
			InitMatrix(_height - 1, _width, (Double?)null);

			for (int y = 0; y < oldHeight - 1; y++)
			{
				for (int x = 0; x < oldWidth; x++)
				{
					// Rows below the removed index shift up by one; removing row 1 of three makes
					// the new row 1 the old row 2.
					_data[y, x] = old[y + ((y >= index) ? 1 : 0), x];
				}
			}

			return this;
		}

		public Matrix RemoveColumn(int index)
		{
			if (index >= Width)
				return this;

			Double?[,] old = _data;
			int oldHeight = _height;
			int oldWidth = _width;
			InitMatrix(_height, _width - 1, (Double?)null);

			for (int y = 0; y < oldHeight; y++)
			{
				for (int x = 0; x < oldWidth - 1; x++)
				{
					// Columns right of the removed index shift left by one, as RemoveRow does with
					// rows.
					_data[y, x] = old[y, x + ((x >= index) ? 1 : 0)];
				}
			}

			return this;
		}

		public Double? this[int y, int x]
		{
			get
			{
				if (x < 0 || x >= _width || y < 0 || y >= _height)
					throw new IndexOutOfRangeException("Index was outside the bounds of the matrix");

				return _data[y, x];
			}
			set
			{
				if (x < 0 || x >= _width || y < 0 || y >= _height)
					throw new IndexOutOfRangeException("Index was outside the bounds of the matrix");

				_data[y, x] = value;
			}
		}

		public Double?[] this[int y]
		{
			get
			{
				if (y >= _height || y < 0)
					throw new IndexOutOfRangeException("Index was outside the bounds of the matrix");

				// The getter returns a copy, so changing the returned array does not change the
				// matrix.
				Double?[] ret = new Double?[_width];
				for (int x = 0; x < _width; x++)
				{
					ret[x] = _data[y, x];
				}

				return ret;
			}
			set
			{
				if (y >= _height || y < 0)
					throw new IndexOutOfRangeException("Index was outside the bounds of the matrix");

				// Assigning null clears the whole row to null cells.
				if (value == null)
				{
					for (int x = 0; x < Width; x++)
						_data[y, x] = null;

					return;
				}

				if (value.Length > _width)
					throw new InvalidOperationException("Matrix width must be larger than input array length");

				// A shorter array overwrites only the leading cells and leaves the rest of the row
				// as it was.
				for (int x = 0; x < value.Length; x++)
				{
					_data[y, x] = value[x];
				}
			}
		}

		public string ToString()
		{
			// A null cell concatenates as an empty string, so it prints as an extra blank between
			// neighbours.
			string ret = "";
			for (int y = 0; y < Height; y++)
			{
				ret += "[ ";
				for (int x = 0; x < Width; x++)
					ret += _data[y, x] + " ";

				ret += "]" + Environment.NewLine;
			}

			return ret;
		}

		public static Matrix operator *(Matrix matrix, double scalar)
		{
			return scalar * matrix;
		}

		public static Matrix operator *(double scalar, Matrix matrix)
		{
			if (matrix == null)
				return null;

			// Lifted multiplication keeps null cells null.
			Matrix ret = new Matrix(matrix._height, matrix._width);
			for (int y = 0; y < matrix.Height; y++)
				for (int x = 0; x < matrix.Width; x++)
					ret[y, x] = matrix[y, x] * scalar;

			return ret;
		}

		public static Matrix operator /(Matrix matrix, double scalar)
		{
			if (matrix == null)
				return null;

			Matrix ret = new Matrix(matrix._height, matrix._width);
			for (int y = 0; y < matrix.Height; y++)
				for (int x = 0; x < matrix.Width; x++)
					ret[y, x] = matrix[y, x] / scalar;

			return ret;
		}

		public static Matrix operator *(Matrix matrix1, Matrix matrix2)
		{
			if (matrix1 == null || matrix2 == null)
				return null;

			if (matrix1.Width != matrix2.Height)
				throw new InvalidOperationException("Matrix sizes don't match");

			// A product term is skipped when either factor is null, so every cell of the result
			// holds a number, 0 when all terms are skipped.
			Matrix ret = new Matrix(matrix1.Height, matrix2.Width);
			for (int y = 0; y < ret.Height; y++)
			{
				for (int x = 0; x < ret.Width; x++)
				{
					Double value = 0;
					for (int k = 0; k < matrix1.Width; k++)
					{
						if (matrix1[y, k] != null && matrix2[k, x] != null)
							value += (double)matrix1[y, k] * (double)matrix2[k, x];
					}

					ret[y, x] = value;
				}
			}

			return ret;
		}

		public static Matrix operator +(Matrix matrix1, Matrix matrix2)
		{
			if (matrix1 == null || matrix2 == null)
				return null;

			if (!(matrix1.Width == matrix2.Width && matrix1.Height == matrix2.Height))
				throw new InvalidOperationException("Matrix sizes don't match");

			Matrix ret = new Matrix(matrix1.Height, matrix1.Width);
			for (int y = 0; y < matrix1.Height; y++)
			{
				for (int x = 0; x < matrix1.Width; x++)
				{
					// A null in either operand makes that cell null.
					ret[y, x] = matrix1[y, x] + matrix2[y, x];

				}
			}

			return ret;
		}

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The layout is height, width, then for each cell row by row a presence flag followed
			// by the value only when the flag is true. ReadSerializationData must consume it in
			// exactly this order.
			info.AddValue("Version", 1);
			using (SerializationWriter sw = SerializationWriter.GetWriter())
			{
				WriteSerializationData(sw);
				sw.AddToInfo(info);
			}
		}

		protected virtual void WriteSerializationData(SerializationWriter sw)
		{
			sw.Write(Height);
			sw.Write(Width);
			for (int y = 0; y < Height; y++)
			{
				for (int x = 0; x < Width; x++)
				{
					Double? val = this[y, x];
					sw.Write(val != null);
					if (val.HasValue)
						sw.Write((double)val);
				}
			}
		}

		protected virtual void ReadSerializationData(SerializationReader sr)
		{
			// The first integer read is the height despite the local's name, and it is passed as
			// ySize, matching the order WriteSerializationData uses.
			int w = sr.ReadInt32();
			int h = sr.ReadInt32();
			InitMatrix(w, h);
			for (int y = 0; y < Height; y++)
				for (int x = 0; x < Width; x++)
					if (sr.ReadBoolean())
						this[y, x] = sr.ReadDouble();
		}

		public Matrix Clone()
		{
			// Cells are copied one by one into new storage, so changes to the clone do not affect
			// this matrix.
			Matrix s = new Matrix(Height, Width);
			for (int y = 0; y < Height; y++)
				for (int x = 0; x < Width; x++)
					s[y, x] = this[y, x];

			return s;
		}
		object ICloneable.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// InitMatrix keeps these two fields equal to the dimensions of _data; the indexers
		/// bound-check against them.
		/// </summary>
		protected int _width;
		protected int _height;
		protected Double?[,] _data;
	}
}
