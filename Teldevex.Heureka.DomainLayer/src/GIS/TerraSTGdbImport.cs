/*
 * Converts coordinates between the Swedish RT90 grid, the SWEREF99 TM grid and geodetic
 * latitude/longitude in degrees. Each public method unpacks a struct, calls a composite Transform_
 * method and packs the ref outputs into a new struct. The composite methods chain several steps:
 * inverse grid projection, geodetic-to-cartesian conversion, a seven-parameter datum shift,
 * cartesian-to-geodetic conversion and forward projection. Each step receives the ellipsoid's
 * semimajor axis a and flattening f explicitly. Everything is static with no fields, so calls
 * share no state.
 */
using System;
using Teldevex.Heureka.BaseLayer.DbHandling;

namespace Teldevex.Heureka.DomainLayer.GIS
{
	public static class Transform
	{
		/// <summary>
		/// Hyperbolic cosine from Math.Exp. For |X| beyond about 709, Math.Exp overflows and the
		/// result is positive infinity.
		/// </summary>
		private static double Cosh(double X)
		{
			return(Math.Exp(X) + Math.Exp(-X))/2;
		}

		private static double Sinh(double X)
		{
			return(Math.Exp(X) - Math.Exp(-X))/2;
		}

		/// <summary>
		/// Arcsine as atan(X/sqrt(1-X²)). At X = 1 the division yields positive infinity and
		/// Math.Atan returns π/2, so the end points still work. For |X| &gt; 1 the square root is
		/// NaN.
		/// </summary>
		private static double Arcsin(double X)
		{
			return Math.Atan(X/Math.Sqrt(-X * X + 1));
		}

		/// <summary>
		/// Returns SWEREF99 geodetic latitude and longitude in degrees. The new struct's fields are
		/// passed by ref, so the chain writes straight into them.
		/// </summary>
		public static WGS84 RT90toWGS84(RT90 rt90coordinate)
		{
			double RT90X;
			double RT90Y;
			
			RT90X = rt90coordinate.X;
			RT90Y = rt90coordinate.Y;
			
			
			WGS84 wgs84Coordinate = new WGS84();
			Transform_SwedishGridRT90_To_LatLongSWEREF99(RT90X, RT90Y, ref wgs84Coordinate.Latitude, ref wgs84Coordinate.Longitude);
			return wgs84Coordinate;
		}

		/// <summary>
		/// Ellipsoid height is fixed at 0, so every input point is treated as lying on the
		/// ellipsoid surface before the datum shift.
		/// </summary>
		public static RT90 WGS84toRT90(WGS84 wgs84coordinate)
		{
			double RT90X = 0;
			double RT90Y = 0;
			double WGS84Latitude;
			double WGS84Longitude;
			double WGS84EllipsoidHeight;
			
			WGS84Latitude = wgs84coordinate.Latitude;
			WGS84Longitude = wgs84coordinate.Longitude;
			
			RT90 rt90coordinate = new RT90();
			WGS84EllipsoidHeight = 0;
			Transform_LatLongSWEREF99_To_SwedishGridRT90(WGS84Latitude, WGS84Longitude, WGS84EllipsoidHeight, ref RT90X, ref RT90Y);
			rt90coordinate.X = RT90X;
			rt90coordinate.Y = RT90Y;
			return rt90coordinate;
			
		}

		/// <summary>
		/// Runs in two stages. The TM inverse yields SWEREF99 latitude/longitude in degrees, then
		/// the same path as WGS84toRT90 runs with height 0.
		/// </summary>
		public static RT90 SWEREF99toRT90(SWEREF99 SWEREF99coordinate)
		{
			RT90 rt90coordinate = new RT90();
			double RT90X = 0;
			double RT90Y = 0;
			double WGS84Latitude;
			double WGS84Longitude;
			double WGS84EllipsoidHeight;
			double SWEREF99X;
			double SWEREF99Y;
			
			WGS84Latitude = 0;
			WGS84Longitude = 0;
			WGS84EllipsoidHeight = 0;
			SWEREF99X = SWEREF99coordinate.X;
			SWEREF99Y = SWEREF99coordinate.Y;
			

			Transform_SWEREF99TM_To_LatLongSWEREF99(SWEREF99X, SWEREF99Y, ref WGS84Latitude, ref WGS84Longitude);
			Transform_LatLongSWEREF99_To_SwedishGridRT90(WGS84Latitude, WGS84Longitude, WGS84EllipsoidHeight, ref RT90X, ref RT90Y);
			rt90coordinate.X = RT90X;
			rt90coordinate.Y = RT90Y;
			return rt90coordinate;
		}

