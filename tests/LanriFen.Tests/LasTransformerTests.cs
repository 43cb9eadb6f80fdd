using System;
using System.Collections.Generic;
using System.IO;
using LanriFen;
using Xunit;

namespace LanriFen.Tests
{
    public class LasTransformerTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own directory, which
        /// Dispose deletes.
        /// </summary>
        private readonly string _dir = Directory.CreateTempSubdirectory().FullName;

        public void Dispose() => Directory.Delete(_dir, true);

        private string Write(string name, params LasXYZ[] points)
        {
            string path = Path.Combine(_dir, name);
            using (var writer = new LasWriter(path))
                foreach (var q in points) writer.WritePoint(new LasPoint { X = q.X, Y = q.Y, Z = q.Z });
            return path;
        }

        private static List<LasPoint> Read(string path)
        {
            var points = new List<LasPoint>();
            using (var reader = new LasReader(path))
                while (reader.MoveToNextPoint()) points.Add(reader.CurrentPoint);
            return points;
        }

        // A quarter turn about Z, then (10, 20, 30).
        private static LasXYZ Moved(LasXYZ p) => new LasXYZ(-p.Y + 10, p.X + 20, p.Z + 30);

        private static readonly LasXYZ[] Source =
        {
            new LasXYZ(0, 0, 0), new LasXYZ(1, 0, 0), new LasXYZ(0, 2, 0), new LasXYZ(0, 0, 3), new LasXYZ(1, 1, 1),
        };

        [Fact]
        public void ComputeRecoversKnownRotationAndTranslation()
        {
            var t = LasTransformer.Compute(Source, Array.ConvertAll(Source, Moved));

            // Moved maps x to −y and y to x.
            var expected = new double[,] { { 0, -1, 0 }, { 1, 0, 0 }, { 0, 0, 1 } };
            var r = t.Rotation;
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    Assert.Equal(expected[i, j], r[i, j], 9);
            Assert.Equal(10, t.TranslateX, 9);
            Assert.Equal(20, t.TranslateY, 9);
            Assert.Equal(30, t.TranslateZ, 9);
            Assert.True(t.RmsResidual < 1e-9);
            Assert.Equal(Source.Length, t.Residuals.Length);
        }

        [Fact]
        public void ComputeOnMirroredPointsStillGivesProperRotation()
        {
            // Negating X makes the best fit a reflection, so a proper rotation (determinant +1)
            // cannot match the targets exactly and the residual must stay above 0.1.
            var mirrored = Array.ConvertAll(Source, p => new LasXYZ(-p.X, p.Y, p.Z));

            var t = LasTransformer.Compute(Source, mirrored);

            var m = t.Rotation;
            double det = m[0, 0] * (m[1, 1] * m[2, 2] - m[1, 2] * m[2, 1])
                       - m[0, 1] * (m[1, 0] * m[2, 2] - m[1, 2] * m[2, 0])
                       + m[0, 2] * (m[1, 0] * m[2, 1] - m[1, 1] * m[2, 0]);
            Assert.Equal(1.0, det, 9);
            Assert.True(t.RmsResidual > 0.1);
        }

        /// <summary>
        /// With two points the pairs span only a line; the first three source points all lie in z =
        /// 0, so three span only a plane.
        /// </summary>
        [Theory]
        [InlineData(2)]
        [InlineData(3)]
        public void ComputeOnTooFewPointsForAFullRankStillGivesProperRotation(int count)
        {
            // A turn about Y (cosine 0.8, sine 0.6) tilts the points' line or plane, then (10, 20, 30).
            var source = Source[..count];
            var t = LasTransformer.Compute(source, Array.ConvertAll(source, p => new LasXYZ(0.8 * p.X + 0.6 * p.Z + 10, p.Y + 20, -0.6 * p.X + 0.8 * p.Z + 30)));

            var r = t.Rotation;
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    Assert.Equal(i == j ? 1 : 0, r[i, 0] * r[j, 0] + r[i, 1] * r[j, 1] + r[i, 2] * r[j, 2], 9);
            Assert.Equal(1.0, r[0, 0] * (r[1, 1] * r[2, 2] - r[1, 2] * r[2, 1])
                            - r[0, 1] * (r[1, 0] * r[2, 2] - r[1, 2] * r[2, 0])
                            + r[0, 2] * (r[1, 0] * r[2, 1] - r[1, 1] * r[2, 0]), 9);
            Assert.True(t.RmsResidual < 1e-9);
        }

        [Fact]
        public void ComputeRejectsBadPointArrays()
        {
            var two = new[] { new LasXYZ(0, 0, 0), new LasXYZ(1, 0, 0) };
            Assert.Throws<ArgumentNullException>(() => LasTransformer.Compute(null, two));
            Assert.Throws<ArgumentNullException>(() => LasTransformer.Compute(two, null));
            // A single pair is rejected.
            Assert.Throws<ArgumentException>(() => LasTransformer.Compute(new[] { two[0] }, new[] { two[1] }));
            // Two sources against five targets are rejected because the counts differ.
            Assert.Throws<ArgumentException>(() => LasTransformer.Compute(two, Source));
        }

        [Fact]
        public void ComputeFromFileTurnsAboutBoundingBoxCentre()
        {
            string path = Write("box.las", new LasXYZ(0, 0, 0), new LasXYZ(10, 10, 4));

            var t = LasTransformer.Compute(path, rotationDegreesZ: 90);

            // (0, 0, 0) turns a quarter about (5, 5, 2) to (10, 0, 0).
            Assert.Equal(10, t.TranslateX, 9);
            // The box centre is (5, 5, 2), so the translation is c − Rc = (5, 5, 2) − (−5, 5, 2) =
            // (10, 0, 0).
            Assert.Equal(0, t.TranslateY, 9);
            Assert.Equal(0, t.TranslateZ, 9);
        }

        [Fact]
        public void ApplyInPlaceMovesPointsAndKeepsCount()
        {
            string path = Write("inplace.las", new LasXYZ(1, 2, 3), new LasXYZ(4, 5, 6), new LasXYZ(7, 8, 9));

            // Reading and writing the same path must still work; the pure shift moves (4, 5, 6) to
            // (104, −45, 11).
            LasTransformer.Apply(path, path, LasTransformer.Compute(path, 100, -50, 5));

            var points = Read(path);
            Assert.Equal(3, points.Count);
            Assert.Equal(104, points[1].X, 6);
            Assert.Equal(-45, points[1].Y, 6);
            Assert.Equal(11, points[1].Z, 6);
            // Only the rewritten file may remain in the directory afterwards.
            Assert.Single(Directory.GetFiles(_dir));
        }

        [Fact]
        public void TransformWithPointPairsWritesMovedFile()
        {
            string input = Write("in.las", new LasXYZ(1, 2, 3), new LasXYZ(4, 5, 6));
            string output = Path.Combine(_dir, "out.las");

            LasTransformer.Transform(input, output, Source, Array.ConvertAll(Source, Moved));

            var points = Read(output);
            Assert.Equal(2, points.Count);
            Assert.Equal(Moved(new LasXYZ(4, 5, 6)).X, points[1].X, 6);
            Assert.Equal(Moved(new LasXYZ(4, 5, 6)).Y, points[1].Y, 6);
            Assert.Equal(Moved(new LasXYZ(4, 5, 6)).Z, points[1].Z, 6);
            // The moved first point has X = −2 + 10 = 8, above the second's 5, so the header's
            // maximum is taken from the written points.
            using (var reader = new LasReader(output))
                Assert.Equal(Moved(new LasXYZ(1, 2, 3)).X, reader.Header.MaxX, 6);
        }
    }
}
