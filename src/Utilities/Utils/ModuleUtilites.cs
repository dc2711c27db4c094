/*
 * Turns GDI+ icons and bitmaps into WPF images by encoding them as PNG in memory and decoding
 * that; an icon is turned into a bitmap first.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;

namespace Utilities.Utils
{
    public static class ModuleUtilites
    {
        public static BitmapImage ConvertToBitmapImage(Icon icon)
        {
            return ConvertToBitmapImage(icon.ToBitmap());
        }

        public static BitmapImage ConvertToBitmapImage(Bitmap bitmap)
        {
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                var image = new BitmapImage();
                image.BeginInit();
                // OnLoad reads the whole stream during EndInit, so the image outlives the disposed
                // stream. Freeze then lets other threads use it.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                image.Freeze();
                return image;
            }
        }
    }
}
