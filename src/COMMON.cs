/*
 * Static geometry and numeric helpers: vector products, normalization and rotation, rounding, bit
 * tests, a pivoting linear solver and a Jacobi eigen-solver, least-squares line and parabola fits,
 * beam projections and intersections, and totals over edge paths. The path helpers treat a path as
 * a list of tEdge whose index 0 holds the terminal edge. RecalculatePath writes running totals
 * into each edge's end node, walking from the last element toward index 0. The parabola fit builds
 * its normal-equation matrix, solves it through bLineSys, then hands the same matrix to
 * bOwnVectorsByJacobi to spread six alternative parabolas along its eigenvectors. Callers supply
 * every output array, and pA, pB and pC need at least six slots.
 */
using Dijkstra;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

public class COMMON
{
    /// <summary>
    /// Dot product of A and B; e.g. (1,2,3)·(4,5,6) = 4 + 10 + 18 = 32.
    /// </summary>
    static public double ScalarMultiplication(double xA, double yA, double zA, double xB, double yB, double zB)
    {
        return xA * xB + yA * yB + zA * zB;
    }

    // Normalizing the 2D-vector by magnitude (=1)
    static public Boolean bNormilize(ref double xV, ref double yV)
    {
        double denom = Math.Sqrt(Math.Pow(xV, 2) + Math.Pow(yV, 2));
        // Vectors shorter than 1e-15 are left unchanged and reported as false, so there is no
        // division by a value near zero.
        if (denom < 1e-15) 
            return false;
        xV /= denom;
        yV /= denom;
        return true;
    }


    /// <summary>
    /// Rounds half up at Level decimal places: it multiplies by 10 Level times, floors after adding
    /// 0.5, then multiplies by 0.1 the same number of times. E.g. 2.346 at Level 2 becomes 234.6,
    /// floor(235.1) = 235, then about 2.35. Level 0 or below rounds to an integer.
    /// </summary>
    static public double MyRound(double Value, int Level) // rounding of value with necessary level
    {
        for (int j = 0; j <= Level - 1; j++)
        {
            Value *= 10;
        }

        Value = Math.Floor(Value + 0.5);

        for (int j = 0; j <= Level - 1; j++)
        {
            Value *= 0.1;
        }

        return Value;
    }

    // compare the two pathes
    static public Boolean bIsTwoPathesEqual(List<tEdge> pPath0, List<tEdge> pPath1)
    {
        int i;

        // Paths of different length are unequal; otherwise edges are compared with != position by
        // position, so the same edges in another order count as different.
        if (pPath0.Count != pPath1.Count) return false;

        for (i = 0; i < pPath0.Count; i++)
        {
            if (pPath0[i] != pPath1[i]) return false;
        }

        return true;
    }

    // calculate the total PP by using PPFree!!!!
    static public double GetTotalPPFreeForPath(List<tEdge> pPath)
    {
        double Total = 0;

        // Sums PPFree over every edge; an empty path gives 0.
        for (int i = 0; i < pPath.Count; i++) Total += pPath[i].PPFree;

        return Total;
    }

    // calculate the total PP by using PP!!!!
    static public double GetTotalPPForPath(List<tEdge> pPath)
    {
        double Total = 0;

        // Same summation as above but over PP.
        for (int i = 0; i < pPath.Count; i++) Total += pPath[i].PP;

        return Total;
    }

    // calculate the total geographical Length
    static public double GetTotalLengthForPath(List<tEdge> pPath)
    {
        double Total = 0;

        for (int i = 0; i < pPath.Count; i++) Total += pPath[i].Length;

        return Total;
    }

    static public tNode GetTerminalNodeOfPath(List<tEdge> pPath)
    {
        // Index 0 holds the last edge of the path, so its end node is the terminal; an empty list
        // makes the indexer throw.
        return pPath[0].pNodeEnd;
    }

