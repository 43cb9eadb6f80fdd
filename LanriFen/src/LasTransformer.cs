using System;
using System.IO;
using System.Linq;

namespace LanriFen
{
    /// <summary>
    /// 3D coordinates by value.
    /// </summary>
    public struct LasXYZ
    {
        public double X;
        public double Y;
        public double Z;

        public LasXYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public override string ToString() => $"({X}, {Y}, {Z})";
    }

    /// <summary>
    /// Rigid transformation (rotation + translation) applied to LAS coordinates.
    /// </summary>
    /// <remarks>
    /// Produced by <see cref="LasTransformer.Compute(LasXYZ[], LasXYZ[])"/> (least-squares,
    /// Kabsch) or <see cref="LasTransformer.Compute(string, double, double, double, double, double, double, System.Nullable{double}, System.Nullable{double}, System.Nullable{double})"/>
    /// (manual offsets), and consumed by <see cref="LasTransformer.Apply(string, string, LasTransform)"/>
    /// or any of the <see cref="LasTransformer.Transform(string, string, double, double, double, double, double, double, System.Nullable{double}, System.Nullable{double}, System.Nullable{double})"/>
    /// convenience overloads.
    /// </remarks>
    public sealed class LasTransform
    {
        // 3x3 rotation matrix.
        internal readonly double[,] RotationMatrix;
        // Translation vector (length 3); applied as X' = R * X + T.
        internal readonly double[] TranslationVector;

        /// <summary>
        /// Rotation matrix R as a fresh copy on each call.
        /// </summary>
        public double[,] Rotation => (double[,])RotationMatrix.Clone();

        /// <summary>Translation X component.</summary>
        public double TranslateX => TranslationVector[0];

        /// <summary>Translation Y component.</summary>
        public double TranslateY => TranslationVector[1];

        /// <summary>Translation Z component.</summary>
        public double TranslateZ => TranslationVector[2];

        /// <summary>
        /// Per-source-point spatial residual in world units: ||R*src + T - dest||.
        /// Populated by <see cref="LasTransformer.Compute(LasXYZ[], LasXYZ[])"/>;
        /// null for the offsets-only and offsets+angles overloads (no destinations to compare).
        /// </summary>
        public double[] Residuals { get; }

        /// <summary>
        /// Root-mean-square of <see cref="Residuals"/>; NaN when <see cref="Residuals"/> is null.
        /// Useful as a single-number registration-quality diagnostic.
        /// </summary>
        public double RmsResidual { get; }

        /// <summary>
        /// Constructs a transform from a rotation matrix, a translation vector and optional residuals.
        /// </summary>
        /// <param name="r">3x3 rotation matrix.</param>
        /// <param name="t">Translation vector, length 3.</param>
        /// <param name="residuals">
        /// Optional. Per-source-point spatial residual ||R*src + T - dest||. Omit (or pass null)
        /// when no destination points are available.
        /// </param>
        internal LasTransform(double[,] r, double[] t, double[] residuals = null)
        {
            RotationMatrix = r;
            TranslationVector = t;
            Residuals = residuals;
            // An empty residual array counts as absent and gives NaN, the same as null.
            if (residuals != null && residuals.Length > 0)
            {
                // Registration residuals are magnitudes, so RMS (not MeanSquareError) is the
                // appropriate cost statistic even though MSE would also capture the spread.
                double sumSq = 0.0;
                for (int i = 0; i < residuals.Length; i++) sumSq += residuals[i] * residuals[i];
                RmsResidual = Math.Sqrt(sumSq / residuals.Length);
            }
            else
            {
                RmsResidual = double.NaN;
            }
        }
    }

