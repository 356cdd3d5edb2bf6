using System.Drawing;
using System.Drawing.Drawing2D;

namespace Bravorio.Utilities.Drawing
{
    public class IconHelper
    {
        /// <summary>
        /// Scales the bitmap to the given size with the given interpolation and makes an icon of it.
        /// </summary>
        public static Icon ConvertBitmapToIcon(Bitmap bitmap, int width, int height, InterpolationMode interpolationMode)
        {
            // The scaled bitmap is not disposed: the icon is made from its handle.
            var scaled = new Bitmap(width, height);
            using (var graphics = Graphics.FromImage(scaled))
            {
                graphics.InterpolationMode = interpolationMode;
                graphics.DrawImage(bitmap, 0, 0, width, height);
            }
            return Icon.FromHandle(scaled.GetHicon());
        }
    }
}