    // recalculate data in the pathnodes
    static public void RecalculatePath(List<tEdge> pPath)
    {
        double AccumLength = 0;
        double AccumCost = 0;
        double AccumPPFree = 0;
        double AccumPP = 0;

        // Walks from the last element to index 0, so each end node receives its own edge plus all
        // edges stored after it. With Length values 3, 5, 2 at indices 0, 1, 2, the nodes get 2, 7
        // and 10, and pPath[0].pNodeEnd holds the whole path total.
        for (int i = pPath.Count - 1; i >= 0; i--)
        {
            AccumLength += pPath[i].Length;
            AccumCost += pPath[i].Cost;
            AccumPPFree += pPath[i].PPFree;
            AccumPP += pPath[i].PP;

            pPath[i].pNodeEnd.AccumLength = AccumLength;
            pPath[i].pNodeEnd.AccumCost = AccumCost;
            pPath[i].pNodeEnd.AccumPPFree = AccumPPFree;
            pPath[i].pNodeEnd.AccumPP = AccumPP;
        }
    }

    /// <summary>
    /// Ten colours, so valid indices run from 0 to 9.
    /// </summary>
    public static Color[] pColors = { Color.Red, Color.Blue, Color.Green, Color.Yellow, Color.Brown, Color.Magenta, Color.Pink, Color.Lime, Color.Aquamarine, Color.Violet };

    // da - poisk reschenya sistemi
    static public Boolean bLineSys(double[,] ppAA, double[] pBB, double[] pDD, int N)
    {
        // Solves ppAA·x = pBB for N unknowns into pDD by Gaussian elimination with full pivoting.
        // It works on copies, so ppAA and pBB stay untouched. It returns false on a near-zero
        // pivot or on a caught exception.
        double d, max;
        int c, c1, c2;

        double[,] ppMatrix = new double[N, N];
        double[] pColumn = new double[N];

        // copi
        for (c = 0; c < N; c++)
        {
            pColumn[c] = pBB[c];
            for (c1 = 0; c1 < N; c1++) ppMatrix[c, c1] = ppAA[c, c1];
        }

        // Records which original unknown each column stands for, since column swaps reorder the
        // unknowns; the final loop maps the solution back through it.
        int[] pTranspositionVector = new int[N];
        for (c = 0; c < N; c++) pTranspositionVector[c] = c;



        // Each step finds the largest entry in the remaining lower-right block and swaps it onto
        // the diagonal. Example: A = [[1,2],[3,4]], b = [5,6]. Pivot 4 at (1,1) swaps both row and
        // column, giving [[4,3],[2,1]], b = [6,5] and permutation [1,0]. Ratio 0.5 gives row 1 =
        // [0,−0.5] and b1 = 2. Back substitution then gives −4 and 4.5, stored as pDD = [−4, 4.5].
        for (c = 0; c < N; c++)
        {
            max = ppMatrix[c, c];
            int kmax = c;
            int lmax = c;
            for (int k = c; k < N; k++)
                for (int l = c; l < N; l++)
                {
                    if (Math.Abs(ppMatrix[k, l]) > max)
                    {
                        max = Math.Abs(ppMatrix[k, l]);
                        kmax = k;
                        lmax = l;
                    }
                }

            // Row swaps also swap the right-hand side so each equation keeps its own constant.
            if (kmax != c)
            {
                for (int k = 0; k < N; k++)
                {
                    d = ppMatrix[c, k];
                    ppMatrix[c, k] = ppMatrix[kmax, k];
                    ppMatrix[kmax, k] = d;
                }
                d = pColumn[c];
                pColumn[c] = pColumn[kmax];
                pColumn[kmax] = d;
            }

            // Column swaps change which unknown a column stands for, so the permutation vector is
            // swapped instead of the right-hand side.
            if (lmax != c)
            {
                for (int k = 0; k < N; k++)
                {
                    d = ppMatrix[k, c];
                    ppMatrix[k, c] = ppMatrix[k, lmax];
                    ppMatrix[k, lmax] = d;
                }

                int AboutTransposition = pTranspositionVector[c];
                pTranspositionVector[c] = pTranspositionVector[lmax];
                pTranspositionVector[lmax] = AboutTransposition;
            }

            // After full pivoting the diagonal holds the largest remaining magnitude, so a value
            // below 1e-70 means the whole remaining block is effectively zero and the system has
            // no unique solution.
            if (Math.Abs(ppMatrix[c, c]) < 1e-70)
            {
                return false;
            }

            try
            {
                // Eliminates column c below the pivot. Entries left of c are already zero, so the
                // inner loop starts at c + 1 and the entry under the pivot is set to 0 directly.
                for (c2 = c + 1; c2 < N; c2++)
                {
                    if (ppMatrix[c2, c] == 0) continue;
                    double ratio = ppMatrix[c2, c] / ppMatrix[c, c];
                    for (int i = c + 1; i < N; i++)
                    {
                        ppMatrix[c2, i] -= ratio * ppMatrix[c, i];
                    }

                    ppMatrix[c2, c] = 0.0;
                    pColumn[c2] -= ratio * pColumn[c];
                }
            }
            catch { return false; }
        }

        try
        {
            // Back substitution from the last row upward, overwriting pColumn with the solution in
            // permuted order.
            for (c = N - 1; c >= 0; c--)
            {
                d = 0;
                for (c1 = c + 1; c1 <= N - 1; c1++)
                {
                    d += ppMatrix[c, c1] * pColumn[c1];
                }

                pColumn[c] = (pColumn[c] - d) / ppMatrix[c, c];
            }
        }
        catch { return false; }

        // perestanovka
        for (c = 0; c <= N - 1; c++) pDD[pTranspositionVector[c]] = pColumn[c];

        return true;
    }


