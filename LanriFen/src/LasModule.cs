/*
 * Parses the fixed LAS header and streams point records from a file. LasReader opens the file, has
 * LasHeader.Load read the header fields in file order from the same BinaryReader, picks the point
 * count by version, then seeks to the point data. Each MoveToNextPoint call decodes one record
 * into a new LasPoint, scaling the integer coordinates and skipping any trailing bytes of the
 * record. The header must be loaded before any point is read, since its format ID, scales, offsets
 * and record length drive the decoding.
 */
using System;
using System.IO;

namespace LanriFen
{
    public class LasModule
    {
    }

    public class LasVLR
    {
        public ushort Reserved;
        public string UserID;
        public ushort recordID;
        public ushort recordLen;
        public string Description;

    }
    public class LasHeader
    {
        public string FileSignature;
        public ushort FileSourceID;
        public ushort GlobalEncoding;
        public uint ProjectID_GUID1;
        public ushort ProjectID_GUID2;
        public ushort ProjectID_GUID3;
        public byte[] ProjectID_GUID4;
        public byte VersionMajor;
        public byte VersionMinor;
        public string SystemIdentifier;
        public string GeneratingSoftware;
        public ushort FileCreationDayOfYear;
        public ushort FileCreationYear;
        public ushort HeaderSize;
        public uint OffsetToPointData;
        public uint NumberOfVLRs;
        public byte PointDataFormatID;
        public ushort PointDataRecordLength;
        public uint LegacyNumberOfPointRecords;
        public uint[] LegacyNumberOfPointsByReturn;
        public double XScale;
        public double YScale;
        public double ZScale;
        public double XOffset;
        public double YOffset;
        public double ZOffset;
        public double MaxX;
        public double MinX;
        public double MaxY;
        public double MinY;
        public double MaxZ;
        public double MinZ;
        public ulong? StartOfWaveformDataPacketRecord;
        public ulong? StartOfFirstEVLR;
        public uint? NumberOfEVLRs;
        public ulong? NumberOfPointRecords;
        public ulong[] NumberOfPointsByReturn;

        /// <summary>
        /// Reads fields strictly in file order with no seeking, so the reader must sit at the start
        /// of the file, and each read advances the stream by that field's size. When each char
        /// takes one byte, the reads up to MinZ cover 227 bytes: a 4-char signature, two 32-char
        /// strings, five legacy return counts and twelve doubles among them.
        /// </summary>
        public void Load(BinaryReader br)
        {
            FileSignature = new string(br.ReadChars(4));
            FileSourceID = br.ReadUInt16();
            GlobalEncoding = br.ReadUInt16();
            ProjectID_GUID1 = br.ReadUInt32();
            ProjectID_GUID2 = br.ReadUInt16();
            ProjectID_GUID3 = br.ReadUInt16();
            ProjectID_GUID4 = br.ReadBytes(8);
            VersionMajor = br.ReadByte();
            VersionMinor = br.ReadByte();
            // The fixed 32-char fields are padded with NUL characters, which TrimEnd removes; the
            // signature above is kept exactly as read.
            SystemIdentifier = new string(br.ReadChars(32)).TrimEnd('\0');
            GeneratingSoftware = new string(br.ReadChars(32)).TrimEnd('\0');
            FileCreationDayOfYear = br.ReadUInt16();
            FileCreationYear = br.ReadUInt16();
            HeaderSize = br.ReadUInt16();
            OffsetToPointData = br.ReadUInt32();
            NumberOfVLRs = br.ReadUInt32();
            PointDataFormatID = br.ReadByte();
            // Bit 7: point record compression. The remaining bits are the actual format ID.
            PointDataFormatID &= 0x7F;
            PointDataRecordLength = br.ReadUInt16();
            LegacyNumberOfPointRecords = br.ReadUInt32();
            LegacyNumberOfPointsByReturn = new uint[5];
            for (int i = 0; i < 5; i++)
            {
                LegacyNumberOfPointsByReturn[i] = br.ReadUInt32();
            }
            XScale = br.ReadDouble();
            YScale = br.ReadDouble();
            ZScale = br.ReadDouble();
            XOffset = br.ReadDouble();
            YOffset = br.ReadDouble();
            ZOffset = br.ReadDouble();
            MaxX = br.ReadDouble();
            MinX = br.ReadDouble();
            MaxY = br.ReadDouble();
            MinY = br.ReadDouble();
            MaxZ = br.ReadDouble();
            MinZ = br.ReadDouble();

            // The waveform start is 8 bytes at offset 227, so it is read only for version 1.3 or
            // later when the declared header reaches byte 235 (227 + 8); otherwise it stays null.
            if (VersionMajor > 1 || (VersionMajor == 1 && VersionMinor >= 3))
            {
                if (HeaderSize >= 235)
                {
                    StartOfWaveformDataPacketRecord = br.ReadUInt64();
                }
            }

            // Version 1.4 and later add 140 bytes (8 + 4 + 8 + 15 × 8), giving a 375-byte header;
            // for older versions these four fields stay null.
            if (VersionMajor > 1 || (VersionMajor == 1 && VersionMinor >= 4))
            {
                StartOfFirstEVLR = br.ReadUInt64();
                NumberOfEVLRs = br.ReadUInt32();
                NumberOfPointRecords = br.ReadUInt64();
                NumberOfPointsByReturn = new ulong[15];
                for (int i = 0; i < 15; i++)
                {
                    NumberOfPointsByReturn[i] = br.ReadUInt64();
                }
            }
        }
    }