		/// <summary>
		/// Order matters here. a and f hold the Bessel values for the inverse projection and the
		/// cartesian step, and only then are they replaced by the GRS80 values for the return to
		/// geodetic. The height computed in that last step lands in Longitude4 and is discarded.
		/// </summary>
		private static void Transform_SwedishGridRT90_To_LatLongSWEREF99(double X, double Y, ref double  Latitude, ref double Longitude)//Svenskt nät RT90 till SWEREF99_18_00
		{
			double a;
			double  f;
			double X1 = 0;
			double Y1 = 0;
			double Z1 = 0;
			double X2 = 0;
			double Y2 = 0;
			double Z2 = 0;
			double Height;
			double Longitude4 = 0;

			a = 6377397.155;
			f = 0.003342773182174806; //Bessel 1841
			Transformation_SwedishGridRT90_To_LatLong(a, f, X, Y, ref Latitude, ref Longitude); //Transform RT90 to geodetic data, Bessel 1841 ellipsoid
			Height = 0; //Ingen högd finns med i detta transformations-steg
			Transformation_From_LatLong_To_Cartesian(a, f, Latitude, Longitude, Height, ref X1, ref Y1, ref Z1); //Transform geodetic data (Bessel) to cartesian coordinates (X, Y, Z)
			Transformation_RT90_To_SWEREF99(X1, Y1, Z1, ref X2, ref Y2, ref Z2); //Transform cartesian coordinates from the RT90 datum to the national SWEREF99 datum
			a = 6378137; //The semimajor axis of the ellipsoid
			f = 0.003352810681182319; //Flattening of ellipsoid
			// Latitude and Longitude first carry the Bessel 1841 result from the inverse
			// projection and are overwritten here with the SWEREF99 result.
			Transformation_From_Cartesian_To_LatLong(a, f, X2, Y2, Z2, ref Latitude, ref Longitude, ref Longitude4); //Transform cartesian coordinates (SWERF99) to geodetic latitude, longitude and height above the GRS80 or WGS84 ellipsoid
		}

		/// <summary>
		/// Thin wrapper that supplies the GRS80 values of a and f to the TM inverse.
		/// </summary>
		private static void  Transform_SWEREF99TM_To_LatLongSWEREF99(double X, double Y, ref double  Latitude,ref double Longitude)//SWEREF99TM till SWEREF99_18_00
		{
			double  a;
			double  f;


			a = 6378137;
			f = 0.003352810681182319;
			Transformation_SWEREF99TM_To_LatLong(a, f, X, Y, ref Latitude, ref Longitude);
		}
		/// <summary>
		/// The value parameters WGS84Latitude and WGS84Longitude are reused to hold the Bessel
		/// latitude/longitude after the datum shift, which does not affect the caller. a and f are
		/// left at the Bessel values, so the final projection uses that ellipsoid.
		/// </summary>
		private static  void Transform_LatLongSWEREF99_To_SwedishGridRT90(double WGS84Latitude, double WGS84Longitude, double WGS84EllipsoidHeight, ref double RT90X, ref double RT90Y)//SWEREF99_18_00 till svenskt nät RT90
		{
			
			double X1 = 0;
			double Y1 = 0;
			double Z1 = 0;
			double X2 = 0;
			double Y2 = 0;
			double Z2 = 0;
			double a;
			double f;
			double Longitude4 = 0;
			
			a = 6378137; //The semimajor axis of the ellipsoid SWERF99 and WGS84
			f = 0.003352810681182319; //Flattening of ellipsoid SWERF99 and WGS84
			Transformation_From_LatLong_To_Cartesian(a, f, WGS84Latitude, WGS84Longitude, WGS84EllipsoidHeight, ref X1, ref Y1, ref Z1); //Transform geodetic data (GRS80) to cartesian coordinates (X, Y, Z)
			Transformation_SWEREF99_To_RT90(X1, Y1, Z1, ref X2, ref Y2, ref Z2); //Transform cartesian coordinates from the national SWEREF99 datum to the RT90 datum
			a = 6377397.155; //Semimajor axis Bessel 1841 ellipsoid 
			f = 0.003342773182174806; //Flattening of Bessel 1841 ellipsoid
			Transformation_From_Cartesian_To_LatLong(a, f, X2, Y2, Z2, ref WGS84Latitude, ref WGS84Longitude, ref Longitude4); //Transform cartesian coordinates (RT90) to geodetic latitude, longitude and height above the Bessel 1841 ellipsoid
			Transformation_LatLong_To_SwedishGridRT90(a, f, WGS84Latitude, WGS84Longitude, ref RT90X, ref RT90Y);
		}
		private static void  Transform_LatLongSWEREF99_To_SWEREF99TM(double Latitude, double Longitude, double EllipsoidHeight, double X99, double Y99, bool TransformationOK)//Tranform from SWEREF99 Lat Long to SWEREF99 XY
		{
			double  a;
			double  f;
			
			a = 6378137;
			f = 0.003352810681182319;
			Transformation_LatLong_To_SWEREF99TM(a, f, Latitude, Longitude, X99, Y99);
			TransformationOK = true;
		}
		
		#region Coordinate transformation functions