    /// <summary>
    /// Cross product C = A × B written to out parameters; e.g. (1,0,0) × (0,1,0) gives (0,0,1).
    /// </summary>
    static public void VectorMultiplication(double xA, double yA, double zA, double xB, double yB, double zB, out double xC, out double yC, out double zC)
    {
        xC = yA * zB - yB * zA;
        yC = xB * zA - xA * zB;
        zC = xA * yB - xB * yA;
    }

    /// <summary>
    /// Returns only the length of the cross product, which is the area of the parallelogram spanned
    /// by A and B.
    /// </summary>
    static public double VectorMultiplication(double xA, double yA, double zA, double xB, double yB, double zB)
    {
        double xC = yA * zB - yB * zA;
        double yC = xB * zA - xA * zB;
        double zC = xA * yB - xB * yA;
        return Math.Sqrt(Math.Pow(xC, 2) + Math.Pow(yC, 2) + Math.Pow(zC, 2));
    }

    // Normalizing the 3D-vector by magnitude (=1)
    static public Boolean bNormilize(ref double X, ref double Y, ref double Z)
    {
        double denom = Math.Sqrt(Math.Pow(X, 2) + Math.Pow(Y, 2) + Math.Pow(Z, 2));
        // Uses a 1e-10 cutoff, looser than the 2D overload's 1e-15; below it the vector is left as
        // is and false is returned.
        if (denom < 1e-10) return false;
        X /= denom;
        Y /= denom;
        Z /= denom;
        return true;
    }

    static public void VectorRotate(double X, double Y, double Alpha, out double Xn, out double Yn)
    {
        double Radius, Phi;
        // Rotates (X, Y) counterclockwise by Alpha radians through polar form, keeping the radius;
        // e.g. (1,0) with Alpha = π/2 gives about (0,1).
        Radius = Math.Sqrt(Math.Pow(X, 2) + Math.Pow(Y, 2));
        Phi = Math.Atan2(Y, X);
        Xn = Radius * Math.Cos(Phi + Alpha);
        Yn = Radius * Math.Sin(Phi + Alpha);
    }
    