    /// <summary>
    /// Computes a rigid transformation and applies it to a LAS file.
    /// </summary>
    public static class LasTransformer
    {
        /// <summary>
        /// Least-squares rigid alignment of matched point pairs (Kabsch).
        /// </summary>
        public static LasTransform Compute(LasXYZ[] sourcePoints, LasXYZ[] destinationPoints)
        {
            if (sourcePoints == null) throw new ArgumentNullException(nameof(sourcePoints));
            if (destinationPoints == null) throw new ArgumentNullException(nameof(destinationPoints));
            // Two pairs fix only a line, so rotation about it is undetermined. That case goes
            // through the degenerate U path in ComputeLeftSingularVectors.
            if (sourcePoints.Length < 2)
                throw new ArgumentException("At least 2 source points are required.", nameof(sourcePoints));
            if (sourcePoints.Length != destinationPoints.Length)
                throw new ArgumentException(
                    "sourcePoints and destinationPoints must have the same length.");

            double[,] R;
            double[] T;
            ComputeRigidTransform(sourcePoints, destinationPoints, out R, out T);

            // Per-point spatial residual ||R*src + T - dest|| for every pair. The
            // LasTransform constructor folds these into RmsResidual so callers get a single
            // registration-quality number without extra iteration over the original arrays.
            int n = sourcePoints.Length;
            var residuals = new double[n];
            for (int i = 0; i < n; i++)
            {
                double dx = R[0, 0] * sourcePoints[i].X + R[0, 1] * sourcePoints[i].Y + R[0, 2] * sourcePoints[i].Z + T[0] - destinationPoints[i].X;
                double dy = R[1, 0] * sourcePoints[i].X + R[1, 1] * sourcePoints[i].Y + R[1, 2] * sourcePoints[i].Z + T[1] - destinationPoints[i].Y;
                double dz = R[2, 0] * sourcePoints[i].X + R[2, 1] * sourcePoints[i].Y + R[2, 2] * sourcePoints[i].Z + T[2] - destinationPoints[i].Z;
                residuals[i] = Math.Sqrt(dx * dx + dy * dy + dz * dz);
            }
            return new LasTransform(R, T, residuals);
        }

        /// <summary>
        /// Offsets + optional Euler-angle rotation, as final state parameters. No registration
        /// is performed; the angles are applied as given.
        /// </summary>
        /// <remarks>
        /// When any rotation angle is non-zero, the transform is a rigid-body rotation about a
        /// pivot point (the translation back to the pivot is fused into the resulting T vector).
        /// Each pivot component that is null is taken from the centre of the input file's
        /// bounding box <c>((MinX+MaxX)/2, (MinY+MaxY)/2, (MinZ+MaxZ)/2)</c>; when all three
        /// are supplied, the file is not read.
        ///
        /// When all three rotation angles are zero, the transform is a pure translation and
        /// no pivot is resolved.
        /// </remarks>
        public static LasTransform Compute(
            string inputPath,
            double translateX = 0.0,
            double translateY = 0.0,
            double translateZ = 0.0,
            double rotationDegreesX = 0.0,
            double rotationDegreesY = 0.0,
            double rotationDegreesZ = 0.0,
            double? pivotX = null,
            double? pivotY = null,
            double? pivotZ = null)
        {
            double[,] R;
            double[] T;
            // Exact zero tests decide this. Any non-zero angle, however small, triggers pivot
            // resolution and may open the input file.
            if (rotationDegreesX != 0.0 || rotationDegreesY != 0.0 || rotationDegreesZ != 0.0)
            {
                double px, py, pz;
                if (pivotX == null || pivotY == null || pivotZ == null)
                {
                    // Missing pivot components are resolved from the centre of the input file's
                    // bounding box. Users who want a rotation around the origin should pass
                    // pivotX=pivotY=pivotZ=0 explicitly.
                    if (inputPath == null)
                        throw new ArgumentNullException(nameof(inputPath), "inputPath is required to resolve the default pivot when rotation is non-zero and any pivot component is null.");
                    using (var reader = new LasReader(inputPath))
                    {
                        LasHeader h = reader.Header;
                        // Each missing component falls back on its own, so a caller may fix some
                        // pivot axes and leave the others to the bounding-box centre.
                        px = pivotX ?? (h.MinX + h.MaxX) * 0.5;
                        py = pivotY ?? (h.MinY + h.MaxY) * 0.5;
                        pz = pivotZ ?? (h.MinZ + h.MaxZ) * 0.5;
                    }
                }
                else
                {
                    px = pivotX.Value;
                    py = pivotY.Value;
                    pz = pivotZ.Value;
                }

                R = BuildRotationMatrix(rotationDegreesX, rotationDegreesY, rotationDegreesZ);
                // Fuse the pivot into the translation: p' = R * (p - pivot) + pivot + t,
                //                                       = R * p + (pivot - R * pivot + t).
                T = new double[3];
                T[0] = px - (R[0, 0] * px + R[0, 1] * py + R[0, 2] * pz) + translateX;
                T[1] = py - (R[1, 0] * px + R[1, 1] * py + R[1, 2] * pz) + translateY;
                T[2] = pz - (R[2, 0] * px + R[2, 1] * py + R[2, 2] * pz) + translateZ;
            }
            else
            {
                R = new double[,]
                {
                    { 1.0, 0.0, 0.0 },
                    { 0.0, 1.0, 0.0 },
                    { 0.0, 0.0, 1.0 },
                };
                T = new double[] { translateX, translateY, translateZ };
            }

            return new LasTransform(R, T);
        }

