/*
 * Streams LAS point-cloud records to a new file, then fills in header totals once all points are
 * known. The constructor sizes the header by version and opens the file. It writes a header whose
 * point count, return counts and bounds are zero. Each WritePoint call appends one record in the
 * chosen point format and adds to a running point count, per-return counts and min/max extents
 * kept in fields. Close, called directly or through Dispose, seeks back to fixed header offsets,
 * overwrites those zeros with the totals and closes the file. Calls must go in this order:
 * construct, any number of WritePoint calls, then Close or Dispose; WritePoint only appends
 * because all seeking waits until Close.
 */
using System;
using System.IO;
using System.Text;

namespace LanriFen
{
    /// <summary>
    /// LAS 1.2–1.4 writer supporting point formats 0–10.
    /// </summary>
    public class LasWriter : IDisposable
    {
        /// <summary>
        /// WriteHeaderPlaceholders serializes these header values once. HeaderSize also decides
        /// which optional blocks are written and later patched.
        /// </summary>
        private readonly LasHeader _header;
        /// <summary>
        /// Selects the record layout in WritePoint. It also decides whether return numbers come
        /// from the legacy packed byte (formats 0–5) or from ReturnNumber (formats 6–10).
        /// </summary>
        private readonly byte _pointDataFormat;
        private readonly double _xScale, _yScale, _zScale;
        private readonly double _xOffset, _yOffset, _zOffset;

        /// <summary>
        /// FileMode.Create starts a new file, so this position is 0, and the patch positions
        /// derived from it are absolute file offsets.
        /// </summary>
        private readonly long _headerPatchPosition;
        private readonly long _bboxPatchPosition;
        /// <summary>
        /// Close sets this to null, which lets a repeated Close or Dispose return at once.
        /// </summary>
        private BinaryWriter _binaryWriter;
        private ulong _numberOfPoints;
        /// <summary>
        /// The sentinel starting values make the first WritePoint replace every min and max. If no
        /// points are written, Close stores these sentinels in the header, with min above max.
        /// </summary>
        private double _xMin = double.MaxValue, _yMin = double.MaxValue, _zMin = double.MaxValue;
        private double _xMax = double.MinValue, _yMax = double.MinValue, _zMax = double.MinValue;
        private readonly long _pointCountPatchPosition;
        private readonly long _pointCount15PatchPosition;
        private readonly long _returnsPatchPosition;
        /// <summary>
        /// One slot per return number 1–15. Formats 6–10 can fill all 15; formats 0–5 fill at most
        /// the first 7, since their legacy field holds 3 bits. Close writes slots 0–4 into the
        /// legacy array and all 15 into the 1.4 block.
        /// </summary>
        private ulong[] _returnsCount = new ulong[15];