    // поиск первого старшего значимого бита в байте
    // перебор идет справа налево (или от младших битов к старшим)
    static public byte FindSeniorBit(int I)
    {
        // Returns the 1-based position of the highest set bit, that is, the bit length, by
        // shifting right until zero: 0 gives 0, 1 gives 1, 12 (binary 1100) gives 4.
        int Itemp = I;
        byte Result = 0;

        while (Itemp != 0)
        {
            Result++;
            Itemp >>= 1;
        }

        return Result;
    }

    // поиск количества порядка старшего бита, по положению 
    // перебор также идет справа налево (или от младших битов к старшим)
    static public byte GiveBitOfPosition(int I, byte Position)
    {
        int Itemp = I;

        // Position is 1-based like FindSeniorBit, with bit 1 the lowest; e.g. I = 12 at Position 3
        // shifts by 2 to 3 and returns 1.
        Itemp >>= Position - 1;
        return (byte)(Itemp & 1);
    }

    // approx-ие по МНК линейной ф-и y=Ax+B
    static public Boolean bApproxLineral(double[] pXX, double[] pYY, int Amount, ref double A, ref double B, ref double Sigma0)
    {
        // Fits y = A·x + B by least squares, solving the 2×2 normal equations with Cramer's rule.
        // Sigma0 receives the residual standard deviation with Amount − 1 in the denominator.
        double Sxx = 0, Sx = 0, Sxy = 0, Sy = 0, Syy = 0, Sn = 0;
        double det, dA, dB;
        double SigmaT2;
        int i;

        // Fewer than three points are rejected.
        if (Amount < 3) return false;

        for (i = 0; i < Amount; i++)
        {
            Sxx += pXX[i] * pXX[i];
            Sx += pXX[i];
            Sxy += pYY[i] * pXX[i];
            Sy += pYY[i];
            Syy += pYY[i] * pYY[i];
        }

        Sn = Amount;

        det = Sxx * Sn - Sx * Sx;
        dA = Sxy * Sn - Sy * Sx;
        dB = Sxx * Sy - Sx * Sxy;

        // det equals n·Σx² − (Σx)², which is near zero when all x values are almost equal, so no
        // unique line exists.
        if (Math.Abs(det) < 1e-5) return false;

        A = dA / det;
        B = dB / det;

        // Expands Σ(A·x + B − y)² from the accumulated sums to avoid a second pass; if that is not
        // positive, the residuals are summed directly. Example: points (0,1), (1,3), (2,5) give
        // det = 15 − 9 = 6, dA = 12, dB = 6, so A = 2 and B = 1. The fit is exact, so the expanded
        // sum is 0 and the direct loop also gives Sigma0 = 0.
        if ((SigmaT2 = (A * A * Sxx + Sn * B * B + Syy + 2 * A * B * Sx - 2 * A * Sxy - 2 * B * Sy) / (Amount - 1)) > 0.0) Sigma0 = Math.Sqrt(SigmaT2);
        else
        {
            Sigma0 = 0;
            for (i = 0; i < Amount; i++)
            {
                Sigma0 = Sigma0 + Math.Pow(A * pXX[i] + B - pYY[i], 2);
            }
            Sigma0 = Math.Sqrt(Sigma0 / (Amount - 1));
        }

        return true;
    }