        /// <summary>
        /// Apply a previously computed <see cref="LasTransform"/>
        /// to a LAS file. Streams source points one at a time; supports in-place
        /// transformation when <paramref name="inputPath"/> and <paramref name="outputPath"/>
        /// resolve to the same file via <see cref="Path.GetFullPath"/> (compares case-insensitively per OrdinalIgnoreCase).
        /// </summary>
        public static void Apply(string inputPath, string outputPath, LasTransform transform)
        {
            if (inputPath  == null) throw new ArgumentNullException(nameof(inputPath));
            if (outputPath == null) throw new ArgumentNullException(nameof(outputPath));
            if (transform  == null) throw new ArgumentNullException(nameof(transform));

            ApplyTransform(inputPath, outputPath, transform.RotationMatrix, transform.TranslationVector);
        }

        /// <summary>
        /// Least-squares rigid alignment (Kabsch) and write the transformed LAS to
        /// <paramref name="outputPath"/>.
        /// </summary>
        public static void Transform(string inputPath, string outputPath,
                                     LasXYZ[] sourcePoints, LasXYZ[] destinationPoints)
        {
            if (inputPath == null) throw new ArgumentNullException(nameof(inputPath));
            if (outputPath == null) throw new ArgumentNullException(nameof(outputPath));
            Apply(inputPath, outputPath, Compute(sourcePoints, destinationPoints));
        }

        /// <summary>
        /// Manual-transform convenience wrapper: compute then apply in one call. See
        /// <see cref="Compute(string, double, double, double, double, double, double, System.Nullable{double}, System.Nullable{double}, System.Nullable{double})"/>
        /// for the semantics of translation, rotation, pivot and the bounding-box default.
        /// </summary>
        public static void Transform(
            string inputPath,
            string outputPath,
            double translateX = 0.0,
            double translateY = 0.0,
            double translateZ = 0.0,
            double rotationDegreesX = 0.0,
            double rotationDegreesY = 0.0,
            double rotationDegreesZ = 0.0,
            double? pivotX = null,
            double? pivotY = null,
            double? pivotZ = null)
        {

            if (inputPath == null) throw new ArgumentNullException(nameof(inputPath));
            if (outputPath == null) throw new ArgumentNullException(nameof(outputPath));

            LasTransform t = Compute(
                inputPath, translateX, translateY, translateZ,
                rotationDegreesX, rotationDegreesY, rotationDegreesZ,
                pivotX, pivotY, pivotZ);
            Apply(inputPath, outputPath, t);
        }

        private static void ApplyTransform(string inputPath, string outputPath,
                                           double[,] R, double[] t)
        {
            // In-place: a plain LasWriter(inputPath) would File.Create the input and destroy
            // it while the reader is still mid-stream. Write to a temp file, then
            // File.Replace it over the input at the end.
            bool sameFile = string.Equals(
                Path.GetFullPath(inputPath),
                Path.GetFullPath(outputPath),
                StringComparison.OrdinalIgnoreCase);

            // The temp file is used only for in-place writes. A separate output path is written
            // directly and is not cleaned up if an exception is thrown.
            string writePath = sameFile ? Path.GetTempFileName() : outputPath;
            try
            {
                ApplyTransformInternal(inputPath, writePath, R, t);
                if (sameFile)
                    File.Replace(writePath, outputPath, null);
            }
            catch
            {
                // On failure the temp file is removed and the exception is rethrown, so the
                // original input is left as it was.
                if (sameFile && File.Exists(writePath)) File.Delete(writePath);
                throw;
            }
        }