        public LasWriter(
            string lasFilePath,
            byte versionMajor = 1,
            byte versionMinor = 2,
            byte pointDataFormat = 3,
            double xScale = 0.001,
            double yScale = 0.001,
            double zScale = 0.001,
            double xOffset = 0.0,
            double yOffset = 0.0,
            double zOffset = 0.0)
        {
            // The scales and offsets are also kept in separate fields below; the header writer and
            // WritePoint read those fields, and both copies hold the same values.
            _header = new LasHeader
            {
                FileSignature = "LASF",
                VersionMajor = versionMajor,
                VersionMinor = versionMinor,
                PointDataFormatID = pointDataFormat,
                XScale = xScale, YScale = yScale, ZScale = zScale,
                XOffset = xOffset, YOffset = yOffset, ZOffset = zOffset
            };

            _pointDataFormat = pointDataFormat;
            _xScale = xScale; _yScale = yScale; _zScale = zScale;
            _xOffset = xOffset; _yOffset = yOffset; _zOffset = zOffset;

            // Header sizes / offsets by LAS version
            if (versionMajor > 1 || (versionMajor == 1 && versionMinor == 4))
            {
                // 375 bytes is the 1.4 layout, ending with the 64-bit point count and fifteen
                // 64-bit return counts; any major version above 1 takes it too. The offset to
                // point data equals the header size because no VLR bytes are written between the
                // header and the first record.
                _header.HeaderSize = 375;
                _header.OffsetToPointData = 375;
            }
            else if (versionMajor == 1 && versionMinor == 3)
            {
                // 1.3 adds the 8-byte waveform-data start to the 227-byte base layout, giving 235.
                _header.HeaderSize = 235;
                _header.OffsetToPointData = 235;
            }
            else
            {
                // Every 1.x minor version other than 3 and 4, including 5 and above, gets the
                // 227-byte base header.
                _header.HeaderSize = 227;
                _header.OffsetToPointData = 227;
            }

            // Runs before the file is opened, so an unsupported format throws
            // NotSupportedException without creating or truncating any file.
            _header.PointDataRecordLength = GetRecordLength(pointDataFormat);

            // Open & write placeholder header
            _binaryWriter = new BinaryWriter(File.Open(lasFilePath, FileMode.Create, FileAccess.Write), Encoding.ASCII);
            _headerPatchPosition = _binaryWriter.BaseStream.Position;
            WriteHeaderPlaceholders();

            // Cache patch offsets for fast updates later
            _bboxPatchPosition = _headerPatchPosition + 179; // offset to min/max block as defined below (6 doubles)
            _pointCountPatchPosition = _headerPatchPosition + 107; // Number of Point Records (uint32)
            // The five legacy uint32 return counts sit directly after the 4-byte point count at
            // 107, covering offsets 111 through 130.
            _returnsPatchPosition = _pointCountPatchPosition + 4; // start of 5×uint32 counts

            // Tests HeaderSize rather than the version numbers. In the 1.4 layout, offset 255
            // starts the fifteen 8-byte return counts, and the 64-bit total sits at 247–254 just
            // before them. Close reaches the total as this position minus 8. A value of 0 means no
            // extended block, since 255 can never be 0.
            if (_header.HeaderSize == 375) // 1.4+ extended
                _pointCount15PatchPosition = _headerPatchPosition + 255; // jump target for 15-return count block
            else
                _pointCount15PatchPosition = 0;
        }

        // --- WRITERS ---

        private void WriteFixedString(string s, int len)
        {
            // PadRight only lengthens a string. A string longer than len keeps its length and the
            // write count cuts it to len bytes; a shorter one is filled with NULs. For example,
            // "LanriFen" becomes 8 ASCII bytes plus 24 NULs. Encoding.ASCII turns non-ASCII
            // characters into '?'.
            var bytes = Encoding.ASCII.GetBytes((s ?? string.Empty).PadRight(len, '\0'));
            _binaryWriter.Write(bytes, 0, len);
        }

        /// <summary>
        /// Fields are written in LAS header order, so the offsets cached in the constructor (107,
        /// 179 and 255) land on the zero placeholders written here. Inserting or resizing any field
        /// shifts every later patch target.
        /// </summary>
        private void WriteHeaderPlaceholders()
        {
            var h = _header;
            // Signature & core
            _binaryWriter.Write(Encoding.ASCII.GetBytes(h.FileSignature.PadRight(4, '\0')));
            _binaryWriter.Write(h.FileSourceID);
            _binaryWriter.Write(h.GlobalEncoding);
            _binaryWriter.Write(h.ProjectID_GUID1);
            _binaryWriter.Write(h.ProjectID_GUID2);
            _binaryWriter.Write(h.ProjectID_GUID3);
            _binaryWriter.Write(h.ProjectID_GUID4 ?? new byte[8]);
            _binaryWriter.Write(h.VersionMajor);
            _binaryWriter.Write(h.VersionMinor);
            WriteFixedString(_header.SystemIdentifier ?? "", 32);
            WriteFixedString(_header.GeneratingSoftware ?? "LanriFen", 32);
            // Day of year and year come from the local clock when the writer is constructed, not
            // when it is closed.
            _binaryWriter.Write((ushort)DateTime.Now.DayOfYear);
            _binaryWriter.Write((ushort)DateTime.Now.Year);
            _binaryWriter.Write(h.HeaderSize);
            _binaryWriter.Write(h.OffsetToPointData);
            _binaryWriter.Write(h.NumberOfVLRs);
            _binaryWriter.Write(h.PointDataFormatID);
            _binaryWriter.Write(h.PointDataRecordLength);

            // Legacy count (will patch later)
            _binaryWriter.Write((uint)0);
            // The five legacy per-return counts follow the point count. Close later overwrites all
            // six uint32 values in one sequential pass starting at offset 107.
            for (int i = 0; i < 5; i++) _binaryWriter.Write((uint)0);

            // Scales & offsets
            _binaryWriter.Write(_xScale);
            _binaryWriter.Write(_yScale);
            _binaryWriter.Write(_zScale);
            _binaryWriter.Write(_xOffset);
            _binaryWriter.Write(_yOffset);
            _binaryWriter.Write(_zOffset);

            // Bounds (patch later)
            for (int i = 0; i < 6; i++) _binaryWriter.Write((double)0);

            // Optional LAS 1.3/1.4 fields
            if (_header.HeaderSize >= 235)
            {
                // Only headers of at least 235 bytes get this field. It stays zero because no
                // waveform data block is written.
                _binaryWriter.Write((ulong)0); // Start of Waveform Data
            }
            if (_header.HeaderSize >= 375)
            {
                // The EVLR start and count stay zero, since no extended VLRs are written after the
                // points.
                _binaryWriter.Write((ulong)0);          // Start of first EVLR
                _binaryWriter.Write((uint)0);           // Number of EVLRs

                _binaryWriter.Write((ulong)0);          // 64-bit count (patch later)
                for (int i = 0; i < 15; i++) _binaryWriter.Write((ulong)0); // returns 1..15
            }
        }

