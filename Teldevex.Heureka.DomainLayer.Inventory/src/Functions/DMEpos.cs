/*
 * Estimates a point in the plane from three measured distances to three fixed poles at the corners
 * of an equilateral triangle centred on the origin, then derives an outward-adjusted position and
 * distance and a bearing. The constructor does all the work once: ENKEL builds a start point from
 * pairwise circle intersections, Dist refines it by Newton iteration on relative squared distance
 * residuals, and failure falls back to the start point. AdjustPos and CalcAngel then fill the
 * result fields, which the properties expose. Every array is indexed from 1, with slot 0 left
 * unused.
 */
using System;

namespace Teldevex.Heureka.DomainLayer.Inventory.Functions
{
    public class DMEpos
    {
        /// <summary>
        /// Bearing in degrees clockwise from the positive north (Y) axis, in the range 0 to 360,
        /// taken from the unadjusted position.
        /// </summary>
        private double _Angel;

        /// <summary>
        /// Fixed length that, together with the tree radius, is added to the solved distance when
        /// adjusting.
        /// </summary>
        private const double IntrumentLength = .06;
        /// <summary>
        /// Equals the solved distance plus 0.06 plus half of treeDiameter/1000.
        /// </summary>
        private double _DistDMEadjust;
        private double _DistDME;


        /// <summary>
        /// Solved position pushed radially outward by the instrument length plus tree radius.
        /// </summary>
        private double _PosEastDMEadjust;
        private double _PosNorthDMEadjust;

        private double _PosEastDME;
        private double _PosNorthDME;


        /// <summary>
        /// posA, posB and posC are the distances to poles 1, 2 and 3 in that order; treeDiameter
        /// affects only the adjusted values.
        /// </summary>
        public DMEpos(double posA, double posB, double posC, double treeDiameter)
        {
            // Length 4 so indices 1 to 3 match the 1-based loops in Dist and ENKEL.
            double[] XP = new double[4];
            double[] YP = new double[4];
            double[] D = new double[4]; //Distances
            double X0 = 0;
            double Y0 = 0;
            double X = 0;
            double Y = 0;
            int IFEL = 0;
            double[] MFEL = new double[4];
            double CORR = 0;

            //Angel Triangle poles

            XP[1] = -1;
            // The triangle has side 2 and its centroid at the origin, so pole 3 sits at y = 2/√3
            // and each pole is about 1.155 from the origin.
            YP[1] = -1/ System.Math.Sqrt(3d);
             XP[2] = 1;
             YP[2] = YP[1];
             XP[3] = 0;
             YP[3] = System.Math.Sqrt(3d) + YP[1];

            D[1] = posA;
            D[2] = posB;
            D[3] = posC;

            // ENKEL, called inside Dist, writes the start point into X0 and Y0; Dist writes the
            // refined point into X and Y and a status into IFEL.
            Dist(XP, YP, D, ref X0, ref Y0, ref X, ref Y, ref IFEL, ref MFEL, ref CORR);
            // When the iteration fails (X and Y left at -99, or NaN), the start estimate is used.
            if (IFEL != 0 || double.IsNaN(X) || double.IsNaN(Y)) { X = X0; Y = Y0; }
            // Stored before AdjustPos and CalcAngel because CalcAngel reads these fields.
            _PosEastDME = X;
            _PosNorthDME = Y;
            AdjustPos(X, Y, treeDiameter);

            CalcAngel();
        
        }

        public double Angel { get => _Angel; set => _Angel = value; }

