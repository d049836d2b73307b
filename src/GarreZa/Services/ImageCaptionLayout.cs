/*
 * Computes rectangles for an image and its caption in a 640 by 360 space. Page keeps the image
 * fixed at the origin and places the caption outside it, returning a box that covers both.
 * Calculate instead shrinks the image, keeping its aspect ratio, to leave room for the caption,
 * then centers the pair.
 */
using GarreZa.Models;

namespace GarreZa.Services;

public static class ImageCaptionLayout
{
    public readonly record struct Box(double X, double Y, double Width, double Height);

    public static (Box Image, Box Caption, Box Bounds) Page(PageElement element)
    {
        var vertical = element.CaptionPosition is "left" or "right";
        // Caption sizes are percentages of 640 or 360, capped at 100; zero or negative picks a
        // default of 192 wide for side captions or 108 high otherwise.
        var captionWidth = element.CaptionWidth > 0 ? Math.Min(100, element.CaptionWidth) * 640 / 100 : vertical ? 192 : 640;
        var captionHeight = element.CaptionHeight > 0 ? Math.Min(100, element.CaptionHeight) * 360 / 100 : vertical ? 360 : 108;
        var x = element.CaptionPosition == "left" ? -captionWidth
            : element.CaptionPosition == "right" ? 640
            : (640 - captionWidth) / 2;
        var y = element.CaptionPosition == "above" ? -captionHeight : vertical ? (360 - captionHeight) / 2 : 360;
        var left = Math.Min(0, x); var top = Math.Min(0, y);
        // Bounds start at the most negative corner, so a left caption with default width gives x
        // of -192 and bounds of -192, 0, 832, 360.
        return (new(0, 0, 640, 360), new(x, y, captionWidth, captionHeight), new(left, top, Math.Max(640, x + captionWidth) - left, Math.Max(360, y + captionHeight) - top));
    }

    // Fits the image within the bounds while reserving a caption area.
    public static (Box Image, Box Caption) Calculate(PageElement element, double imageWidth, double imageHeight, double width = 640, double height = 360)
    {
        var horizontal = element.CaptionPosition is "left" or "right";
        var captionFirst = element.CaptionPosition is "above" or "left";
        var captionWidth = element.CaptionWidth * width / 100;
        var captionHeight = element.CaptionHeight * height / 100;
        // Without an explicit size, 30 percent of the axis is reserved for the caption, and at
        // least one unit is kept for the image.
        var availableWidth = horizontal ? Math.Max(1, width - (captionWidth > 0 ? captionWidth : width * 0.3)) : width;
        var availableHeight = horizontal ? height : Math.Max(1, height - (captionHeight > 0 ? captionHeight : height * 0.3));
        var ratio = imageWidth / imageHeight;
        // For a 1920 by 1080 image with a default caption below, available height is 252, so width
        // is min(640, 448), which is 448.
        var renderWidth = Math.Min(availableWidth, availableHeight * ratio);
        var renderHeight = renderWidth / ratio;
        if (captionWidth <= 0) captionWidth = horizontal ? renderWidth * 0.3 : renderWidth;
        if (captionHeight <= 0) captionHeight = horizontal ? renderHeight : height * 0.3;
        if (horizontal)
        {
            var left = (width - renderWidth - captionWidth) / 2;
            return (new(left + (captionFirst ? captionWidth : 0), (height - renderHeight) / 2, renderWidth, renderHeight),
                new(left + (captionFirst ? 0 : renderWidth), (height - captionHeight) / 2, captionWidth, captionHeight));
        }
        var top = (height - renderHeight - captionHeight) / 2;
        return (new((width - renderWidth) / 2, top + (captionFirst ? captionHeight : 0), renderWidth, renderHeight),
            new((width - captionWidth) / 2, top + (captionFirst ? 0 : renderHeight), captionWidth, captionHeight));
    }
}