		/// <summary>
		/// Converts latitude and longitude in degrees plus ellipsoidal height into earth-centred X,
		/// Y, Z in the units of a. Example: latitude 0, longitude 0, height 0 gives N = a, so X =
		/// a, Y = 0 and Z = 0.
		/// </summary>
		private static void Transformation_From_LatLong_To_Cartesian(double a, double f, double Latitud, double Longitud, double Height, ref double X, ref double Y, ref double Z)
		{ //Geographic to cartesian coordinates
			double e2;
			double N;
			double M_PI = 3.14159265358979;
			// container of pi
			double Latitud_rad;
			double Longitud_rad;

			Latitud_rad = Latitud * M_PI / 180; //*** Latitud was input as degrees, Latitud_rad as radians
			Longitud_rad = Longitud * M_PI / 180; // *** Longitud was input as degrees, Longitud_rad as radians
			e2 = f * (2 - f); //Eccentricity of ellipsoid, squared
			N = a / Math.Sqrt(1 - e2 * Math.Sin(Latitud_rad) * Math.Sin(Latitud_rad)); //*** Earth's radius as function of lattitude
			X = (N + Height) * Math.Cos(Latitud_rad) * Math.Cos(Longitud_rad);
			Y = (N + Height) * Math.Cos(Latitud_rad) * Math.Sin(Longitud_rad);
			// Z uses N(1 - e2) rather than N because the ellipsoid's polar axis is shorter than
			// its equatorial axis.
			Z = ((N * (1 - e2)) + Height) * Math.Sin(Latitud_rad);
		}
		/// <summary>
		/// Closed-form, non-iterative conversion. A1 is a first latitude estimate from Z and R, the
		/// distance from the polar axis. A2 and B2 add eccentricity corrections so one atan gives
		/// geodetic latitude. Height is the normal's length from the axis minus the radius of
		/// curvature N.
		/// </summary>
		private static void Transformation_From_Cartesian_To_LatLong(double a, double f, double X, double Y, double Z, ref double Latitude, ref double Longitude, ref double Height)
		{ //Cartesian coordinates to geographic
			double M_PI = 3.14159265358979;
			// container of pi
			double Latitude_gd;

			Latitude_gd = Latitude * M_PI / 180; //*** Latitud was input as degrees, Latitud_rad as radians
			double e2;
			e2 = f * (2 - f); //Eccentricity of ellipsoid, squared
			double N;
			double R = Math.Sqrt((X * X + Y * Y));
			double B1 = (Z / (R * Math.Sqrt(1 - e2))); //Matematisk eller gonometrisk uträkning 1
			double A1 = Math.Atan(B1); //Matematisk eller gonometrisk uträkning 2
			Longitude = (180 / M_PI) * Math.Atan(Y / X); //Exakt metod
			double A2 = Z + (a * e2) / Math.Sqrt(1 - e2) * Math.Sin(A1) * Math.Sin(A1) * Math.Sin(A1); //Matematisk eller gonometrisk uträkning 4
			double B2 = R - a * e2 * Math.Cos(A1) * Math.Cos(A1) * Math.Cos(A1); //Matematisk eller gonometrisk uträkning 5
			Latitude_gd = Math.Atan(A2 / B2); //Matematisk eller gonometrisk uträkning 6A
			Latitude = (180 / M_PI) * Math.Atan(A2 / B2); //Exakt, ek.1.12
			N = a / Math.Sqrt(1 - e2 * Math.Sin(Latitude_gd) * Math.Sin(Latitude_gd)); //*** Earth's radius as function of lattitude
			Height = ((R / Math.Cos(Latitude_gd)) - N);
		}
		/// <summary>
		/// Gauss–Krüger forward projection. A series in e2 turns geodetic latitude into conformal
		/// latitude C, and longitude becomes the offset E from the central meridian Phi. D and G
		/// are the spherical transverse-Mercator coordinates, which a series in the third
		/// flattening n then corrects. X grows northward from D and Y eastward from G.
		/// </summary>
		private static  void Transformation_LatLong_To_SwedishGridRT90(double a, double f, double Latitude, double Longitude, ref double X, ref double Y)
		{ //Geographic to Swedish Grid RT90
			// local variables
			double Phi;
			double delta_Lambda;
			double delta_Phi;
			double A;
			double B;
			double C;
			double D;
			double E;
			double F;
			double G;

			double M_PI = 3.14159265358979;
			// container of pi

			// Transformation variables
			Phi = 15.80827777756585 * M_PI / 180;
			delta_Lambda = Longitude * M_PI / 180;
			delta_Phi = Latitude * M_PI / 180;
			A = 0;
			// B is added to Y, so a point on the central meridian (E = 0, hence F = 0 and G = 0)
			// gets Y = 1500000.
			B = 1500000;

			double e2;
			double k0;

			// Scale factor on the central meridian; 1 means no reduction.
			k0 = 1;
			double n;
			n = f / (2 - f);
			// a is replaced by the rectifying radius, scaled from the semimajor axis by a series
			// in n; X and Y below are multiples of it.
			a = a / (1 + n) * (1 + (Math.Pow(n, 2) / 4) + (Math.Pow(n, 4) / 64));

			e2 = f * (2 - f); //Eccentricity of ellipsoid, squared

			double O;
			O = e2;
			double P;
			P = (5 * Math.Pow(e2, 2) - Math.Pow(e2, 3)) / 6;
			double Q;
			Q = (104 * Math.Pow(e2, 3) - 45 * Math.Pow(e2, 4)) / 120;
			double R;
			R = 0 * (1237 * Math.Pow(e2, 4));

			C = delta_Phi - Math.Sin(delta_Phi) * Math.Cos(delta_Phi) * (O + P * Math.Pow(Math.Sin(delta_Phi), 2) + Q * Math.Pow(Math.Sin(delta_Phi), 4) + R * Math.Pow(Math.Sin(delta_Phi), 6));

			E = delta_Lambda - Phi;
			// D is the latitude-like spherical transverse-Mercator term, atan(tan C / cos E).
			D = Math.Atan(Math.Tan(C) / Math.Cos(E));


			F = Math.Cos(C) * Math.Sin(E);
			// G is atanh(F), written as half the log of (1+F)/(1-F). F reaches ±1 only 90 degrees
			// from the central meridian, where the log diverges.
			G = Math.Log((1 + F) / (1 - F)) / 2;

			double L;
			// L, P2, Q2 and R2 are the forward series coefficients in n for the 2nd, 4th, 6th and
			// 8th harmonics of D and G.
			L = (n / 2 - (2 * Math.Pow(n, 2)) / 3 + (5 * Math.Pow(n, 3)) / 16 + (41 * Math.Pow(n, 4)) / 180);
			double P2;
			P2 = ((13 * Math.Pow(n, 2)) / 48 - (3 * Math.Pow(n, 3)) / 5 + (557 * Math.Pow(n, 4)) / 1440);
			double Q2;
			Q2 = ((61 * Math.Pow(n, 3)) / 240 - (103 * Math.Pow(n, 4)) / 140);
			double R2;
			R2 = (49561 * Math.Pow(n, 4)) / 161280;
			X = (A + k0 * a * (D + L * Math.Sin(2 * D) * Cosh(2 * G) + P2 * Math.Sin(4 * D) * Cosh(4 * G) + Q2 * Math.Sin(6 * D) * Cosh(6 * G) + R2 * Math.Sin(8 * D) * Cosh(8 * G)));
			Y = (B + k0 * a * (G + L * Math.Cos(2 * D) * Sinh(2 * G) + P2 * Math.Cos(4 * D) * Sinh(4 * G) + Q2 * Math.Cos(6 * D) * Sinh(6 * G) + R2 * Math.Cos(8 * D) * Sinh(8 * G)));
		}
		private static void Transformation_LatLong_To_SWEREF99TM(double a, double f, double Latitude, double Longitude, double X, double Y)
		{ //To Swedish Grid SWEREF99TM
			// local variables
			double Phi;
			double delta_Lambda;
			double delta_Phi;
			double A;
			double B;
			double C;
			double D;
			double E;
			double F;
			double G;

			double M_PI = 3.14159265358979;
			// container of pi
			// Transformation variables
			Phi = 15 * M_PI / 180;
			delta_Lambda = Longitude * M_PI / 180;
			delta_Phi = Latitude * M_PI / 180;
			A = 0;
			// B is added to Y, giving 500000 on the central meridian.
			B = 500000;



			double n;

			
			double k0;
			// Scale factor 0.9996 on the central meridian.
			k0 = 0.9996;

			double e2;
			e2 = f * (2 - f); //Eccentricity of ellipsoid, squared
			n = f / (2 - f);
			a = a / (1 + n) * (1 + Math.Pow(0 * n, 2) + Math.Pow(0 * n, 4));

			double O;
			O = e2;
			double P;
			P = 0 * (Math.Pow(5 * e2, 2) - Math.Pow(e2, 3));
			double Q;
			Q = 0 * (Math.Pow(104 * e2, 3) - Math.Pow(45 * e2, 4));
			double R;
			R = 0 * Math.Pow(1237 * e2, 4);

			C = delta_Phi - Math.Sin(delta_Phi) * Math.Cos(delta_Phi) * (O + Math.Pow(P * Math.Sin(delta_Phi), 2) + Math.Pow(Q * Math.Sin(delta_Phi), 4) + Math.Pow(R * Math.Sin(delta_Phi), 6));



			E = delta_Lambda - Phi;
			D = Math.Atan(Math.Tan(C) / Math.Cos(E));
			F = Math.Cos(C) * Math.Sin(E);
			G = Math.Log((1 + F) / (1 - F)) / 2;

			double S2;
			S2 = 0 * n - Math.Pow(0 * n, 2) + Math.Pow(0 * n, 3) + Math.Pow(0 * n, 4);
			double T2;
			T2 = Math.Pow(0 * n, 2) - Math.Pow(0 * n, 3) + Math.Pow(0 * n, 4);
			double U2;
			U2 = Math.Pow(0 * n, 3) - Math.Pow(0 * n, 4);
			double W2;
			W2 = Math.Pow(0 * n, 4);

			X = (k0 * a) * (D + S2 * Math.Sin(2 * D) * Cosh(2 * G) + T2 * Math.Sin(4 * D) * Cosh(4 * G) + U2 * Math.Sin(6 * D) * Cosh(6 * G) + W2 * Math.Sin(8 * D) * Cosh(8 * G));
			Y = B + k0 * a * (G + S2 * Math.Cos(2 * D) * Sinh(2 * G) + T2 * Math.Cos(4 * D) * Sinh(4 * G) + U2 * Math.Cos(6 * D) * Sinh(6 * G) + W2 * Math.Cos(8 * D) * Sinh(8 * G));
		}
		/// <summary>
		/// Inverse Gauss–Krüger projection. X and Y, minus the offsets A and B, are divided by the
		/// scale factor and rectifying radius to get j and m. The series K, L, N2, P then strips
		/// the ellipsoidal harmonics to give D and E. F is the conformal latitude and H the central
		/// meridian plus the offset G. A series in e2 turns F into geodetic latitude, and both
		/// results are returned in degrees. Example: X = 0, Y = 1500000 gives j = m = 0, hence F =
		/// G = 0, latitude 0 and longitude 15.80827777756585 degrees.
		/// </summary>
		private static void  Transformation_SwedishGridRT90_To_LatLong(double a, double f, double X, double Y, ref double Latitude, ref double Longitude)
		{ //Swedish Grid RT90 to geographic
			// local variables
			double Phi;
			double delta_X;
			double delta_Y;
			double k1;
			double k2;
			double A;
			double B;
			double D;
			double E;
			double F;
			double G;
			double H;

			double M_PI = 3.14159265358979;
			// container of pi
			// Transformation variables
			Phi = 15.80827777756585 * M_PI / 180;
			A = 0;
			B = 1500000;
			delta_X = X - A;
			// Y is measured from the offset B, so an easting of 1500000 lies on the central
			// meridian.
			delta_Y = Y - B;
			k1 = 1;
			k2 = 1;

			double n;
			n = f / (2 - f);
			double a1;
			// Same rectifying-radius formula as the forward projection, so this inverse undoes
			// that scaling.
			a1 = a / (1 + n) * (1 + (Math.Pow(n, 2) / 4) + (Math.Pow(n, 4) / 64));

			double j;

			j = delta_X / (k1 * a1);
			double m;
			m = delta_Y / (k2 * a1);

			double e2;
			e2 = f * (2 - f); //Eccentricity of ellipsoid, squared

			double K;
			K = n / 2 - (2 * Math.Pow(n, 2)) / 3 + (37 * Math.Pow(n, 3)) / 96 - Math.Pow(n, 4) / 360;
			double L;
			L = Math.Pow(n, 2) / 48 + Math.Pow(n, 3) / 15 - (437 * Math.Pow(n, 4)) / 1440;
			double N2;
			N2 = (17 * Math.Pow(n, 3)) / 480 - (37 * Math.Pow(n, 4)) / 840;
			double P;
			P = (4397 * Math.Pow(n, 4)) / 161280;


			double O;
			// O, Q, R and S3 convert conformal latitude back to geodetic latitude as a series in
			// e2.
			O = e2 + Math.Pow(e2, 2) + Math.Pow(e2, 3) + Math.Pow(e2, 4);

			double Q;
			Q = -(7 * Math.Pow(e2, 2) + 17 * Math.Pow(e2, 3) + 30 * Math.Pow(e2, 4)) / 6;
			double R;
			R = (224 * Math.Pow(e2, 3) + 889 * Math.Pow(e2, 4)) / 120;
			double S3;
			S3 = (4279 * Math.Pow(e2, 4)) / -1260;

			D = j - K * Math.Sin(2 * j) * Cosh(2 * m) - L * Math.Sin(4 * j) * Cosh(4 * m) - N2 * Math.Sin(6 * j) * Cosh(6 * m) - P * Math.Sin(8 * j) * Cosh(8 * m);
			E = m - K * Math.Cos(2 * j) * Sinh(2 * m) - L * Math.Cos(4 * j) * Sinh(4 * m) - N2 * Math.Cos(6 * j) * Sinh(6 * m) - P * Math.Cos(8 * j) * Sinh(8 * m);

			// The Arcsin argument stays within [-1, 1] because |sin D| ≤ 1 ≤ cosh E.
			F = Arcsin(Math.Sin(D) / Cosh(E));
			G = Math.Atan(Sinh(E) / Math.Cos(D));
			// H is longitude in radians: the central meridian plus the offset G.
			H = Phi + G;
			
			Latitude = F + Math.Sin(F) * Math.Cos(F) * (O + Q * Math.Pow(Math.Sin(F), 2) + R * Math.Pow(Math.Sin(F), 4) + S3 * Math.Pow(Math.Sin(F), 6));
			Longitude = (180 / M_PI) * H;
			Latitude = (180 / M_PI) * Latitude;
		}
		/// <summary>
		/// This is the inverse of the SWEREF99 TM grid projection; it returns degrees.
		/// </summary>
		private static void  Transformation_SWEREF99TM_To_LatLong(double a, double f, double X, double Y, ref double Latitude, ref double Longitude)
		{ //From Swedish Grid SWEREF99TM
			// local variables
			double Phi;
			double delta_X;
			double delta_Y;
			double k1;
			double k2;
			double A;
			double B;
			double D;
			double E;
			double F;
			double G;
			double H;

			double M_PI = 3.14159265358979;
			// container of pi
			// Transformation variables
			Phi = 15 * M_PI / 180;
			A = 0;
			B = 500000;
			delta_X = X - A;
			delta_Y = Y - B;
			k1 = 0.9996;
			// Both scale factors are 0.9996, so j and m are divided by 0.9996·a1; the remaining
			// steps match the RT90 inverse. Example: X = 0, Y = 500000 gives latitude 0 and
			// longitude 15 degrees.
			k2 = 0.9996;

			double n;
			n = f / (2 - f);
			double a1;
			a1 = a / (1 + n) * (1 + (Math.Pow(n, 2) / 4) + (Math.Pow(n, 4) / 64));

			double j;

			j = delta_X / (k1 * a1);

			double m;
			m = delta_Y / (k2 * a1);

			double e2;
			e2 = f * (2 - f); //Eccentricity of ellipsoid, squared

			double K;
			// K, L, N2 and P are the inverse series coefficients in n.
			K = n / 2 - (2 * Math.Pow(n, 2)) / 3 + (37 * Math.Pow(n, 3)) / 96 - Math.Pow(n, 4) / 360;
			double L;
			L = Math.Pow(n, 2) / 48 + Math.Pow(n, 3) / 15 - (437 * Math.Pow(n, 4)) / 1440;
			double N2;
			N2 = (17 * Math.Pow(n, 3)) / 480 - (37 * Math.Pow(n, 4)) / 840;
			double P;
			P = (4397 * Math.Pow(n, 4)) / 161280;


			double O;
			O = e2 + Math.Pow(e2, 2) + Math.Pow(e2, 3) + Math.Pow(e2, 4);
			double Q;
			Q = -(7 * Math.Pow(e2, 2) + 17 * Math.Pow(e2, 3) + 30 * Math.Pow(e2, 4)) / 6;
			double R;
			R = (224 * Math.Pow(e2, 3) + 889 * Math.Pow(e2, 4)) / 120;
			double S3;
			S3 = (4279 * Math.Pow(e2, 4)) / -1260;

			D = j - K * Math.Sin(2 * j) * Cosh(2 * m) - L * Math.Sin(4 * j) * Cosh(4 * m) - N2 * Math.Sin(6 * j) * Cosh(6 * m) - P * Math.Sin(8 * j) * Cosh(8 * m);
			E = m - K * Math.Cos(2 * j) * Sinh(2 * m) - L * Math.Cos(4 * j) * Sinh(4 * m) - N2 * Math.Cos(6 * j) * Sinh(6 * m) - P * Math.Cos(8 * j) * Sinh(8 * m);

			// Math.Asin is used here instead of the local Arcsin; the two agree for arguments in
			// [-1, 1].
			F = Math.Asin(Math.Sin(D) / Cosh(E));
			G = Math.Atan(Sinh(E) / Math.Cos(D));
			H = Phi + G;
			
			Latitude = F + Math.Sin(F) * Math.Cos(F) * (O + Q * Math.Pow(Math.Sin(F), 2) + R * Math.Pow(Math.Sin(F), 4) + S3 * Math.Pow(Math.Sin(F), 6));
			Longitude = (180 / M_PI) * H;
			Latitude = (180 / M_PI) * Latitude;
		}
		/// <summary>
		/// Seven-parameter similarity transform. It rotates X1, Y1, Z1 by the small angles rotx,
		/// roty and rotz, scales by 1 + s and adds dx, dy and dz. Its parameters are close to the
		/// negatives of those in Transformation_RT90_To_SWEREF99, so the two are approximate
		/// inverses.
		/// </summary>
		private static void  Transformation_SWEREF99_To_RT90(double X1, double Y1, double Z1, ref double X2, ref double Y2, ref double Z2)
		{ //SWEREFik 99 to RT90k
			double M_PI = 3.14159265358979;
			double dx = -414.0978567149;
			double dy = -41.3381489658;
			double dz = -603.0627177516;

			double rotx = -1.7100868628 * M_PI / (1296000); // SVERIKE
			double roty = 4.282693037 * M_PI / (1296000);   // SVERIKE
			double rotz = -14.0454419032 * M_PI / (1296000); // SVERIKE

			double s = 0; // s is set to 0 due to official documents..

			// Each output is its translation plus one row of the rotation matrix applied to the
			// input vector. With s = 0 the scale factor is exactly 1.
			X2 = dx + (1 + s) * ((Math.Cos(roty) * Math.Cos(rotz) * X1) + (((Math.Cos(rotx) * Math.Sin(rotz)) + (Math.Sin(rotx) * Math.Sin(roty) * Math.Cos(rotz))) * Y1) + (((-Math.Cos(rotx) * Math.Sin(roty) * Math.Cos(rotz)) + (Math.Sin(rotx) * Math.Sin(rotz))) * Z1));
			Y2 = dy + (1 + s) * ((-Math.Cos(roty) * Math.Sin(rotz) * X1) + (((Math.Cos(rotx) * Math.Cos(rotz)) - (Math.Sin(rotx) * Math.Sin(roty) * Math.Sin(rotz))) * Y1) + (((Math.Cos(rotx) * Math.Sin(roty) * Math.Sin(rotz)) + (Math.Sin(rotx) * Math.Cos(rotz))) * Z1));
			Z2 = dz + (1 + s) * ((Math.Sin(roty) * X1) + (-Math.Sin(rotx) * Math.Cos(roty) * Y1) + (Math.Cos(rotx) * Math.Cos(roty) * Z1));
		}
		/// <summary>
		/// Same matrix formula as the reverse direction, with the RT90-to-SWEREF99 parameter set;
		/// the RT90-to-latitude/longitude chain calls it.
		/// </summary>
		private static void  Transformation_RT90_To_SWEREF99(double X1, double Y1, double Z1, ref double X2, ref double Y2, ref double Z2)
		{ //RT90,official transformation parameters
			double M_PI = 3.14159265358979;
				double dx = 414.1055246174;
				double dy = 41.3265500042;
				double dz = 603.0582474221;

				double rotx = 1.7102326754 * M_PI / (1296000); // SVERIKE
				double roty = -4.282634811 * M_PI / (1296000);   // SVERIKE
				double rotz = 14.0454596572 * M_PI / (1296000); // SVERIKE

				double s = 0; // s is set to 0 due to official documents..

				X2 = dx + (1 + s) * ((Math.Cos(roty) * Math.Cos(rotz) * X1) + (((Math.Cos(rotx) * Math.Sin(rotz)) + (Math.Sin(rotx) * Math.Sin(roty) * Math.Cos(rotz))) * Y1) + (((-Math.Cos(rotx) * Math.Sin(roty) * Math.Cos(rotz)) + (Math.Sin(rotx) * Math.Sin(rotz))) * Z1));
				Y2 = dy + (1 + s) * ((-Math.Cos(roty) * Math.Sin(rotz) * X1) + (((Math.Cos(rotx) * Math.Cos(rotz)) - (Math.Sin(rotx) * Math.Sin(roty) * Math.Sin(rotz))) * Y1) + (((Math.Cos(rotx) * Math.Sin(roty) * Math.Sin(rotz)) + (Math.Sin(rotx) * Math.Cos(rotz))) * Z1));
				Z2 = dz + (1 + s) * ((Math.Sin(roty) * X1) + (-Math.Sin(rotx) * Math.Cos(roty) * Y1) + (Math.Cos(rotx) * Math.Cos(roty) * Z1));
		}
		/// <summary>
		/// With every rotation angle and s at zero, the matrix reduces to identity, so each output
		/// is just the input plus dx, dy or dz.
		/// </summary>
		private static void  OziTransformation_RT90_To_SWEREF99(double X1, double Y1, double Z1, double X2, double Y2, double Z2)
		{ //RT90, alternative parameters
			double dx = 498;
			double dy = -36;
			double dz = 568;
			double rotx = 0;
			double roty = 0;
			double rotz = 0;
			double s = 0;

			X2 = dx + (1 + s) * ((Math.Cos(roty) * Math.Cos(rotz) * X1) + (((Math.Cos(rotx) * Math.Sin(rotz)) + (Math.Sin(rotx) * Math.Sin(roty) * Math.Cos(rotz))) * Y1) + (((-Math.Cos(rotx) * Math.Sin(roty) * Math.Cos(rotz)) + (Math.Sin(rotx) * Math.Sin(rotz))) * Z1));
			Y2 = dy + (1 + s) * ((-Math.Cos(roty) * Math.Sin(rotz) * X1) + (((Math.Cos(rotx) * Math.Cos(rotz)) - (Math.Sin(rotx) * Math.Sin(roty) * Math.Sin(rotz))) * Y1) + (((Math.Cos(rotx) * Math.Sin(roty) * Math.Sin(rotz)) + (Math.Sin(rotx) * Math.Cos(rotz))) * Z1));
			Z2 = dz + (1 + s) * ((Math.Sin(roty) * X1) + (-Math.Sin(rotx) * Math.Cos(roty) * Y1) + (Math.Cos(rotx) * Math.Cos(roty) * Z1));
		}
		/// <summary>
		/// Translation-only counterpart of OziTransformation_RT90_To_SWEREF99, with each offset
		/// negated.
		/// </summary>
		private static void  OziTransformation_SWEREF99_To_RT90(double X1, double Y1, double Z1, double X2, double Y2, double Z2)
		{ //SWEREFik 99, alternative parameters
			double dx = -498;
			double dy = 36;
			double dz = -568;
			double rotx = 0;
			double roty = 0;
			double rotz = 0;
			double s = 0;

			X2 = dx + (1 + s) * ((Math.Cos(roty) * Math.Cos(rotz) * X1) + (((Math.Cos(rotx) * Math.Sin(rotz)) + (Math.Sin(rotx) * Math.Sin(roty) * Math.Cos(rotz))) * Y1) + (((-Math.Cos(rotx) * Math.Sin(roty) * Math.Cos(rotz)) + (Math.Sin(rotx) * Math.Sin(rotz))) * Z1));
			Y2 = dy + (1 + s) * ((-Math.Cos(roty) * Math.Sin(rotz) * X1) + (((Math.Cos(rotx) * Math.Cos(rotz)) - (Math.Sin(rotx) * Math.Sin(roty) * Math.Sin(rotz))) * Y1) + (((Math.Cos(rotx) * Math.Sin(roty) * Math.Sin(rotz)) + (Math.Sin(rotx) * Math.Cos(rotz))) * Z1));
			Z2 = dz + (1 + s) * ((Math.Sin(roty) * X1) + (-Math.Sin(rotx) * Math.Cos(roty) * Y1) + (Math.Cos(rotx) * Math.Cos(roty) * Z1));
		}
		/// <summary>
		/// Forward projection with its own offsets A and B, scale k0 and central meridian Phi; A is
		/// added to X and B to Y.
		/// </summary>
		private static void  Transformation_LatLong_To_UserDefinedGrid(double a, double f, double Latitude, double Longitude, double X, double Y)
		{ //For user defined tree coordinates
			// local variables
			double Phi;
			double delta_Lambda;
			double delta_Phi;
			double A;
			double B;
			double C;
			double D;
			double E;
			double F;
			double G;

			double M_PI = 3.14159265358979;
			// container of pi
			// Transformation variables
			Phi = 15.806283333333333 * M_PI / 180;
			delta_Lambda = Longitude * M_PI / 180;
			delta_Phi = Latitude * M_PI / 180; //***Latitude is input in degrees; delta_Phi is radians.
			A = -668;
			B = 1500064.1;

			double e2;
			double k0;
			double a1;


			k0 = 1.0000056;
			double n;
			n = f / (2 - f);
			a1 = a / (1 + n) * (1 + Math.Pow(0 * n, 2) + Math.Pow(0 * n, 4));

			e2 = f * (2 - f); //Eccentricity of ellipsoid, squared

			double O;
			O = e2;
			double P;
			P = 0 * (Math.Pow(5 * e2, 2) - Math.Pow(e2, 3));
			double Q;
			Q = 0 * (Math.Pow(104 * e2, 3) - Math.Pow(45 * e2, 4));
			double R;
			R = 0 * Math.Pow(1237 * e2, 4);

			C = delta_Phi - Math.Sin(delta_Phi) * Math.Cos(delta_Phi) * (O + P * Math.Pow(Math.Sin(delta_Phi), 2) + Q * Math.Pow(Math.Sin(delta_Phi), 4) + R * Math.Pow(Math.Sin(delta_Phi), 6));

			E = delta_Lambda - Phi;
			D = Math.Atan(Math.Tan(C) / Math.Cos(E));


			F = Math.Cos(C) * Math.Sin(E);
			G = Math.Log((1 + F) / (1 - F)) / 2;

			double L;
			L = 0 * n - Math.Pow(0 * n, 2) + Math.Pow(0 * n, 3) + Math.Pow(0 * n, 4);
			double P2;
			P2 = Math.Pow(0 * n, 2) - Math.Pow(0 * n, 3) + Math.Pow(0 * n, 4);
			double Q2;
			Q2 = Math.Pow(0 * n, 3) - Math.Pow(0 * n, 4);
			double D2;
			D2 = Math.Pow(0 * n, 4);
			X = A + k0 * a1 * (D + L * Math.Sin(2 * D) * Cosh(2 * G) + P2 * Math.Sin(4 * D) * Cosh(4 * G) + Q2 * Math.Sin(6 * D) * Cosh(6 * G) + D2 * Math.Sin(8 * D) * Cosh(8 * G));
			Y = B + k0 * a1 * (G + L * Math.Cos(2 * D) * Sinh(2 * G) + P2 * Math.Cos(4 * D) * Sinh(4 * G) + Q2 * Math.Cos(6 * D) * Sinh(6 * G) + D2 * Math.Cos(8 * D) * Sinh(8 * G));
		}
		#endregion //Coordinate transformation functions
	}
	/// <summary>
	/// Geodetic coordinates in degrees, as produced by RT90toWGS84 and consumed by WGS84toRT90.
	/// </summary>
	public struct WGS84
	{
		public double Longitude;
		public double Latitude;
	}
	/// <summary>
	/// Grid coordinates in which X is the northward value and Y the eastward value including the
	/// 1500000 offset, as the RT90 projection methods use them.
	/// </summary>
	public struct RT90
	{
		public double X;
		public double Y;
	}
	/// <summary>
	/// TM grid coordinates read by SWEREF99toRT90, with X northward and Y eastward including the
	/// 500000 offset.
	/// </summary>
	public struct SWEREF99
	{
		public double X;
		public double Y;
	}
	
}
