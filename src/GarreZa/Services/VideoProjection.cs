/*
 * Maps a flat video screen placed in a panorama onto equirectangular lookup images. ScreenCorners
 * turns an element's normalized corner positions into yaw and pitch for the current view. Mapping
 * fits a projective transform from those four corners to the unit square and returns a function
 * that gives texture coordinates, or null, for a direction. WriteMaps samples that function over a
 * grid and writes two 16-bit PGM files, one for U and one for V.
 */
namespace GarreZa.Services;

using System.Numerics;
using Models;

public static class VideoProjection
{
    public const int TextureSize = 1024;

    private static Vector3 Direction(double yaw, double pitch)
    {
        // Yaw 0 and pitch 0 give +Z, yaw 90 gives +X, and positive pitch tilts toward +Y.
        double a = yaw * Math.PI / 180, p = pitch * Math.PI / 180;
        return new((float)(Math.Sin(a) * Math.Cos(p)), (float)Math.Sin(p), (float)(Math.Cos(a) * Math.Cos(p)));
    }

    public static List<PagePoint> ScreenCorners(PageElement element, TourView view)
    {
        var center = Direction(view.HlookAt, view.VlookAt);
        var right = Direction(view.HlookAt + 90, 0);
        var up = Vector3.Cross(center, right);
        // Half the field of view as a tangent: a 90 degree fov gives 1.
        var half = Math.Tan(Math.Clamp(view.Fov, 1, 140) * Math.PI / 360);
        double aspect = double.IsFinite(element.ScreenAspectRatio) && element.ScreenAspectRatio > 0 ? element.ScreenAspectRatio : 16.0 / 9;
        return element.ScreenCorners.Select(c =>
        {
            // Corner coordinates 0 to 1 become -1 to 1, and only the narrower axis is shrunk: at
            // 16:9 the horizontal extent is the full half and the vertical extent is 0.5625 of it.
            var d = Vector3.Normalize(center + right * (float)((c.X * 2 - 1) * half * Math.Min(1, aspect)) + up * (float)((c.Y * 2 - 1) * half * Math.Min(1, 1 / aspect)));
            return new PagePoint { Ath = Math.Atan2(d.X, d.Z) * 180 / Math.PI, Atv = Math.Asin(d.Y) * 180 / Math.PI };
        }).ToList();
    }

    public static Func<double, double, (double U, double V)?> Mapping(IReadOnlyList<PagePoint> corners, ImageCaptionLayout.Box? bounds = null)
    {
        if (corners.Count != 4) throw new InvalidOperationException("Video hotspot needs 4 screen corners.");
        var unit = corners.Select(c => Direction(c.Ath, c.Atv)).ToArray();
        var o = Vector3.Normalize(unit.Aggregate(Vector3.Zero, (a, b) => a + b));
        // Basis of the plane tangent at the corners' mean direction. Z replaces Y as the helper
        // axis when o is nearly vertical, so the cross product stays nonzero.
        var x = Vector3.Normalize(Vector3.Cross(Math.Abs(o.Y) > .99 ? Vector3.UnitZ : Vector3.UnitY, o));
        var y = Vector3.Cross(o, x);
        var rows = new double[8, 9];
        for (int i = 0; i < 4; i++)
        {
            float d = Vector3.Dot(unit[i], o);
            if (d <= .001) throw new InvalidOperationException("Video hotspot crosses panorama from behind.");
            // Dividing by d projects each corner onto the tangent plane, which is why a corner at
            // or behind 90 degrees from o is rejected.
            double px = Vector3.Dot(unit[i], x) / d, py = Vector3.Dot(unit[i], y) / d;
            // Corners map in order to (0,0), (1,0), (1,1), (0,1), so they must go around the
            // screen.
            double tx = i is 1 or 2 ? 1 : 0, ty = i >= 2 ? 1 : 0;
            double[] row1 = [px, py, 1, 0, 0, 0, -tx * px, -tx * py, tx];
            double[] row2 = [0, 0, 0, px, py, 1, -ty * px, -ty * py, ty];
            for (int j = 0; j < 9; j++) { rows[i * 2, j] = row1[j]; rows[i * 2 + 1, j] = row2[j]; }
        }
        for (int i = 0; i < 8; i++)
        {
            // Gauss-Jordan elimination with partial pivoting on eight equations, with the ninth
            // coefficient fixed at 1; afterwards column 8 holds the coefficients h0 to h7.
            int p = Enumerable.Range(i, 8 - i).MaxBy(r => Math.Abs(rows[r, i]));
            if (Math.Abs(rows[p, i]) < 1e-9) throw new InvalidOperationException("Screen projection is singular.");
            for (int j = i; j < 9; j++) (rows[i, j], rows[p, j]) = (rows[p, j], rows[i, j]);
            double d = rows[i, i];
            for (int j = i; j < 9; j++) rows[i, j] /= d;
            for (int r = 0; r < 8; r++) if (r != i)
            {
                double f = rows[r, i];
                for (int j = i; j < 9; j++) rows[r, j] -= f * rows[i, j];
            }
        }
        return (yaw, pitch) =>
        {
            var v = Direction(yaw, pitch);
            float d = Vector3.Dot(v, o);
            if (d <= 0) return null;
            double px = Vector3.Dot(v, x) / d, py = Vector3.Dot(v, y) / d;
            double den = rows[6, 8] * px + rows[7, 8] * py + 1;
            double uv = (rows[0, 8] * px + rows[1, 8] * py + rows[2, 8]) / den;
            double vv = (rows[3, 8] * px + rows[4, 8] * py + rows[5, 8]) / den;
            // Bounds describe a box in a 640 by 360 frame: u 0.5 becomes 320, and a box at X 160
            // with width 320 gives 0.5.
            if (bounds is { } b) { uv = (uv * 640 - b.X) / b.Width; vv = (vv * 360 - b.Y) / b.Height; }
            return double.IsFinite(uv) && double.IsFinite(vv) && uv is >= 0 and <= 1 && vv is >= 0 and <= 1 ? (uv, vv) : null;
        };
    }

    public static void WriteMaps(IReadOnlyList<PagePoint> corners, int width, string xPath, string yPath, CancellationToken token, ImageCaptionLayout.Box? bounds = null)
    {
        var map = Mapping(corners, bounds);
        // The grid is 2:1 and pixel centres are sampled, so with width 2048, column 0 is yaw
        // -179.91 and row 0 is pitch -89.91.
        int height = width / 2;
        using var xs = File.Create(xPath);
        using var ys = File.Create(yPath);
        byte[] head = System.Text.Encoding.ASCII.GetBytes($"P5\n{width} {height}\n65535\n");
        xs.Write(head);
        ys.Write(head);
        byte[] rowX = new byte[width * 2], rowY = new byte[width * 2];
        for (int y = 0; y < height; y++)
        {
            token.ThrowIfCancellationRequested();
            for (int x = 0; x < width; x++)
            {
                var uv = map((x + .5) * 360.0 / width - 180, (y + .5) * 180.0 / height - 90);
                // Hits become 0 to 1023. 65535 marks directions outside the screen and cannot come
                // from a hit.
                var u = uv is { } hit ? (int)Math.Round(hit.U * 1023) : 65535;
                var v = uv is { } uvHit ? (int)Math.Round(uvHit.V * 1023) : 65535;
                (rowX[x * 2], rowX[x * 2 + 1]) = ((byte)(u >> 8), (byte)u);
                (rowY[x * 2], rowY[x * 2 + 1]) = ((byte)(v >> 8), (byte)v);
            }
            xs.Write(rowX);
            ys.Write(rowY);
        }
    }
}
