/*
 * Holds a WPF window base that closes on Escape, and a binding converter that turns a path string
 * into a scaled, sometimes cropped image. Convert passes through values it does not load itself
 * and reads the rest from disk into a bitmap. Images in alpha formats are cropped to their visible
 * pixels through AutoCropBitmap, and the result is scaled so its width becomes 100.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Data;
using System.Windows;
using System.Globalization;
namespace BIMLib.Windows
{
    public class WinBase : Window
    {
        public Guid Guid;
        public WinBase()
        {
            // Hooked on KeyDown so Escape closes any window deriving from this one.
            this.KeyDown += new System.Windows.Input.KeyEventHandler(this.WinBase_KeyDown);
        }

        private void WinBase_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                this.Close();
            }
        }
    }

    public class ImageSourceConverter : IValueConverter
    {
        #region IValueConverter member

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returned unchanged: null, non-strings, paths under Images\, strings naming an
            // existing file, and addresses starting with http or ftp in any case.
            if (value == null || !(value is string) || (value as string).StartsWith("Images\\") || File.Exists((value as String))
                || (value as string).ToLower().StartsWith("http") || (value as string).ToLower().StartsWith("ftp"))
                return value;

            // What remains may carry a suffix after a colon. A three-part split is read as a drive
            // letter plus path: 'C:\a\p.png:2' splits into C, \a\p.png and 2, and the first two
            // are rejoined to C:\a\p.png.
            string[] sts = (value as string).Split(':');
            if (sts.Length == 3)
            {
                sts[1] = sts[0] + ":" + sts[1];
                sts = sts.Skip(1).ToArray();
            }

            BitmapImage src = null;
            if (File.Exists(sts[0]))
            {
                using (FileStream fs = File.OpenRead(sts[0]))
                {
                    src = new BitmapImage();
                    src.BeginInit();
                    // OnLoad reads the whole file during EndInit, which lets the stream close when
                    // the using block ends.
                    src.CacheOption = BitmapCacheOption.OnLoad;
                    src.StreamSource = fs;
                    src.EndInit();
                }
            }
            if (src == null)
                return value;

            System.Windows.Media.Imaging.BitmapSource s = src as System.Windows.Media.Imaging.BitmapSource;
            // Only these alpha-carrying formats are cropped; the others keep their full size.
            if (src.Format == System.Windows.Media.PixelFormats.Bgra32 ||
                src.Format == System.Windows.Media.PixelFormats.Prgba64 ||
                src.Format == System.Windows.Media.PixelFormats.Rgba128Float ||
                src.Format == System.Windows.Media.PixelFormats.Rgba64)
                s = AutoCropBitmap(src) as System.Windows.Media.Imaging.BitmapSource;

            TransformedBitmap tb = new TransformedBitmap();
            tb.BeginInit();
            tb.Source = s;
            // Scales the width to 100: a source 400 wide gets 0.25 on both axes, keeping its
            // aspect.
            double per = 100 / s.Width;
            tb.Transform = new ScaleTransform(per, per, s.Width / 2, s.Height / 2);
            tb.EndInit();

            return tb;
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            return value;
        }

        public static ImageSource AutoCropBitmap(BitmapSource source)
        {
            if (source == null) throw new ArgumentException("source");

            // Converting to Bgra32 fixes the layout at four bytes per pixel with alpha at offset
            // 3.
            if (source.Format != PixelFormats.Bgra32)
                source = new FormatConvertedBitmap(source, PixelFormats.Bgra32, null, 0);

            int width = source.PixelWidth;
            int height = source.PixelHeight;
            int bytesPerPixel = source.Format.BitsPerPixel / 8;
            int bytesPerRow = width * bytesPerPixel;
            byte[] data = new byte[height * bytesPerRow];
            source.CopyPixels(data, bytesPerRow, 0);

            int minY = height;
            int minX = width;
            int maxY = 0;
            int maxX = 0;

            for (int py = 0; py < height; py++)
            {
                for (int px = 0; px < width; px++)
                {
                    int i = py * bytesPerRow + px * bytesPerPixel;
                    byte b = data[i + 0];
                    byte g = data[i + 1];
                    byte r = data[i + 2];
                    byte a = data[i + 3];

                    // Only alpha decides visibility; pixels with alpha of 10 or less count as
                    // empty.
                    bool isVisible = a > 10;

                    if (isVisible)
                    {
                        minX = Math.Min(px, minX);
                        maxX = Math.Max(px, maxX);
                        minY = Math.Min(py, minY);
                        maxY = Math.Max(py, maxY);
                    }
                }
            }

            // A fully transparent image has no box to crop to and is kept whole.
            if (maxX < minX)
                return source;
            // Bounds are inclusive, hence the +1. Visible pixels spanning x 3..7 and y 2..4 crop
            // to (3, 2, 5, 3).
            return new CroppedBitmap(source, new Int32Rect(minX, minY, maxX - minX + 1, maxY - minY + 1));
        }

        #endregion// IValueConverter member
    }
}