        /// <summary>
        /// Picks the quadrant from the signs of east and north. For example, east 1 and north -1
        /// gives atan(-1) = -45, so 180 - 45 = 135. When east is 0 with north negative, or north is
        /// 0 with east negative, no branch matches and _Angel keeps its current value, which is 0
        /// for a new object.
        /// </summary>
        private void CalcAngel()
        {
            if (_PosEastDME >= 0 & _PosNorthDME >= 0)
            {
                // North 0 with positive east gives atan(+∞) = 90; both zero gives 0/0, so the
                // bearing is NaN.
                _Angel = System.Math.Atan(_PosEastDME / _PosNorthDME) / System.Math.PI * 180;
            }
            else if (_PosEastDME > 0 & _PosNorthDME < 0)
            {
                _Angel = 180 + System.Math.Atan(_PosEastDME / _PosNorthDME) / System.Math.PI * 180.0;
            }
            else if (_PosEastDME < 0 & _PosNorthDME < 0)
            {
                _Angel = 180 + System.Math.Atan(_PosEastDME / _PosNorthDME) / System.Math.PI * 180.0;
            }
            else if (_PosEastDME < 0 & _PosNorthDME > 0)
            {
                // Negative atan values here give bearings between 270 and 360.
                _Angel = 360 + System.Math.Atan(_PosEastDME / _PosNorthDME) / System.Math.PI * 180.0;
            }
        }

        /// <summary>
        /// Scales the point by (1 + extra/r), so its distance from the origin grows by the extra
        /// length. Example: (3, 4) with diameter 200 gives radius 0.1, extra 0.16, r 5 and adj
        /// 0.032, so the result is (3.096, 4.128) at distance 5.16.
        /// </summary>
        private void AdjustPos(double X0, double Y0, double treeDiameter)
        {
            
            double radi = (treeDiameter / 1000 / 2);
            double instrumentLength = IntrumentLength + radi;
            double r= System.Math.Sqrt(X0* X0 + Y0 * Y0);


            // When r is 0, adj is infinite and the adjusted coordinates become NaN (0 × ∞).
            double adj = instrumentLength / r ;

            _PosEastDMEadjust = (System.Math.Abs(adj) + 1) * X0;
            _PosNorthDMEadjust = (System.Math.Abs(adj) + 1) * Y0;

            _DistDMEadjust = instrumentLength + r;
            _DistDME = r;
            


        }


        public double DistDMEadjust
        {
            get => _DistDMEadjust;
            set => _DistDMEadjust = value;
        }

        public double DistDME
        {
            get => _DistDME;
            set => _DistDME = value;
        }


        public double PosEastDMEadjust
        {
            get => _PosEastDMEadjust;
            set => _PosEastDMEadjust = value;
        }

        public double PosNorthDMEadjust
        {
            get => _PosNorthDMEadjust;
            set => _PosNorthDMEadjust = value;
        }

        public double PosEastDME
        {
            get => _PosEastDME;
            set => _PosEastDME = value;
        }

        public double PosNorthDME
        {
            get => _PosNorthDME;
            set => _PosNorthDME = value;
        }