        private static void ApplyTransformInternal(string inputPath, string outputPath,
                                                   double[,] R, double[] t)
        {
            using (var reader = new LasReader(inputPath))
            {
                var header = reader.Header;

                // The header offset is moved by the same transform as the points. Raw integers
                // then stay near their old magnitudes and don't overflow Int32 after a large
                // translation. For example, with identity R and t = (1000, 0, 0), offset 500000
                // becomes 501000.
                double newOffX = R[0, 0] * header.XOffset + R[0, 1] * header.YOffset + R[0, 2] * header.ZOffset + t[0];
                double newOffY = R[1, 0] * header.XOffset + R[1, 1] * header.YOffset + R[1, 2] * header.ZOffset + t[1];
                double newOffZ = R[2, 0] * header.XOffset + R[2, 1] * header.YOffset + R[2, 2] * header.ZOffset + t[2];

                // Scales, version and point format are copied from the input, so the output keeps
                // the input's precision and record layout.
                using (var writer = new LasWriter(
                    outputPath,
                    header.VersionMajor, header.VersionMinor, header.PointDataFormatID,
                    header.XScale, header.YScale, header.ZScale,
                    newOffX, newOffY, newOffZ))
                {
                    // Inner-loop body mutates the LasPoint in place rather than constructing a
                    // transformed copy: the reader creates a fresh LasPoint per record so
                    // mutation has no aliasing risk.
                    while (reader.MoveToNextPoint())
                    {
                        LasPoint p = reader.CurrentPoint;
                        // The originals are cached because p.X is overwritten before p.Y and p.Z
                        // are computed, and all three rows need the untransformed X.
                        double ox = p.X, oy = p.Y, oz = p.Z;
                        p.X = R[0, 0] * ox + R[0, 1] * oy + R[0, 2] * oz + t[0];
                        p.Y = R[1, 0] * ox + R[1, 1] * oy + R[1, 2] * oz + t[1];
                        p.Z = R[2, 0] * ox + R[2, 1] * oy + R[2, 2] * oz + t[2];

                        writer.WritePoint(p);
                    }
                }
            } // LasReader.Dispose runs here: releases the FileStream before File.Replace in the caller.
        }

        // Least-squares rigid alignment of matched point pairs (Kabsch/Umeyama).
        // Minimizes sum_i ||R*src[i] + T - dst[i]||^2.
        private static void ComputeRigidTransform(LasXYZ[] src, LasXYZ[] dst,
                                                   out double[,] R, out double[] t)
        {
            int n = src.Length;

            double meanSX = 0.0, meanSY = 0.0, meanSZ = 0.0;
            double meanDX = 0.0, meanDY = 0.0, meanDZ = 0.0;
            for (int i = 0; i < n; i++)
            {
                meanSX += src[i].X; meanSY += src[i].Y; meanSZ += src[i].Z;
                meanDX += dst[i].X; meanDY += dst[i].Y; meanDZ += dst[i].Z;
            }
            // Division is hoisted out of the accumulate loop: each sum becomes a divide once
            // instead of N times. Accumulation must complete first because the deviations
            // (src[i] - mean) below depend on the final mean.
            meanSX /= n; meanSY /= n; meanSZ /= n;
            meanDX /= n; meanDY /= n; meanDZ /= n;

            // Cross-covariance H = sum_i dsrc * ddst^T (rows = src axes).
            var H = new double[3, 3];
            for (int i = 0; i < n; i++)
            {
                double dsx = src[i].X - meanSX, dsy = src[i].Y - meanSY, dsz = src[i].Z - meanSZ;
                double ddx = dst[i].X - meanDX, ddy = dst[i].Y - meanDY, ddz = dst[i].Z - meanDZ;

                H[0, 0] += dsx * ddx; H[0, 1] += dsx * ddy; H[0, 2] += dsx * ddz;
                H[1, 0] += dsy * ddx; H[1, 1] += dsy * ddy; H[1, 2] += dsy * ddz;
                H[2, 0] += dsz * ddx; H[2, 1] += dsz * ddy; H[2, 2] += dsz * ddz;
            }

            // V From the eigenvectors of H^T*H.
            var HtH = MatMul_AtA(H);
            double[] eigenvals;
            double[,] V;
            JacobiEigen3(HtH, out eigenvals, out V);
            // Sorting keeps each V column paired with its eigenvalue, so the weakest axis ends up
            // in column 2. The reflection guard below flips that column.
            SortDesc3(ref eigenvals, V);

            // U from H*V scaled by the singular values.
            var U = ComputeLeftSingularVectors(H, V, eigenvals);

            // R = V * U^T.
            R = MatMul_ABt(V, U);

            // Reflection guard: det(R) = -1 means a mirror solution fit better.
            if (Det3(R) < 0)
            {
                for (int i = 0; i < 3; i++) V[i, 2] = -V[i, 2];
                R = MatMul_ABt(V, U);
            }

            // T = mean_dst - R*mean_src.
            t = new double[3];
            t[0] = meanDX - (R[0, 0] * meanSX + R[0, 1] * meanSY + R[0, 2] * meanSZ);
            t[1] = meanDY - (R[1, 0] * meanSX + R[1, 1] * meanSY + R[1, 2] * meanSZ);
            t[2] = meanDZ - (R[2, 0] * meanSX + R[2, 1] * meanSY + R[2, 2] * meanSZ);
        }