    // approx-ие по МНК параболической ф-и y=ax2+bx+c
    static public Boolean bParabolicApproximationAndSixOwnParabolas(double[] pX, double[] pY, int Amount, ref double aRes, ref double bRes, ref double cRes, ref double Sigma0, double FactorSum0, double[] pA, double[] pB, double[] pC)
    {
        // Fits y = a·x² + b·x + c by least squares, then builds six alternative parabolas by
        // stepping the fitted coefficients both ways along each eigenvector of the normal matrix.
        double sumX4 = 0;
        double sumX3 = 0;
        double sumX2 = 0;
        double sumX = 0;
        double sumX2Y = 0;
        double sumXY = 0;
        double sumY = 0;

        // Empty input is rejected here; other degenerate inputs surface as a false result from
        // bLineSys.
        if (Amount == 0) return false;

        for (int k = 0; k < Amount; k++)
        {
            sumX4 += Math.Pow(pX[k], 4);
            sumX3 += Math.Pow(pX[k], 3);
            sumX2 += Math.Pow(pX[k], 2);
            sumX += pX[k];
            sumX2Y += pY[k] * Math.Pow(pX[k], 2);
            sumXY += pY[k] * pX[k];
            sumY += pY[k];
        }

        double[,] pMatrix = new double[3, 3];
        double[,] pOwnVectors = new double[3, 3];
        double[] pColumn = new double[3];
        double[] pAnswer = new double[3];
        double Divergency = 0;
        double[] pOwnFactors = new double[3];

        // Normal equations XᵀX·(a,b,c) = Xᵀy, one row each for the x², x and constant columns. The
        // matrix is symmetric, which the Jacobi routine relies on.
        pMatrix[0, 0] = sumX4;
        pMatrix[0, 1] = sumX3;
        pMatrix[0, 2] = sumX2;
        pColumn[0] = sumX2Y;

        pMatrix[1, 0] = sumX3;
        pMatrix[1, 1] = sumX2;
        pMatrix[1, 2] = sumX;
        pColumn[1] = sumXY;

        pMatrix[2, 0] = sumX2;
        pMatrix[2, 1] = sumX;
        pMatrix[2, 2] = Amount;
        pColumn[2] = sumY;

        if (!bLineSys(pMatrix, pColumn, pAnswer, 3)) return false;

        aRes = pAnswer[0];
        bRes = pAnswer[1];
        cRes = pAnswer[2];

        double SquaredResidual;
        for (int k = 0; k < Amount; k++)
        {
            SquaredResidual = Math.Pow((aRes * Math.Pow(pX[k], 2) + bRes * pX[k] + cRes) - pY[k], 2);
            Divergency += SquaredResidual;
        }

        // Unlike bApproxLineral, this root mean square divides by Amount, not Amount − 1.
        Sigma0 = Math.Sqrt(Divergency / Amount);

        // Reuses the unchanged pMatrix; bLineSys worked on a copy, so the original normal matrix
        // is still there.
        if (!bOwnVectorsByJacobi(pMatrix, pOwnVectors, pOwnFactors, 3)) return false;

        for (int k = 0; k < 3; k++)
        {
            // The step grows with the total squared residual and FactorSum0 and shrinks in
            // directions with a large eigenvalue. E.g. FactorSum0 = 1, Divergency = 8 and
            // eigenvalue 2 give a step of 2. Row k of pOwnVectors is the direction, matching the
            // transposed layout the Jacobi routine returns.
            double PowerOfVectorA = Math.Sqrt(FactorSum0 * Divergency / pOwnFactors[k]);
        
            // Even slots hold the plus step and odd slots the minus step, filling indices 0 to 5.
            pA[2 * k] = aRes + PowerOfVectorA * pOwnVectors[k, 0];
            pB[2 * k] = bRes + PowerOfVectorA * pOwnVectors[k, 1];
            pC[2 * k] = cRes + PowerOfVectorA * pOwnVectors[k, 2];

            pA[2 * k + 1] = aRes - PowerOfVectorA * pOwnVectors[k, 0];
            pB[2 * k + 1] = bRes - PowerOfVectorA * pOwnVectors[k, 1];
            pC[2 * k + 1] = cRes - PowerOfVectorA * pOwnVectors[k, 2];
        }
        return true;
    }