        /// <summary>
        /// Minimises the sum over poles of ((squared distance − D²)/D²)² with Newton steps from the
        /// ENKEL start point. It returns IFEL 0 on success, 1 after more than 20 iterations and 2
        /// on a singular system; X and Y stay -99 on both failures. On success it also fills MFEL
        /// and CORR.
        /// </summary>
        void Dist(double[] XP, double[] YP, double[] D, ref double X0, ref double Y0, ref double X, ref double Y, ref int IFEL, ref double[] MFEL, ref double CORR)
        {
            /*
       TITLE  DIST.
       C               RUTIN FOR BERAKNING AV POSITIONEN X,Y AV DEN
       C               PUNKT FRAN VILKEN VINKLARNA MATTS
       C               VID INPUT GES PUNKTERNA X(i),Y(i) OCH DIAMETERN D(i)
       C               SOM LIGGER PA MATT-TRADENS CENTRUM
       C               VID OUTPUT FAS MAXIMUM LIKELIHOOD ESTIMATORERNAS
       C               VARDEN X,Y ,  M(1), M(2) OCH KORRELATIONEN MELLAN DEM
       */

            const int ITMX = 20;
            // Tolerance for the step size; the residual-change test uses FEL/100.
            const double FEL = 0.000001;
            double H1, H2, H3, H4, H5, AS, BS, BT, BU, BV, FS, FT, FX, FY, ARG, SFS, SFSD;
            int I, J;

            
            // -99 marks "no result" for the caller when an early return happens.
            IFEL = 0;
            X = -99;
            Y = -99;
            ENKEL(XP, YP, D, ref X0, ref Y0);
            SFS = 0;
            
            // Residual sum at the start point, used as the baseline for the first relative-change
            // test.
            for (J = 1; J <= 3; J++)
            {
                AS = D[J] * D[J];
                BU = X0 - XP[J];
                BV = Y0 - YP[J];
                FS = (BU * BU + BV * BV - AS) / AS;
                SFS += FS * FS;
            }

            SFSD = SFS;
            int iter = 0;
            BS = X0;
            BT = Y0;
            while (true)
            {
                iter += 1;
                if (iter > ITMX)
                {
                    IFEL = 1;
                    return;
                }

                H1 = 0;
                H2 = 0;
                H3 = 0;
                H4 = 0;
                FX = 0;
                FY = 0;

                // H1 and H2 are a quarter of the gradient of the residual sum; H3, H4, FX and FY
                // are their partial derivatives, forming the 2×2 matrix of the Newton system.
                for (J = 1; J <= 3; J++)
                {

                    AS = D[J] * D[J];
                    H5 = AS * AS;
                    BU = BS - XP[J];
                    BV = BT - YP[J];
                    H1 = H1 + BU * BU * BU / H5 + BU * BV * BV / H5 - BU / AS;
                    H2 = H2 + BV * BV * BV / H5 + BV * BU * BU / H5 - BV / AS;
                    H3 = H3 + 3.0 * BU * BU / H5 + BV * BV / H5 - 1.0 / AS;
                    H4 = H4 + 2.0 * BU * BV / H5;
                    FX = FX + 2 * BU * BV / H5;
                    FY = FY + 3 * BV * BV / H5 + BU * BU / H5 - 1.0 / AS;
                }

                // Determinant of that matrix; exactly zero means no unique step.
                ARG = H3 * FY - H4 * FX;
                if (ARG == 0)
                {
                    IFEL = 2;
                    return;
                }

                // Cramer's rule for the step (FS, FT) solving matrix × step = −(H1, H2); FX and FY
                // are then reused to hold the new point.
                FS = (H2 * H4 - H1 * FY) / ARG;
                FT = (H1 * FX - H2 * H3) / ARG;
                FX = BS + FS;
                FY = BT + FT;

                // The step is measured relative to the coordinate when its magnitude exceeds 1,
                // and absolutely otherwise; the larger of the two measures counts.
                if (System.Math.Abs(BS) > 1)
                {
                    ARG = System.Math.Abs(FS / BS);
                }
                else
                {
                    ARG = System.Math.Abs(FS);
                }

                if (System.Math.Abs(BT) > 1)
                {
                    AS = System.Math.Abs(FT / BT);
                }
                else
                {
                    AS = System.Math.Abs(FT);
                }

                if (AS > ARG)
                {
                    ARG = AS;
                }

                // Written as !(ARG > FEL), so a NaN step also ends the loop.
                if (!(ARG > FEL))
                {
                    break;
                }

                BS = FX;
                BT = FY;
                

                SFS = 0;

                for (J = 1; J <= 3; J++)
                {
                    AS = D[J] * D[J];
                    BU = BS - XP[J];
                    BV = BT - YP[J];
                    FS = (BU * BU + BV * BV - AS) / AS;
                    SFS += FS * FS;
                }

                // Second stop: the residual sum changed by less than 1e-8 relative. If SFSD is 0,
                // the quotient is NaN or infinite, the test fails and the loop continues.
                ARG = System.Math.Abs((SFS - SFSD) / SFSD);
                if (ARG < FEL / 100)
                {
                    X = FX;
                    Y = FY;
                    break;
                }

                SFSD = SFS;
            }

            // Both break paths arrive here with the latest candidate in FX and FY.
            X = FX;
            Y = FY;

            //Calculate the two standard deviations and the correlation
            SFS = 0.0;
            H3 = 0.0;
            H4 = 0.0;
            FS = 0.0;
            for (J = 1; J <= 3; J++)
            {
                AS = D[J] * D[J];
                BU = X - XP[J];
                BV = Y - YP[J];
                BT = AS * AS;
                H3 += BU * BU / BT;
                H4 += BV * BV / BT;
                FS += BU * BV / BT;
                FT = (BU * BU + BV * BV - AS) / AS;
                SFS += FT * FT;
            }

            // H3, H4 and FS are the entries of the normal matrix at the solution; ARG is its
            // determinant.
            ARG = H3 * H4 - FS * FS;
            BU = SFS * H4;
            if (BU > 0)
            {
                // Uses the inverse-matrix diagonal term H4/ARG scaled by the residual sum; a
                // non-positive product gives 0 instead.
                MFEL[1] = .5 * System.Math.Sqrt(BU / ARG);
            }
            else
            {
                MFEL[1] = 0.0;
            }

            BV = SFS * H3;
            if (BV > 0)
            {
                MFEL[2] = .5 * System.Math.Sqrt(BV / ARG);
            }
            else
            {
                MFEL[2] = 0.0;
            }

            // Root-sum-square of the two coordinate deviations.
            MFEL[3] = System.Math.Sqrt(MFEL[1] * MFEL[1] + MFEL[2] * MFEL[2]);
            if (BU > 0.0 & BV > 0.0)
            {
                // Correlation from the off-diagonal term; it is set only when both deviations are
                // positive.
                CORR = -FS / System.Math.Sqrt(H3 * H4);
                SFS = System.Math.Sqrt(SFS);
            }
            else
            {
                CORR = 0.0;
                SFS = 0.0;
            }
        }