        /// <summary>Jacobi eigendecomposition of a symmetric 3x3 matrix.</summary>
        private static void JacobiEigen3(double[,] A, out double[] vals, out double[,] vecs)
        {
            var D = (double[,])A.Clone();
            var V = new double[3, 3] { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };

            for (int iter = 0; iter < 200; iter++)
            {
                int p = 0, q = 1;
                double maxOff = Math.Abs(D[0, 1]);
                if (Math.Abs(D[0, 2]) > maxOff) { maxOff = Math.Abs(D[0, 2]); p = 0; q = 2; }
                if (Math.Abs(D[1, 2]) > maxOff) { maxOff = Math.Abs(D[1, 2]); p = 1; q = 2; }
                // Stops once the largest off-diagonal entry is below 1e-15. Otherwise the loop
                // ends after 200 rotations with the current diagonal taken as the eigenvalues.
                if (maxOff < 1e-15) break;

                // This angle zeroes D[p,q]. Each rotation touches only rows and columns p and q,
                // and r is the remaining index, because p + q + r = 3.
                double angle = 0.5 * Math.Atan2(2.0 * D[p, q], D[q, q] - D[p, p]);
                double c = Math.Cos(angle), s = Math.Sin(angle);
                int r = 3 - p - q;

                double dpp = c * c * D[p, p] - 2.0 * s * c * D[p, q] + s * s * D[q, q];
                double dqq = s * s * D[p, p] + 2.0 * s * c * D[p, q] + c * c * D[q, q];
                double dpr = c * D[p, r] - s * D[q, r];
                double dqr = s * D[p, r] + c * D[q, r];

                D[p, p] = dpp; D[q, q] = dqq;
                D[q, p] = D[p, q] = 0;
                D[r, p] = D[p, r] = dpr;
                D[r, q] = D[q, r] = dqr;

                // V accumulates the same rotations, so its columns stay the eigenvectors that
                // match the diagonal of D.
                for (int i = 0; i < 3; i++)
                {
                    double vip = V[i, p], viq = V[i, q];
                    V[i, p] = c * vip - s * viq;
                    V[i, q] = s * vip + c * viq;
                }
            }

            vals = new double[] { D[0, 0], D[1, 1], D[2, 2] };
            vecs = V;
        }

        /// <summary>Bubble-sort eigenvalues descending, swap columns of V correspondingly.</summary>
        private static void SortDesc3(ref double[] vals, double[,] V)
        {
            for (int i = 0; i < 2; i++)
                for (int j = i + 1; j < 3; j++)
                    if (vals[j] > vals[i])
                    {
                        double tmp = vals[i]; vals[i] = vals[j]; vals[j] = tmp;
                        for (int row = 0; row < 3; row++)
                        {
                            tmp = V[row, i]; V[row, i] = V[row, j]; V[row, j] = tmp;
                        }
                    }
        }

