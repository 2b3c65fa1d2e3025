/*
 * Converts System.Drawing bitmaps into WPF image sources, either by re-encoding through a memory
 * stream or by copying from a GDI bitmap handle. Both methods return null when an exception
 * occurs.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Drawing;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Windows;

namespace CommonControl.UserClass
{
    public static class BConverterB
    {
        /// <summary>
        /// Win32 call that frees the GDI bitmap handle made by GetHbitmap; the garbage collector
        /// does not release that handle.
        /// </summary>
        [DllImport("gdi32")]
        private static extern int DeleteObject(IntPtr o);
        /// <summary>
        /// Saves the bitmap to memory in its own format and decodes it again. On any exception it
        /// returns null, as BitmapToBitmapSource does.
        /// </summary>
        public static BitmapImage BitmapToBitmapImage(Bitmap bitmap)
        {
            BitmapImage bi = new BitmapImage();
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    bitmap.Save(ms, bitmap.RawFormat);
                    bi.BeginInit();
                    bi.StreamSource = ms;
                    // OnLoad decodes the whole stream during EndInit, so the image stays usable
                    // after the using block disposes the stream.
                    bi.CacheOption = BitmapCacheOption.OnLoad;
                    bi.EndInit();
                    bi.Freeze(); // 可选: 使BitmapImage在跨线程使用时不可变
                }
            }
            catch
            {
                bi = null;
            }
            return bi;
        }

        public static BitmapSource BitmapToBitmapSource(Bitmap bitmap)
        {
            try
            {
                IntPtr hBitmap = bitmap.GetHbitmap();
                BitmapSource bs = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions()) as BitmapSource;
                // The returned source stays valid once the handle is deleted, so the handle is
                // freed at once rather than leaking one GDI object per call.
                DeleteObject(hBitmap);
                return bs;
            }
            catch
            {
                return null;
            }
        }

        

    }
}