        /// <summary>
        /// Appends one record at the current end of the stream. X, Y, Z and intensity are common to
        /// every format; the switch then writes the format-specific tail, whose byte total must
        /// match GetRecordLength. Missing optional fields become zero, except ReturnNumber and
        /// NumberOfReturns, which default to 1 in formats 6–10.
        /// </summary>
        public void WritePoint(LasPoint p)
        {
            // Quantize coordinates to int32 using scales/offsets
            int xi = Convert.ToInt32((p.X - _xOffset) / _xScale);
            // Convert.ToInt32 rounds to the nearest integer, with midpoints going to even, and
            // throws OverflowException outside the int range. Example: X = 12.3456 with offset 0
            // and scale 0.001 gives 12345.6, stored as 12346. With offset 500000, X = 500012.3456
            // yields the same integer.
            int yi = Convert.ToInt32((p.Y - _yOffset) / _yScale);
            int zi = Convert.ToInt32((p.Z - _zOffset) / _zScale);

            _binaryWriter.Write(xi);
            _binaryWriter.Write(yi);
            _binaryWriter.Write(zi);
            _binaryWriter.Write(p.Intensity);

            // This counter drives both patched totals in Close: the legacy uint32 and, for 1.4
            // headers, the 64-bit count.
            _numberOfPoints++;

            // Track bounds from actual coordinate values (not quantized)
            _xMin = Math.Min(_xMin, p.X);
            // Bounds use the raw doubles. For example, X = 0.0004 at scale 0.001 stores the
            // integer 0 but still records 0.0004 as a bound.
            _yMin = Math.Min(_yMin, p.Y);
            _zMin = Math.Min(_zMin, p.Z);
            _xMax = Math.Max(_xMax, p.X);
            _yMax = Math.Max(_yMax, p.Y);
            _zMax = Math.Max(_zMax, p.Z);

            // Counted under the return number as written: return 1 at index 0, and 0 is not counted.
            int returnNumber = _pointDataFormat <= 5
                ? (p.ReturnNumber_NumberOfReturns_ScanDirectionFlag_EdgeOfFlightLine ?? 0) & 0x07
                : (p.ReturnNumber ?? 1) & 0x0F;
            // Formats 0–5 take the low 3 bits of the packed byte, so returns 1–7 fill slots 0–6.
            // Formats 6–10 take 4 bits, so ReturnNumber 12 lands in slot 11. A missing
            // ReturnNumber counts as return 1, the same default the record itself gets.
            if (returnNumber > 0) _returnsCount[returnNumber - 1]++;

            // Formats 0–5 write one legacy packed return byte and an sbyte scan angle rank.
            // Formats 6–10 write two packed bytes and a 16-bit scan angle, with classification
            // moved after the flag byte.
            switch (_pointDataFormat)
            {
                case 0:
                    _binaryWriter.Write(p.ReturnNumber_NumberOfReturns_ScanDirectionFlag_EdgeOfFlightLine ?? (byte)0);
                    _binaryWriter.Write(p.Classification ?? (byte)0);
                    _binaryWriter.Write(p.ScanAngleRank ?? (sbyte)0);
                    _binaryWriter.Write(p.UserData ?? (byte)0);
                    // Format 0 ends here at 20 bytes: 12 for coordinates, 2 intensity, four single
                    // bytes and a 2-byte source ID.
                    _binaryWriter.Write(p.PointSourceID);
                    break;

                case 1:
                    _binaryWriter.Write(p.ReturnNumber_NumberOfReturns_ScanDirectionFlag_EdgeOfFlightLine ?? (byte)0);
                    _binaryWriter.Write(p.Classification ?? (byte)0);
                    _binaryWriter.Write(p.ScanAngleRank ?? (sbyte)0);
                    _binaryWriter.Write(p.UserData ?? (byte)0);
                    _binaryWriter.Write(p.PointSourceID);
                    // The 8-byte GPS time brings format 1 to 28 bytes.
                    _binaryWriter.Write(p.GPSTime ?? 0.0);
                    break;

                case 2:
                    _binaryWriter.Write(p.ReturnNumber_NumberOfReturns_ScanDirectionFlag_EdgeOfFlightLine ?? (byte)0);
                    _binaryWriter.Write(p.Classification ?? (byte)0);
                    _binaryWriter.Write(p.ScanAngleRank ?? (sbyte)0);
                    _binaryWriter.Write(p.UserData ?? (byte)0);
                    _binaryWriter.Write(p.PointSourceID);
                    // Format 2 has no GPS time; 6 bytes of RGB follow the source ID, for 26 bytes.
                    _binaryWriter.Write(p.Red ?? (ushort)0);
                    _binaryWriter.Write(p.Green ?? (ushort)0);
                    _binaryWriter.Write(p.Blue ?? (ushort)0);
                    break;

                case 3: // Return mask (1), CLASS (1), ANGLE (1), USER DATA (1), SOURCE ID (2), GPS (8), RGB (6)
                    _binaryWriter.Write(p.ReturnNumber_NumberOfReturns_ScanDirectionFlag_EdgeOfFlightLine ?? (byte)0);
                    _binaryWriter.Write(p.Classification ?? (byte)0);
                    _binaryWriter.Write(p.ScanAngleRank ?? (sbyte)0);
                    _binaryWriter.Write(p.UserData ?? (byte)0);
                    _binaryWriter.Write(p.PointSourceID);
                    _binaryWriter.Write(p.GPSTime ?? 0.0);
                    _binaryWriter.Write(p.Red ?? (ushort)0);
                    _binaryWriter.Write(p.Green ?? (ushort)0);
                    // Format 3 is format 1 plus RGB: 28 + 6 = 34 bytes.
                    _binaryWriter.Write(p.Blue ?? (ushort)0);
                    break;

                case 6: // PDRF6: New bit-packed return fields + classification & flags, scan angle (int16), GPS
                    {
                        byte rn = p.ReturnNumber ?? 1;
                        byte nr = p.NumberOfReturns ?? 1;
                        // The return number goes in the low nibble and the number of returns in
                        // the high nibble. For example, rn 2 and nr 3 give 0x32. Bits above 15 are
                        // dropped from either value.
                        byte packed = (byte)((rn & 0x0F) | ((nr & 0x0F) << 4));
                        _binaryWriter.Write(packed);
                        // Mask 0xCF keeps bits 0–3 and 6–7 of ClassificationFlags and clears bits
                        // 4–5, which receive the 2-bit scanner channel. For example, flags 0x01
                        // with channel 2 gives 0x21.
                        _binaryWriter.Write((byte)(((p.ClassificationFlags ?? 0) & 0xCF) | (((p.ScannerChannel ?? 0) & 0x03) << 4)));
                        _binaryWriter.Write(p.Classification ?? (byte)0);
                        _binaryWriter.Write(p.UserData ?? (byte)0);
                        _binaryWriter.Write(p.ScanAngle ?? (short)0);
                        _binaryWriter.Write(p.PointSourceID);
                        // Format 6 totals 30 bytes: 12 + 2 + 1 + 1 + 1 + 1 + 2 + 2 + 8.
                        _binaryWriter.Write(p.GPSTime ?? 0.0);
                    }
                    break;

                case 7: // Format 6 + RGB (6)
                    {
                        byte rn = p.ReturnNumber ?? 1;
                        byte nr = p.NumberOfReturns ?? 1;
                        byte packed = (byte)((rn & 0x0F) | ((nr & 0x0F) << 4));
                        _binaryWriter.Write(packed);
                        _binaryWriter.Write((byte)(((p.ClassificationFlags ?? 0) & 0xCF) | (((p.ScannerChannel ?? 0) & 0x03) << 4)));
                        _binaryWriter.Write(p.Classification ?? (byte)0);
                        _binaryWriter.Write(p.UserData ?? (byte)0);
                        _binaryWriter.Write(p.ScanAngle ?? (short)0);
                        _binaryWriter.Write(p.PointSourceID);
                        _binaryWriter.Write(p.GPSTime ?? 0.0);
                        _binaryWriter.Write(p.Red ?? (ushort)0);
                        _binaryWriter.Write(p.Green ?? (ushort)0);
                        // RGB takes format 7 to 36 bytes.
                        _binaryWriter.Write(p.Blue ?? (ushort)0);
                    }
                    break;

                case 8: // Format 7 + NIR (2)
                    {
                        byte rn = p.ReturnNumber ?? 1;
                        byte nr = p.NumberOfReturns ?? 1;
                        byte packed = (byte)((rn & 0x0F) | ((nr & 0x0F) << 4));
                        _binaryWriter.Write(packed);
                        _binaryWriter.Write((byte)(((p.ClassificationFlags ?? 0) & 0xCF) | (((p.ScannerChannel ?? 0) & 0x03) << 4)));
                        _binaryWriter.Write(p.Classification ?? (byte)0);
                        _binaryWriter.Write(p.UserData ?? (byte)0);
                        _binaryWriter.Write(p.ScanAngle ?? (short)0);
                        _binaryWriter.Write(p.PointSourceID);
                        _binaryWriter.Write(p.GPSTime ?? 0.0);
                        _binaryWriter.Write(p.Red ?? (ushort)0);
                        _binaryWriter.Write(p.Green ?? (ushort)0);
                        _binaryWriter.Write(p.Blue ?? (ushort)0);
                        // NIR adds 2 bytes, for 38.
                        _binaryWriter.Write(p.NIR ?? (ushort)0);
                    }
                    break;

                case 4: // Waveform packet (format 4)
                    {
                        _binaryWriter.Write(p.ReturnNumber_NumberOfReturns_ScanDirectionFlag_EdgeOfFlightLine ?? (byte)0);
                        _binaryWriter.Write(p.Classification ?? (byte)0);
                        _binaryWriter.Write(p.ScanAngleRank ?? (sbyte)0);
                        _binaryWriter.Write(p.UserData ?? (byte)0);
                        _binaryWriter.Write(p.PointSourceID);
                        _binaryWriter.Write(p.GPSTime ?? 0.0);
                        // The waveform tail is 29 bytes: a 1-byte descriptor index, an 8-byte
                        // offset, a 4-byte size and four 4-byte floats. For format 4 that gives 28
                        // + 29 = 57.
                        _binaryWriter.Write(p.WavePacketDescriptorIndex ?? (byte)0);
                        _binaryWriter.Write(p.WaveformPacketOffset ?? 0UL);
                        _binaryWriter.Write(p.WaveformPacketSize ?? 0U);
                        _binaryWriter.Write(p.ReturnPointWaveformLocation ?? 0F);
                        _binaryWriter.Write(p.WaveformX ?? 0F);
                        _binaryWriter.Write(p.WaveformY ?? 0F);
                        _binaryWriter.Write(p.WaveformZ ?? 0F);
                    }
                    break;

                case 5: // Waveform packet + RGB (format 5)
                    {
                        _binaryWriter.Write(p.ReturnNumber_NumberOfReturns_ScanDirectionFlag_EdgeOfFlightLine ?? (byte)0);
                        _binaryWriter.Write(p.Classification ?? (byte)0);
                        _binaryWriter.Write(p.ScanAngleRank ?? (sbyte)0);
                        _binaryWriter.Write(p.UserData ?? (byte)0);
                        _binaryWriter.Write(p.PointSourceID);
                        _binaryWriter.Write(p.GPSTime ?? 0.0);
                        _binaryWriter.Write(p.Red ?? (ushort)0);
                        _binaryWriter.Write(p.Green ?? (ushort)0);
                        _binaryWriter.Write(p.Blue ?? (ushort)0);
                        // In format 5, RGB precedes the waveform tail: 34 + 29 = 63 bytes.
                        _binaryWriter.Write(p.WavePacketDescriptorIndex ?? (byte)0);
                        _binaryWriter.Write(p.WaveformPacketOffset ?? 0UL);
                        _binaryWriter.Write(p.WaveformPacketSize ?? 0U);
                        _binaryWriter.Write(p.ReturnPointWaveformLocation ?? 0F);
                        _binaryWriter.Write(p.WaveformX ?? 0F);
                        _binaryWriter.Write(p.WaveformY ?? 0F);
                        _binaryWriter.Write(p.WaveformZ ?? 0F);
                    }
                    break;

                case 9: // Format 6 + waveform (format 9)
                    {
                        byte rn = p.ReturnNumber ?? 1;
                        byte nr = p.NumberOfReturns ?? 1;
                        byte packed = (byte)((rn & 0x0F) | ((nr & 0x0F) << 4));
                        _binaryWriter.Write(packed);
                        _binaryWriter.Write((byte)(((p.ClassificationFlags ?? 0) & 0xCF) | (((p.ScannerChannel ?? 0) & 0x03) << 4)));
                        _binaryWriter.Write(p.Classification ?? (byte)0);
                        _binaryWriter.Write(p.UserData ?? (byte)0);
                        _binaryWriter.Write(p.ScanAngle ?? (short)0);
                        _binaryWriter.Write(p.PointSourceID);
                        _binaryWriter.Write(p.GPSTime ?? 0.0);
                        // Format 9 is the format 6 body plus the 29-byte waveform tail: 30 + 29 =
                        // 59.
                        _binaryWriter.Write(p.WavePacketDescriptorIndex ?? (byte)0);
                        _binaryWriter.Write(p.WaveformPacketOffset ?? 0UL);
                        _binaryWriter.Write(p.WaveformPacketSize ?? 0U);
                        _binaryWriter.Write(p.ReturnPointWaveformLocation ?? 0F);
                        _binaryWriter.Write(p.WaveformX ?? 0F);
                        _binaryWriter.Write(p.WaveformY ?? 0F);
                        _binaryWriter.Write(p.WaveformZ ?? 0F);
                    }
                    break;

                case 10: // Format 8 + waveform (format 10)
                    {
                        byte rn = p.ReturnNumber ?? 1;
                        byte nr = p.NumberOfReturns ?? 1;
                        byte packed = (byte)((rn & 0x0F) | ((nr & 0x0F) << 4));
                        _binaryWriter.Write(packed);
                        _binaryWriter.Write((byte)(((p.ClassificationFlags ?? 0) & 0xCF) | (((p.ScannerChannel ?? 0) & 0x03) << 4)));
                        _binaryWriter.Write(p.Classification ?? (byte)0);
                        _binaryWriter.Write(p.UserData ?? (byte)0);
                        _binaryWriter.Write(p.ScanAngle ?? (short)0);
                        _binaryWriter.Write(p.PointSourceID);
                        _binaryWriter.Write(p.GPSTime ?? 0.0);
                        _binaryWriter.Write(p.Red ?? (ushort)0);
                        _binaryWriter.Write(p.Green ?? (ushort)0);
                        _binaryWriter.Write(p.Blue ?? (ushort)0);
                        _binaryWriter.Write(p.NIR ?? (ushort)0);
                        // Format 10 is the format 8 body plus the waveform tail: 38 + 29 = 67.
                        _binaryWriter.Write(p.WavePacketDescriptorIndex ?? (byte)0);
                        _binaryWriter.Write(p.WaveformPacketOffset ?? 0UL);
                        _binaryWriter.Write(p.WaveformPacketSize ?? 0U);
                        _binaryWriter.Write(p.ReturnPointWaveformLocation ?? 0F);
                        _binaryWriter.Write(p.WaveformX ?? 0F);
                        _binaryWriter.Write(p.WaveformY ?? 0F);
                        _binaryWriter.Write(p.WaveformZ ?? 0F);
                    }
                    break;

                default:
                    // The constructor has already rejected every format outside 0–10 through
                    // GetRecordLength, so construction fails before this branch could be reached.
                    break;
            }
        }