    /// <summary>
    /// Diagonalizes a symmetric N×N matrix with Jacobi rotations, each pass zeroing the largest
    /// off-diagonal entry until all are below 1e-10. The rotations are accumulated into
    /// ppOwnVectors. On return pOwnFactors holds the eigenvalues, and row k of ppOwnVectors holds
    /// the unit eigenvector for pOwnFactors[k]. ppMatrix itself is only copied.
    /// </summary>
    static public Boolean bOwnVectorsByJacobi(double[,] ppMatrix, double[,] ppOwnVectors, double[] pOwnFactors, int N)
    {
        double[,] ppT = new double[N, N];
        double[,] ppMatrixT = new double[N, N];
        double[,] ppSi = new double[N, N];
        double[,] ppSiT = new double[N, N];
        double dAlpha, d1, d2, d3;
        int S = 0, k, l, S1 = 0;

        // Starts the eigenvector accumulator as the identity matrix.
        for (k = 0; k < N; k++)
        {
            for (l = 0; l < N; l++)
            {
                ppOwnVectors[k, l] = 0;
                if (k == l) ppOwnVectors[k, l] = 1;
            }
        }

        for (k = 0; k < N; k++)
        {
            for (l = 0; l < N; l++)
            {
                ppMatrixT[k, l] = ppMatrix[k, l];
            }
        }

        while (true)
        {
            // Scans only the upper triangle, relying on symmetry, for the off-diagonal entry of
            // largest magnitude; CONST.EMPTY marks that no entry has been taken yet.
            S = CONST.EMPTY;
            for (k = 0; k < N; k++)
            {
                for (l = k + 1; l < N; l++)
                {
                    if (S == CONST.EMPTY || Math.Abs(ppMatrixT[k, l]) > Math.Abs(ppMatrixT[S, S1]))
                    {
                        S = k;
                        S1 = l;
                    }
                }
            }

            // Stops once the largest off-diagonal magnitude falls under 1e-10.
            if (Math.Abs(ppMatrixT[S, S1]) < 1e-10) break;

            d1 = ppMatrixT[S, S];
            d2 = ppMatrixT[S1, S1];
            d3 = ppMatrixT[S, S1];

            // Angle that zeroes entry (S, S1) under SiᵀA·Si: tan 2α = 2·a(S,S1) / (a(S1,S1) −
            // a(S,S)). Equal diagonal entries need α = π/4.
            if (Math.Abs(d2 - d1) > 1e-10) dAlpha = 0.5 * Math.Atan(2 * d3 / (d2 - d1));
            else dAlpha = Math.PI / 4;

            for (k = 0; k < N; k++)
            {
                for (l = 0; l < N; l++)
                {
                    if (k == S && l == S) ppSi[k, l] = Math.Cos(dAlpha);
                    else if (k == S && l == S1) ppSi[k, l] = Math.Sin(dAlpha);
                    else if (k == S1 && l == S) ppSi[k, l] = -Math.Sin(dAlpha);
                    else if (k == S1 && l == S1) ppSi[k, l] = Math.Cos(dAlpha);
                    else if (k == l) ppSi[k, l] = 1; else ppSi[k, l] = 0;
                }
            }

            for (k = 0; k < N; k++)
            {
                for (l = 0; l < N; l++)
                {
                    ppSiT[k, l] = ppSi[l, k];
                }
            }

            // Applies the similarity transform Siᵀ·A·Si through the scratch matrix ppT, then
            // forces the target pair to exact zero to drop rounding residue.
            MultMatrix(ppSiT, ppMatrixT, ppT, N);
            MultMatrix(ppT, ppSi, ppMatrixT, N);
            ppMatrixT[S, S1] = 0;
            ppMatrixT[S1, S] = 0;

            // Accumulates V = V·Si, so the columns of V are the eigenvectors until the transpose
            // below.
            MultMatrix(ppOwnVectors, ppSi, ppT, N);
            for (k = 0; k < N; k++)
            {
                for (l = 0; l < N; l++)
                {
                    ppOwnVectors[k, l] = ppT[k, l];
                }
            }
        }

        // sobstvennie factorii
        for (k = 0; k < N; k++)
        {
            pOwnFactors[k] = ppMatrixT[k, k];
        }

        // right view for array ownvectors[] N*N
        for (k = 0; k < N; k++)
        {
            // Transposes in place so each row holds one eigenvector, the layout the parabola fit
            // reads.
            for (l = k + 1; l < N; l++)
            {
                d1 = ppOwnVectors[l, k];
                ppOwnVectors[l, k] = ppOwnVectors[k, l];
                ppOwnVectors[k, l] = d1;
            }
        }

        return true;
    }