        /// <summary>
        /// Intersects the circles around each pole pair (1,2), (1,3) and (2,3), each pair giving
        /// two candidate points. Of the 2×2×2 picks of one candidate per pair, it keeps the one
        /// whose three points lie closest to their own centroid and returns that centroid.
        /// </summary>
        void ENKEL(double[] XP, double[] YP, double[] D, ref double X, ref double Y)
        {
            double edif, difdg;
            int I, J;
            int K1 = 0, K2 = 0, K3 = 0;
            double[][] A = new double[3][];
            double[][] B = new double[3][];

            for (int i = 0; i < A.Length; i++) { A[i] = new double[4]; B[i] = new double[4]; }
            double[] DUM = new double[3];
            double[] DUM2 = new double[3];

            edif = 5000; // large number so that edif > difdif in first calculation
            double AS = XP[1];
            double BS = YP[1];
            double R1 = D[1];
            double X2 = XP[2];
            double Y2 = YP[2];
            double B2 = D[2];

            SKPCIRK(AS, BS, R1, X2, Y2, B2, ref DUM, ref DUM2);
            A[1][1] = DUM[1];
            A[2][1] = DUM[2];
            B[1][1] = DUM2[1];
            B[2][1] = DUM2[2];

            X2 = XP[3];
            Y2 = YP[3];
            B2 = D[3];
       
            SKPCIRK(AS, BS, R1, X2, Y2, B2, ref DUM, ref DUM2);
            A[1][2] = DUM[1];
            A[2][2] = DUM[2];
            B[1][2] = DUM2[1];
            B[2][2] = DUM2[2];

            // X2, Y2 and B2 still hold pole 3 from the previous call, so this call intersects
            // poles 2 and 3.
            AS = XP[2];
            BS = YP[2];
            R1 = D[2];
            SKPCIRK(AS, BS, R1, X2, Y2, B2, ref DUM, ref DUM2);
           A[1][3] = DUM[1];
            A[2][3] = DUM[2];
            B[1][3] = DUM2[1];
            B[2][3] = DUM2[2];

            for (I = 1; I <= 2; I++)
            {
                for (J = 1; J <= 2; J++)
                {
                    for (int K = 1; K <= 2; K++)
                    {
                        X = (A[I][1] + A[J][2] + A[K][3]) / 3;
                        Y = (B[I][1] + B[J][2] + B[K][3]) / 3;

                        double dif1 = A[I][1] - X; 
                        double dif2 = A[J][2] - X;
                        double dif3 = A[K][3] - X;
                        double dif4 = B[I][1] - Y;
                        double dif5 = B[J][2] - Y;
                        double dif6 = B[K][3] - Y;
                        difdg = dif1 * dif1 + dif4 * dif4 + dif2 * dif2 + dif5 * dif5 + dif3 * dif3 + dif6 * dif6;
                        // Strict < keeps the first of equal spreads, and a NaN spread is never
                        // chosen. If no pick beats 5000, K1 to K3 stay 0, and the all-zero row 0
                        // yields the origin.
                        if (difdg < edif)
                        {
                            K1 = I;
                            K2 = J;
                            K3 = K;
                            edif = difdg;
                        }
                    }
                }
            }

            X = (A[K1][1] + A[K2][2] + A[K3][3]) / 3;
            Y = (B[K1][1] + B[K2][2] + B[K3][3]) / 3;
        }
        /// <summary>
        /// Returns two points for circles around (X1,Y1) and (X2,Y2); in the non-crossing cases
        /// both points are the same. HY is the centre distance, which is 2 for every pole pair
        /// here.
        /// </summary>
        void SKPCIRK(double X1, double Y1, double R1, double X2, double Y2, double R2, ref double[] XS, ref double[] YS)
        {
            double ARG;
            double AS = X2 - X1;
            double BS = Y2 - Y1;
            double HY = System.Math.Sqrt(AS * AS + BS * BS);
            // Separate or touching circles give the point at fraction R1/(R1+R2) along the centre
            // line; for example, R1 0.5, R2 1 and HY 2 give a point 0.667 from centre 1.
            if (R1 + R2 <= HY)
            {
                ARG = R1 / (R1 + R2);
                XS[1] = X1 + ARG * AS;
                XS[2] = XS[1];
                YS[1] = Y1 + ARG * BS;
                YS[2] = YS[1];
            }
            else
            {
                // Circle 1 lies inside circle 2. The point is placed on the line from centre 2
                // through centre 1, at distance HY + R1 + (R2 − R1 − HY)/(R1 + R2) from centre 2.
                if (R2 >= R1 + HY)
                {
                    ARG = (HY + R1 + (R2 - R1 - HY) / (R2 + R1)) / HY;
                    XS[1] = X2 - ARG * AS;
                    XS[2] = XS[1];
                    YS[1] = Y2 - ARG * BS;
                    YS[2] = YS[1];
                }
                else
                {
                    // Mirror case with circle 2 inside circle 1, measured from centre 1.
                    if (R1 >= R2 + HY)
                    {
                        ARG = (HY + R2 + (R1 - R2 - HY) / (R2 + R1)) / HY;
                        XS[1] = X1 + ARG * AS;
                        XS[2] = XS[1];
                        YS[1] = Y1 + ARG * BS;
                        YS[2] = YS[1];
                    }
                    else
                    {
                        // FX is the distance from centre 1 to the chord along the centre line and
                        // ARG the half-chord. For example, R1 = R2 = √2 and HY 2 give FX 1 and ARG
                        // 1.
                        double FX = (R1 * R1 - R2 * R2 + HY * HY) / (2 * HY);
                        ARG = R1 * R1 - FX * FX;
                        // Rounding can make R1² − FX² slightly negative for nearly tangent
                        // circles, so it is clamped to 0.
                        if (ARG > 0)
                        {
                            ARG = System.Math.Sqrt(ARG);
                        }
                        else
                        {
                            ARG = 0;
                        }

                        // The two intersections lie ±ARG perpendicular to the centre line from the
                        // chord midpoint.
                        XS[1] = X1 + FX * AS / HY - ARG * BS / HY;
                        XS[2] = X1 + FX * AS / HY + ARG * BS / HY;
                        YS[1] = Y1 + FX * BS / HY + ARG * AS / HY;
                        YS[2] = Y1 + FX * BS / HY - ARG * AS / HY;
                    }
                }
            }
        }
    }
}