    // One point record, holding the fields of all point data formats.
    public class LasPoint
    {
        public double X;
        public double Y;
        public double Z;
        public ushort Intensity;
        /// <summary>
        /// Formats 0-5 store this packed byte as read; it is not split into return number, count
        /// and flags.
        /// </summary>
        public byte? ReturnNumber_NumberOfReturns_ScanDirectionFlag_EdgeOfFlightLine;
        public byte? Classification;
        /// <summary>
        /// Filled only for formats 0-5; formats 6-10 fill the 16-bit ScanAngle instead.
        /// </summary>
        public sbyte? ScanAngleRank;
        public byte? UserData;
        public ushort PointSourceID;

        // Formats 1, 3, 4, 5, 6, 7, 8, 9, 10
        public double? GPSTime;

        // Formats 2, 3, 5, 7, 8, 10
        public ushort? Red;
        public ushort? Green;
        public ushort? Blue;
        // Format 8, 10
        public ushort? NIR;

        // Formats 6, 7, 8, 9, 10
        public byte? ReturnNumber;
        public byte? NumberOfReturns;
        public byte? ClassificationFlags;
        public byte? ScannerChannel;
        public short? ScanAngle;

        // Formats 4, 5, 9 and 10 (WDP reference fields).
        public byte? WavePacketDescriptorIndex;
        public ulong? WaveformPacketOffset;
        public uint? WaveformPacketSize;
        public float? ReturnPointWaveformLocation;
        public float? WaveformX;
        public float? WaveformY;
        public float? WaveformZ;
    }

    // Reads LAS point by point, handling coordinate scaling and offsets.
    public class LasReader : IDisposable
    {
        private BinaryReader _binaryReader;
        /// <summary>
        /// Set once in the constructor by version; MoveToNextPoint stops when PointIndex reaches
        /// it, and a count of 0 yields no points.
        /// </summary>
        private ulong _numberOfPoints;

        public LasHeader Header { get; private set; }
        public LasPoint CurrentPoint { get; private set; }
        /// <summary>
        /// Counts records read so far; it is incremented before decoding, so it is 1 after the
        /// first successful call.
        /// </summary>
        public ulong PointIndex { get; private set; }