    // проекция точки на луч
    static public tPoint ProjectionToBeam(tTripleAnglePoint pBeam, tPoint pPoint)
    {
        // Projects the point onto the line through the beam origin along its (Get_zX, Get_zY,
        // Get_zZ) direction, with pPoint's N, E, A taken as x, y, z. t is the dot product of the
        // offset with the direction; the result lies on the line only if that direction has unit
        // length. t is not clamped, so points behind the origin land on the backward extension.
        double xB = pBeam.GetXor();
        double yB = pBeam.GetYor();
        double zB = pBeam.GetZor();
        double uxB = pBeam.Get_zX();
        double uyB = pBeam.Get_zY();
        double uzB = pBeam.Get_zZ();

        double xP = pPoint.N;
        double yP = pPoint.E;
        double zP = pPoint.A;

        double t = (xP - xB) * uxB + (yP - yB) * uyB + (zP - zB) * uzB;

        return (new tPoint(xB + t * uxB, yB + t * uyB, zB + t * uzB));
    }
    
    // проекция луча на луч
    static public tPoint ProjectionBeamToBeam(tTripleAnglePoint pBeam0, tTripleAnglePoint pBeam1)
    {
        // Returns the point on beam 0 closest to the line of beam 1; the formula treats both
        // directions as unit vectors.
        double xB0, yB0, zB0; // points
        double xB1, yB1, zB1;
        double t0;

        xB0 = pBeam0.GetXor();
        yB0 = pBeam0.GetYor();
        zB0 = pBeam0.GetZor();
        xB1 = pBeam1.GetXor();
        yB1 = pBeam1.GetYor();
        zB1 = pBeam1.GetZor();

        double ui0ui1 = ScalarMultiplication(pBeam0.Get_zX(), pBeam0.Get_zY(), pBeam0.Get_zZ(), pBeam1.Get_zX(), pBeam1.Get_zY(), pBeam1.Get_zZ());
        // Near-parallel beams, with |cos| above 0.999, have no stable closest point, so the origin
        // of beam 0 is returned.
        if (Math.Abs(ui0ui1) > 0.999)
        {
            return pBeam0.GetOriginPoint();
        }
        
        double t0t1 = ScalarMultiplication(pBeam0.Get_zX(), pBeam0.Get_zY(), pBeam0.Get_zZ(), xB1 - xB0, yB1 - yB0, zB1 - zB0);
        double t0t2 = ScalarMultiplication(pBeam1.Get_zX(), pBeam1.Get_zY(), pBeam1.Get_zZ(), xB1 - xB0, yB1 - yB0, zB1 - zB0);

        // With d = origin1 − origin0 and c = u0·u1, the closest-approach conditions give t0 =
        // (u0·d − c·u1·d) / (1 − c²). E.g. beam 0 along x from the origin and beam 1 along y from
        // (5,0,3) give c = 0, t0 = 5 and the point (5,0,0).
        t0 = (t0t1 - t0t2 * ui0ui1) / (1 - ui0ui1 * ui0ui1);

        return (new tPoint(xB0 + t0 * pBeam0.Get_zX(), yB0 + t0 * pBeam0.Get_zY(), zB0 + t0 * pBeam0.Get_zZ()));
    }