        /// <summary>
        /// Gives the byte length of one record for each format. The constructor stores it in the
        /// header and also uses it to reject unsupported formats. Each value must equal the bytes
        /// WritePoint emits for that format, or readers will step through records at the wrong
        /// stride.
        /// </summary>
        private static ushort GetRecordLength(byte pointDataFormat)
        {
            switch (pointDataFormat)
            {
                case 0: return 20;
                case 1: return 28;
                case 2: return 26;
                case 3: return 34;
                case 4: return 57;
                case 5: return 63;
                case 6: return 30;
                case 7: return 36;
                case 8: return 38;
                case 9: return 59;
                case 10: return 67;
                default: throw new NotSupportedException("Point format not supported in this writer.");
            }
        }

        /// <summary>
        /// Patch header: number of points (and 15-channel counts if 1.4), min/max bounds.
        /// </summary>
        public void Close()
        {
            // A second call, such as Dispose after Close, finds the file already finished.
            if (_binaryWriter == null) return;

            // Flushing first makes sure the bytes of the last points reach the stream before the
            // position moves back into the header.
            _binaryWriter.Flush();

            // Patch legacy point count
            _binaryWriter.BaseStream.Seek(_pointCountPatchPosition, SeekOrigin.Begin);
            // Convert.ToUInt32 throws OverflowException once more than uint.MaxValue points have
            // been written, and no header field has been patched at that point.
            _binaryWriter.Write(Convert.ToUInt32(_numberOfPoints));

            // Patch legacy returns array (5×uint32)
            for (int i = 0; i < 5; i++)
                _binaryWriter.Write(Convert.ToUInt32(_returnsCount[i]));

            // Patch min/max block (X max, X min, Y max, Y min, Z max, Z min)
            _binaryWriter.BaseStream.Seek(_bboxPatchPosition, SeekOrigin.Begin);
            // For each axis, max precedes min, as in the LAS header layout, starting at offset
            // 179.
            _binaryWriter.Write(_xMax); _binaryWriter.Write(_xMin);
            _binaryWriter.Write(_yMax); _binaryWriter.Write(_yMin);
            _binaryWriter.Write(_zMax); _binaryWriter.Write(_zMin);

            // Only 1.4-sized headers have the extended count block, since the constructor leaves
            // this position at 0 otherwise.
            if (_pointCount15PatchPosition > 0)
            {
                // 64-bit total
                _binaryWriter.BaseStream.Seek(_pointCount15PatchPosition - 8, SeekOrigin.Begin);
                // The full 64-bit count is written at offset 247 with no conversion, so it has no
                // uint32 limit.
                _binaryWriter.Write(_numberOfPoints);

                // 15×64-bit returns counts
                _binaryWriter.BaseStream.Seek(_pointCount15PatchPosition, SeekOrigin.Begin);
                // All 15 slots are written here, including the returns 6–15 that the legacy array
                // cannot hold.
                for (int i = 0; i < 15; i++) _binaryWriter.Write(_returnsCount[i]);
            }

            // Closing the BinaryWriter also closes the FileStream it wraps, which releases the
            // file handle.
            _binaryWriter.Close();
            _binaryWriter = null;
        }

        /// <summary>
        /// Disposing runs the header patching, so a using block finalizes the file, unless Close
        /// already did.
        /// </summary>
        public void Dispose() => this.Close();
    }
}