        public LasReader(string lasFilePath)
        {
            // The stream stays open for the reader's whole lifetime and is released by Dispose or
            // Close.
            _binaryReader = new BinaryReader(File.OpenRead(lasFilePath));
            Header = new LasHeader();
            try
            {
                Header.Load(_binaryReader);
            }
            catch
            {
                // A header that can't be read leaves no file open behind the exception.
                _binaryReader.Dispose();
                throw;
            }

            // Load sets the 64-bit count under this same version test, so the 1.4 branch reads
            // that count; earlier versions use the 32-bit legacy count.
            if (Header.VersionMajor > 1 || (Header.VersionMajor == 1 && Header.VersionMinor >= 4))
                _numberOfPoints = Header.NumberOfPointRecords.GetValueOrDefault();
            else
                _numberOfPoints = Header.LegacyNumberOfPointRecords;

            // Jumps past everything between the header and the point data, such as the VLRs, which
            // are not parsed here.
            _binaryReader.BaseStream.Seek(Header.OffsetToPointData, SeekOrigin.Begin);
        }

        /// <summary>
        /// Returns false once all declared points are read, without touching the stream; otherwise
        /// decodes one record and leaves the stream at the start of the next one.
        /// </summary>
        public bool MoveToNextPoint()
        {
            if (PointIndex >= _numberOfPoints) return false;
            PointIndex++;

            var p = new LasPoint();
            // Tracks the bytes consumed by the known fields so that the rest of the declared
            // record length can be skipped at the end.
            uint bytesRead = 0;

            int rawX = _binaryReader.ReadInt32();
            int rawY = _binaryReader.ReadInt32();
            int rawZ = _binaryReader.ReadInt32();

            // Stored integers map to world units as raw × scale + offset; for example, rawX 123456
            // with XScale 0.01 and XOffset 500000 gives 501234.56.
            p.X = rawX * Header.XScale + Header.XOffset;
            p.Y = rawY * Header.YScale + Header.YOffset;
            p.Z = rawZ * Header.ZScale + Header.ZOffset;

            p.Intensity = _binaryReader.ReadUInt16();

            if (Header.PointDataFormatID <= 5)
            {
                // Point Data Format 0-5
                p.ReturnNumber_NumberOfReturns_ScanDirectionFlag_EdgeOfFlightLine = _binaryReader.ReadByte();
                p.Classification = _binaryReader.ReadByte();
                p.ScanAngleRank = _binaryReader.ReadSByte();
                p.UserData = _binaryReader.ReadByte();
                p.PointSourceID = _binaryReader.ReadUInt16();
                // Twelve coordinate bytes, 2 intensity bytes, four single bytes and a 2-byte
                // source ID make 20.
                bytesRead = 20; // base size for format 0

                if (Header.PointDataFormatID == 1 || Header.PointDataFormatID == 4)
                {
                    p.GPSTime = _binaryReader.ReadDouble();
                    // An 8-byte GPS time gives 20 + 8 = 28; colour alone gives 26, and GPS time
                    // plus colour gives 34.
                    bytesRead = 28;
                }
                else if (Header.PointDataFormatID == 2)
                {
                    p.Red = _binaryReader.ReadUInt16();
                    p.Green = _binaryReader.ReadUInt16();
                    p.Blue = _binaryReader.ReadUInt16();
                    bytesRead = 26;
                }
                else if (Header.PointDataFormatID == 3 || Header.PointDataFormatID == 5)
                {
                    p.GPSTime = _binaryReader.ReadDouble();
                    p.Red = _binaryReader.ReadUInt16();
                    p.Green = _binaryReader.ReadUInt16();
                    p.Blue = _binaryReader.ReadUInt16();
                    bytesRead = 34;
                }
            }
            else if (Header.PointDataFormatID >= 6 && Header.PointDataFormatID <= 10)
            {
                // Point Data Format 6-10
                byte byte14 = _binaryReader.ReadByte();
                // The low nibble is the return number and the high nibble the number of returns;
                // for example, 0x21 gives return 1 of 2.
                p.ReturnNumber = (byte)(byte14 & 0x0F);
                p.NumberOfReturns = (byte)((byte14 >> 4) & 0x0F);

                // One byte holds the classification flags (bits 0-3), the scanner channel (bits
                // 4-5), the scan direction (bit 6) and the edge of flight line (bit 7).
                byte byte15 = _binaryReader.ReadByte();
                // Mask 0xCF keeps bits 0-3, 6 and 7 and clears only the channel bits, which the
                // next line reads separately as a value from 0 to 3.
                p.ClassificationFlags = (byte)(byte15 & 0xCF);
                p.ScannerChannel = (byte)((byte15 >> 4) & 0x03);
                p.Classification = _binaryReader.ReadByte();
                p.UserData = _binaryReader.ReadByte();
                p.ScanAngle = _binaryReader.ReadInt16();
                p.PointSourceID = _binaryReader.ReadUInt16();
                p.GPSTime = _binaryReader.ReadDouble();
                // Twelve coordinate bytes, 2 intensity, four single bytes, 2 scan angle, 2 source
                // ID and 8 GPS time make 30; colour raises it to 36 and NIR to 38.
                bytesRead = 30;

                if (Header.PointDataFormatID == 7 || Header.PointDataFormatID == 8 || Header.PointDataFormatID == 10)
                {
                    p.Red = _binaryReader.ReadUInt16();
                    p.Green = _binaryReader.ReadUInt16();
                    p.Blue = _binaryReader.ReadUInt16();
                    bytesRead = 36;
                }
                if (Header.PointDataFormatID == 8 || Header.PointDataFormatID == 10)
                {
                    p.NIR = _binaryReader.ReadUInt16();
                    bytesRead = 38;
                }
            }
            else
            {
                // Formats above 10 reach here after PointIndex has advanced and after only the
                // coordinates and intensity have been consumed.
                throw new NotSupportedException(string.Format("Point Data Format {0} not supported.", Header.PointDataFormatID));
            }

            // Formats 4, 5, 9 and 10 end with the wave packet.
            if (Header.PointDataFormatID == 4 || Header.PointDataFormatID == 5 || Header.PointDataFormatID == 9 || Header.PointDataFormatID == 10)
            {
                p.WavePacketDescriptorIndex = _binaryReader.ReadByte();
                p.WaveformPacketOffset = _binaryReader.ReadUInt64();
                p.WaveformPacketSize = _binaryReader.ReadUInt32();
                p.ReturnPointWaveformLocation = _binaryReader.ReadSingle();
                p.WaveformX = _binaryReader.ReadSingle();
                p.WaveformY = _binaryReader.ReadSingle();
                p.WaveformZ = _binaryReader.ReadSingle();
                // The wave packet adds 1 + 8 + 4 + 4 × 4 = 29 bytes, so format 4 totals 57 and
                // format 10 totals 67.
                bytesRead += 29;
            }

            // Seek if there are extra Extra Bytes / End of Point Data
            if (Header.PointDataRecordLength > bytesRead)
            {
                // For example, format 3 with a declared record length of 40 skips 6 bytes; no seek
                // happens when the length equals the bytes read.
                _binaryReader.BaseStream.Seek(Header.PointDataRecordLength - bytesRead, SeekOrigin.Current);
            }

            // Each call publishes a new LasPoint, so a point taken from an earlier call is not
            // overwritten.
            CurrentPoint = p;
            return true;
        }

        /// <summary>
        /// Dispose and Close both tolerate a null reader and release the same underlying file
        /// stream.
        /// </summary>
        public void Dispose()
        {
            _binaryReader?.Dispose();
        }

        public void Close()
        {
            _binaryReader?.Close();
        }
    }
}