    // отношение между лучей и плоскостью - пересечение
    static public tPoint GetBeamToPlaneIntersection(tTripleAnglePoint pNormal, tTripleAnglePoint pBeam)
    {
        // Intersects the beam with the plane through pNormal's origin perpendicular to its
        // direction. It returns null when the beam runs parallel to the plane. t may be negative,
        // giving a point behind the beam origin, and the (float) casts cut each coordinate to
        // single precision.
        double t, Denominator;
        tPoint Intersection = new tPoint();

        Denominator = (pNormal.Get_zX() * pBeam.Get_zX() + pNormal.Get_zY() * pBeam.Get_zY() + pNormal.Get_zZ() * pBeam.Get_zZ());
        if (Math.Abs(Denominator) < 1e-15) return null;

        t = (pNormal.Get_zX() * (pNormal.GetXor() - pBeam.GetXor()) + pNormal.Get_zY() * (pNormal.GetYor() - pBeam.GetYor()) + pNormal.Get_zZ() * (pNormal.GetZor() - pBeam.GetZor())) / Denominator;

        Intersection.N = (float)(pBeam.GetXor() + t * pBeam.Get_zX());
        Intersection.E = (float)(pBeam.GetYor() + t * pBeam.Get_zY());
        Intersection.A = (float)(pBeam.GetZor() + t * pBeam.Get_zZ());

        return Intersection;
    }


    // multiplication of the two square matrixes
    static public void MultMatrix(double[,] ppFirst, double[,] ppSecond, double[,] ppResult, int N)
    {
        // Computes ppResult = ppFirst·ppSecond. ppResult must be a different array from both
        // inputs, because entries are written while the inputs are still being read, which is why
        // the Jacobi code routes its products through ppT.
        double t;

        for (int i = 0; i < N; i++)
        {
            for (int j = 0; j < N; j++)
            {
                t = 0;
                for (int k = 0; k < N; k++)
                {
                    t += ppFirst[i, k] * ppSecond[k, j];
                }
                ppResult[i, j] = t;
            }
        }
    }

 
    // making of common byte for searching of the path for the moment
    static public byte MakeCommonByte(int I, int J, int K, int AmountOfChilds)
    {
        // Packs AmountOfChilds above three flag bits: bit 2 for I == 1, bit 1 for J == 1, bit 0
        // for K == 1. E.g. 2 children with I = 1 and K = 1 give 16 | 4 | 1 = 21. AmountOfChilds
        // keeps all its bits only up to 31, since the shift stays within a byte.
        byte abySign = 0;
        abySign = (byte)AmountOfChilds;
        abySign <<= 3;
        if (I == 1) abySign |= 4;
        if (J == 1) abySign |= 2;
        if (K == 1) abySign |= 1;

        return abySign;
    }

    // trigonometric equation A*sin(a)+B*cos(a)+C=0
    static public Boolean bSinCosEquation(double A, double B, double C, out double Alpha1, out double Alpha2)
    {
        // Rewrites A·sin a + B·cos a as R·cos(a − Phase), with R = √(A² + B²) and Phase = atan2(A,
        // B), so cos(a − Phase) = −C/R. Both roots are wrapped once into the range −π to π. E.g. A
        // = 1, B = 0, C = 0 gives Phase = π/2 and roots π and 0.
        Alpha1 = 0;
        Alpha2 = 0;
        double Phase, D;

        Phase = Math.Atan2(A, B);

        D = -C / Math.Sqrt(Math.Pow(A, 2) + Math.Pow(B, 2));
        // No real angle exists when |−C/R| exceeds 1; both outputs then stay 0.
        if (Math.Abs(D) > 1) return false;

        Alpha1 = Math.Acos(D) + Phase;
        Alpha2 = -Math.Acos(D) + Phase;

        if (Alpha1 > Math.PI) Alpha1 -= 2 * Math.PI;
        else if (Alpha1 < -Math.PI) Alpha1 += 2 * Math.PI;

        if (Alpha2 > Math.PI) Alpha2 -= 2 * Math.PI;
        else if (Alpha2 < -Math.PI) Alpha2 += 2 * Math.PI;

        return true;
    }
} 
