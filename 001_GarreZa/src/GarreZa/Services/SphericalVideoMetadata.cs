using System.Buffers.Binary;
using System.Text;

namespace GarreZa.Services;

/// <summary>
/// Rewrites an MP4 in place so its video track carries a spherical metadata box; nothing is
/// re-encoded.
/// </summary>
public static class SphericalVideoMetadata
{
    public static void Inject(string path)
    {
        using FileStream stream = new FileStream(path, FileMode.Open, FileAccess.ReadWrite);
        long num = -1L;
        byte[] moov = null;
        while (stream.Position < stream.Length)
        {
            long num2 = stream.Position;
            byte[] array = new byte[8];
            stream.ReadExactly((Span<byte>)array);
            long num3 = (long)BinaryPrimitives.ReadUInt32BigEndian((ReadOnlySpan<byte>)array);
            int num4 = 8;
            if (num3 == 1L)
            {
                byte[] array2 = new byte[8];
                stream.ReadExactly((Span<byte>)array2);
                num3 = (long)BinaryPrimitives.ReadUInt64BigEndian((ReadOnlySpan<byte>)array2);
                num4 = 16;
            }
            // A size smaller than its own header or running past the end of the file means the box
            // tree is broken.
            if (num3 < num4 || num2 + num3 > stream.Length)
            {
                throw new InvalidDataException(Localized.Strings.Mp4BoxStructureIsCorrupt());
            }
            if (Encoding.ASCII.GetString(array, 4, 4) == Localized.Strings.MoovBox())
            {
                // The rewrite grows this box, so it must be the last box in the file, use a 32-bit
                // size and stay under 64 MiB to be buffered.
                if (num4 != 8 || num2 + num3 != stream.Length || num3 > 67108864L)
                {
                    throw new InvalidDataException(Localized.Strings.MoovMustBeLastBox());
                }
                num = num2;
                moov = new byte[(int)num3];
                array.CopyTo(moov, 0);
                stream.ReadExactly(moov.AsSpan(8));
                break;
            }
            // Skips the body of any box that is not the one sought, using its declared size.
            stream.Position = num2 + num3;
        }
        if (moov == null)
        {
            throw new InvalidDataException(Localized.Strings.Mp4HasNoMoovBox());
        }
        byte[] b = Encoding.UTF8.GetBytes(Localized.Strings.SphericalVideoXml());
        byte[] array3 = Convert.FromHexString(Localized.Strings.SphericalVideoUuid());
        // The new box is a 4-byte size, a 4-byte type, 16 fixed bytes from the hex string, then
        // the UTF-8 payload; a 10-byte payload gives 34.
        byte[] array4 = new byte[24 + b.Length];
        BinaryPrimitives.WriteUInt32BigEndian(array4.AsSpan(), (uint)array4.Length);
        Encoding.ASCII.GetBytes(Localized.Strings.UuidBox()).CopyTo(array4, 4);
        array3.CopyTo(array4, 8);
        b.CopyTo(array4, 24);
        foreach (var item in EnumerateTopLevelBoxes(moov, 8, moov.Length))
        {
            (int, int) tuple = item;
            if (Encoding.ASCII.GetString(moov, tuple.Item1 + 4, 4) != Localized.Strings.TrakBox())
            {
                continue;
            }
            // Only a track with a child box whose handler field, at offset 16, names the wanted
            // kind is changed.
            if (EnumerateTopLevelBoxes(moov, tuple.Item1 + 8, tuple.Item1 + tuple.Item2)
                .Where(box => Encoding.ASCII.GetString(moov, box.Offset + 4, 4) == Localized.Strings.MdiaBox())
                .Any(box => EnumerateTopLevelBoxes(moov, box.Offset + 8, box.Offset + box.Size)
                    .Any(child => Encoding.ASCII.GetString(moov, child.Offset + 4, 4) == Localized.Strings.HdlrBox()
                        && child.Size >= 20
                        && Encoding.ASCII.GetString(moov, child.Offset + 16, 4) == Localized.Strings.VideoHandlerType())))
            {
                // Both the track size and the outer box size grow by the inserted length, or
                // readers would cut the box short.
                BinaryPrimitives.WriteUInt32BigEndian(moov.AsSpan(tuple.Item1), (uint)(tuple.Item2 + array4.Length));
                BinaryPrimitives.WriteUInt32BigEndian(moov.AsSpan(), (uint)(moov.Length + array4.Length));
                stream.Position = num;
                // The new box goes right after the end of the matched track, and the shifted tail
                // is written after it.
                stream.Write(moov.AsSpan(0, tuple.Item1 + tuple.Item2));
                stream.Write(array4);
                stream.Write(moov.AsSpan(tuple.Item1 + tuple.Item2));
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
            int num = (int)BinaryPrimitives.ReadUInt32BigEndian(data.AsSpan(offset));
            // Every child must fit inside its parent's range; a size below 8 would loop forever or
            // overflow.
            if (num < 8 || num > end - offset)
            {
                throw new InvalidDataException(Localized.Strings.Mp4BoxSizeIsInvalid());
            }
            yield return (offset, num);
            offset += num;
        }
    }
}
