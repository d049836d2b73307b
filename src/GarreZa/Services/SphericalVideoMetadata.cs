/*
 * Finds the top-level box whose type matches MoovBox(), reads it into memory, and inserts a newly
 * built box at the end of the first track whose media box holds a handler of type
 * VideoHandlerType(). The matched box must be the file's last box, so writing it back longer only
 * extends the file and earlier offsets stay put. EnumerateTopLevelBoxes walks sibling boxes within
 * a buffer range and is reused at each nesting level. The track's and outer box's size fields are
 * patched before writing.
 */
using System.Buffers.Binary;
using System.Text;

namespace GarreZa.Services;

public static class SphericalVideoMetadata
{
    public static void Inject(string path)
    {
        using FileStream stream = new FileStream(path, FileMode.Open, FileAccess.ReadWrite);
        long moovOffset = -1;
        byte[] moov = null;
        while (stream.Position < stream.Length)
        {
            long boxStart = stream.Position;
            byte[] header = new byte[8];
            stream.ReadExactly(header);
            long boxSize = BinaryPrimitives.ReadUInt32BigEndian(header);
            int headerSize = 8;
            // A 32-bit size of 1 means a 64-bit size follows the type, making the header 16 bytes.
            if (boxSize == 1)
            {
                byte[] largeSize = new byte[8];
                stream.ReadExactly(largeSize);
                boxSize = (long)BinaryPrimitives.ReadUInt64BigEndian(largeSize);
                headerSize = 16;
            }
            if (boxSize < headerSize || boxStart + boxSize > stream.Length)
            {
                throw new InvalidDataException(Localized.Strings.Mp4BoxStructureIsCorrupt());
            }
            if (Encoding.ASCII.GetString(header, 4, 4) == Localized.Strings.MoovBox())
            {
                // The 64 MiB cap lets the (int) casts on the buffer size and offsets hold, and
                // requiring the last box with an 8-byte header keeps the rewrite to a simple
                // append.
                if (headerSize != 8 || boxStart + boxSize != stream.Length || boxSize > 67108864)
                {
                    throw new InvalidDataException(Localized.Strings.MoovMustBeLastBox());
                }
                moovOffset = boxStart;
                moov = new byte[(int)boxSize];
                header.CopyTo(moov, 0);
                // The 8 header bytes were already consumed, so only the body is read after them.
                stream.ReadExactly(moov.AsSpan(8));
                break;
            }
            stream.Position = boxStart + boxSize;
        }
        if (moov == null)
        {
            throw new InvalidDataException(Localized.Strings.Mp4HasNoMoovBox());
        }
        byte[] xml = Encoding.UTF8.GetBytes(Localized.Strings.SphericalVideoXml());
        byte[] uuid = Convert.FromHexString(Localized.Strings.SphericalVideoUuid());
        // 24 bytes are the 4-byte size, 4-byte type and 16-byte identifier, e.g. 100 XML bytes
        // give a 124-byte box.
        byte[] uuidBox = new byte[24 + xml.Length];
        BinaryPrimitives.WriteUInt32BigEndian(uuidBox.AsSpan(), (uint)uuidBox.Length);
        Encoding.ASCII.GetBytes(Localized.Strings.UuidBox()).CopyTo(uuidBox, 4);
        uuid.CopyTo(uuidBox, 8);
        xml.CopyTo(uuidBox, 24);
        foreach (var (trakOffset, trakSize) in EnumerateTopLevelBoxes(moov, 8, moov.Length))
        {
            if (Encoding.ASCII.GetString(moov, trakOffset + 4, 4) != Localized.Strings.TrakBox())
            {
                continue;
            }
            // In a handler box the handler type sits at offset 16, after the 8-byte header, 4
            // version/flag bytes and 4 pre-defined bytes, hence the 20-byte minimum.
            if (EnumerateTopLevelBoxes(moov, trakOffset + 8, trakOffset + trakSize)
                .Where(box => Encoding.ASCII.GetString(moov, box.Offset + 4, 4) == Localized.Strings.MdiaBox())
                .Any(box => EnumerateTopLevelBoxes(moov, box.Offset + 8, box.Offset + box.Size)
                    .Any(child => Encoding.ASCII.GetString(moov, child.Offset + 4, 4) == Localized.Strings.HdlrBox()
                        && child.Size >= 20
                        && Encoding.ASCII.GetString(moov, child.Offset + 16, 4) == Localized.Strings.VideoHandlerType())))
            {
                // Example: a 500-byte track plus a 124-byte box is rewritten as 624.
                BinaryPrimitives.WriteUInt32BigEndian(moov.AsSpan(trakOffset), (uint)(trakSize + uuidBox.Length));
                BinaryPrimitives.WriteUInt32BigEndian(moov.AsSpan(), (uint)(moov.Length + uuidBox.Length));
                stream.Position = moovOffset;
                // Writing up to the track's end, then the new box, then the rest places the box as
                // the track's last child.
                stream.Write(moov.AsSpan(0, trakOffset + trakSize));
                stream.Write(uuidBox);
                stream.Write(moov.AsSpan(trakOffset + trakSize));
                return;
            }
        }
        throw new InvalidDataException(Localized.Strings.Mp4HasNoVideoTrack());
    }

    private static IEnumerable<(int Offset, int Size)> EnumerateTopLevelBoxes(byte[] data, int start, int end)
    {
        int offset = start;
        while (offset < end)
        {
            if (end - offset < 8)
            {
                throw new InvalidDataException(Localized.Strings.Mp4BoxHeaderIsIncomplete());
            }
            int size = (int)BinaryPrimitives.ReadUInt32BigEndian(data.AsSpan(offset));
            // Rejecting sizes under 8 also guarantees the offset advances, so the loop cannot
            // stall.
            if (size < 8 || size > end - offset)
            {
                throw new InvalidDataException(Localized.Strings.Mp4BoxSizeIsInvalid());
            }
            yield return (offset, size);
            offset += size;
        }
    }
}