        /// <summary>Compute U (left singular vectors) via U[:,i] = H*V[:,i] / sqrt(lambda_i).</summary>
        private static double[,] ComputeLeftSingularVectors(double[,] H, double[,] V, double[] eigenvals)
        {
            var U = new double[3, 3];
            var valid = new bool[3];

            for (int col = 0; col < 3; col++)
            {
                // Negative round-off eigenvalues are clamped to zero. Singular values at or below
                // 1e-10 or a millionth of the largest leave their U column unset, as with coplanar
                // or collinear control points: round-off in H^T*H lifts their zero to near 1e-8 of
                // the largest.
                double sigma = Math.Sqrt(Math.Max(eigenvals[col], 0.0));
                if (sigma > 1e-10 && sigma > 1e-6 * Math.Sqrt(Math.Max(eigenvals[0], 0.0)))
                {
                    for (int row = 0; row < 3; row++)
                    {
                        double val = 0;
                        for (int k = 0; k < 3; k++) val += H[row, k] * V[k, col];
                        U[row, col] = val / sigma;
                    }
                    valid[col] = true;
                }
            }

            // Null columns complete U to an orthonormal basis, or R = V * U^T is not a rotation.
            // Column 0 is V's (no column is valid when all points coincide). Column 1 is V's
            // column 1 or 2, whichever lies less along column 0, made square to it. Column 2 is
            // the cross product of columns 0 and 1; the reflection guard in ComputeRigidTransform
            // settles its sign.
            for (int col = 0; col < 3; col++)
                if (!valid[col])
                {
                    if (col == 0)
                        for (int row = 0; row < 3; row++)
                            U[row, col] = V[row, col];
                    else if (col == 1)
                    {
                        double d1 = U[0, 0] * V[0, 1] + U[1, 0] * V[1, 1] + U[2, 0] * V[2, 1];
                        double d2 = U[0, 0] * V[0, 2] + U[1, 0] * V[1, 2] + U[2, 0] * V[2, 2];
                        int c = Math.Abs(d1) <= Math.Abs(d2) ? 1 : 2;
                        double d = c == 1 ? d1 : d2, norm = Math.Sqrt(1.0 - d * d);
                        for (int row = 0; row < 3; row++)
                            U[row, 1] = (V[row, c] - d * U[row, 0]) / norm;
                    }
                    else
                    {
                        U[0, 2] = U[1, 0] * U[2, 1] - U[2, 0] * U[1, 1];
                        U[1, 2] = U[2, 0] * U[0, 1] - U[0, 0] * U[2, 1];
                        U[2, 2] = U[0, 0] * U[1, 1] - U[1, 0] * U[0, 1];
                    }
                }

            return U;
        }

        /// <summary>A^T * A where A is 3x3. Symmetric output.</summary>
        private static double[,] MatMul_AtA(double[,] A)
        {
            var R = new double[3, 3];
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    for (int k = 0; k < 3; k++)
                        R[i, j] += A[k, i] * A[k, j];
            return R;
        }

        /// <summary>A * B^T where A, B are 3x3.</summary>
        private static double[,] MatMul_ABt(double[,] A, double[,] B)
        {
            var R = new double[3, 3];
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    for (int k = 0; k < 3; k++)
                        R[i, j] += A[i, k] * B[j, k];
            return R;
        }

        /// <summary>Determinant of a 3x3 matrix.</summary>
        private static double Det3(double[,] m)
        {
            return m[0, 0] * (m[1, 1] * m[2, 2] - m[1, 2] * m[2, 1])
                 - m[0, 1] * (m[1, 0] * m[2, 2] - m[1, 2] * m[2, 0])
                 + m[0, 2] * (m[1, 0] * m[2, 1] - m[1, 1] * m[2, 0]);
        }

        // Intrinsic ZYX Euler convention: angle order X, then Y, then Z; R = Rz(Z) * Ry(Y) * Rx(X).
        private static double[,] BuildRotationMatrix(
            double degreesX, double degreesY, double degreesZ)
        {
            double ax = degreesX * Math.PI / 180.0;
            double ay = degreesY * Math.PI / 180.0;
            double az = degreesZ * Math.PI / 180.0;

            double cx = Math.Cos(ax), sx = Math.Sin(ax);
            double cy = Math.Cos(ay), sy = Math.Sin(ay);
            double cz = Math.Cos(az), sz = Math.Sin(az);

            // Columns are built as Rz*Ry*Rx, so a point is rotated about X first, then Y, then Z,
            // all about fixed axes.
            return new double[,]
            {
                { cz * cy, cz * sy * sx - sz * cx, cz * sy * cx + sz * sx },
                { sz * cy, sz * sy * sx + cz * cx, sz * sy * cx - cz * sx },
                { -sy,     cy * sx,                cy * cx                },
            };
        }
    }
}
