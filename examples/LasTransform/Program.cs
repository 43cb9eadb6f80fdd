using System;
using System.Globalization;
using LanriFen;

// Usage: LasTransform IN.las OUT.las TX TY TZ RX RY RZ (offsets in file units, angles in degrees)
if (args.Length != 8)
{
    Console.WriteLine("usage: LasTransform IN.las OUT.las TX TY TZ RX RY RZ");
    return 1;
}
double[] v = Array.ConvertAll(args[2..], s => double.Parse(s, CultureInfo.InvariantCulture));

Print("in ", args[0]);
LasTransformer.Transform(args[0], args[1], v[0], v[1], v[2], v[3], v[4], v[5]);
Print("out", args[1]);
return 0;

static void Print(string label, string path)
{
    using var reader = new LasReader(path);
    LasHeader h = reader.Header;
    ulong count = h.NumberOfPointRecords ?? h.LegacyNumberOfPointRecords;
    Console.WriteLine($"{label}: LAS {h.VersionMajor}.{h.VersionMinor}, format {h.PointDataFormatID}, {count} points, " +
        $"X {h.MinX}..{h.MaxX}, Y {h.MinY}..{h.MaxY}, Z {h.MinZ}..{h.MaxZ}");
}
