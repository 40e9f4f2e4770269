/*
 * Image helpers: one converts a GDI+ Icon into a WPF ImageSource through a temporary GDI bitmap
 * handle, one picks a WPF encoder from a file extension, and two read a file into a
 * WriteableBitmap or write one back to a file. ReadImage and WriteImage catch every exception, log
 * it through DebugLog.Output, and return false instead of throwing, so callers must check the
 * result.
 */
using System;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Drawing;
using System.Runtime.InteropServices;
using System.IO;             // for FileStream etc
using System.Windows;

namespace Garlatix
{
    /// <summary>
    /// ImageSourceプロバイダ拡張(Drawing.Icon)メソッド
    /// </summary>
    public static class ImageControl
    {
        private enum ImageType
        {
            Unknown = 0,
            Bitmap,     // Bitmap
            Png,        // Png
            Jpeg,       // Jpeg
        }

        /// <summary>
        /// DeleteObject releases the GDI handle made by GetHbitmap and returns false if the release
        /// fails.
        /// </summary>
        private static class NativeMethods
        {
            [DllImport("gdi32.dll", SetLastError = true)]
            static extern bool DeleteObject(System.IntPtr hObject);

            public static bool DeleteNativeObject(IntPtr hObject)
            {
                return NativeMethods.DeleteObject(hObject);
            }
        }

        /// <summary>
        /// Icon to ImageSource provider
        /// </summary>
        /// <param name="icon">icon</param>
        /// <returns>ImageSource</returns>
        public static ImageSource ToImageSource(this System.Drawing.Icon icon)
        {
            // GetHbitmap creates a GDI object that must be released manually, so it is deleted
            // after the copy below, or when the copy throws.
            using var bitmap = icon.ToBitmap();
            IntPtr hBitmap = bitmap.GetHbitmap();

            ImageSource imageSource;
            try
            {
                imageSource =
                    Imaging.CreateBitmapSourceFromHBitmap(
                        hBitmap,
                        IntPtr.Zero,
                        Int32Rect.Empty,
                        BitmapSizeOptions.FromEmptyOptions()
                    );
            }
            catch
            {
                NativeMethods.DeleteNativeObject(hBitmap);
                throw;
            }

            // A failed handle release is reported by returning null instead of the image.
            if (NativeMethods.DeleteNativeObject(hBitmap) == false)
            {
                return null;
            }

            return imageSource;
        }


        /// <summary>
        /// 画像のパスから画像型を返す
        /// </summary>
        /// <param name="path">画像ファイルパス</param>
        /// <returns></returns>
        private static ImageControl.ImageType GetImageType(this string path)
        {
            // Only .bmp and .png are recognised, in any letter case. Every other extension,
            // including none, is treated as JPEG.
            var ext = Path.GetExtension(path).ToLowerInvariant();

            if (ext.Contains(".bmp"))
            {
                return ImageType.Bitmap;
            }
            else if (ext.Contains(".png"))
            {
                return ImageType.Png;
            }
            else
            {
                return ImageType.Jpeg;
            }
        }

        /// <summary>
        /// 画像の種類に応じたエンコーダを取得する
        /// </summary>
        /// <param name="filePath">画像ファイルパス</param>
        /// <returns></returns>
        public static BitmapEncoder GetEncoder(string filePath)
        {
            var type = GetImageType(filePath);
            BitmapEncoder encoder = null;

            // GetImageType never returns Unknown, so the default branch is reached only through
            // the Bitmap case; extensions that are not recognised get the JPEG encoder.
            switch (type)
            {
                case ImageType.Png:
                    encoder = new PngBitmapEncoder();
                    break;

                case ImageType.Jpeg:
                    encoder = new JpegBitmapEncoder();
                    break;

                case ImageType.Bitmap:
                default:
                    encoder = new BmpBitmapEncoder();
                    break;
            }
            return encoder;
        }

        /// <summary>
        /// WriteableBitmapに読み込む
        /// </summary>
        /// <param name="filePath">読み込むファイル名</param>
        /// <param name="bitmap">WriteableBitmap</param>
        /// <returns></returns>
        public static bool ReadImage(string filePath, ref WriteableBitmap bitmap)
        {   // ---->
            bool ret = false;

            try
            {
                // read file to stream
                var stream = new MemoryStream(File.ReadAllBytes(filePath));

                // IgnoreColorProfile decodes the pixels without applying an embedded colour
                // profile. The WriteableBitmap built from the frame holds its own pixel buffer, so
                // the stream can be closed afterwards.
                bitmap = new WriteableBitmap(
                    BitmapFrame.Create(stream,
                        BitmapCreateOptions.IgnoreColorProfile,
                        BitmapCacheOption.Default)
                    );

                stream.Close();
                ret = true;
            }
            catch (Exception e)
            {
                DebugLog.Output("[{0}]Bitmap Error! {1}", filePath, e.Message);
                // On failure the ref parameter gets a 1×1 BlackWhite bitmap, so it never comes
                // back null.
                bitmap = new WriteableBitmap(1, 1, 1, 1, PixelFormats.BlackWhite, System.Windows.Media.Imaging.BitmapPalettes.BlackAndWhite);
                ret = false;
            }

            return ret;

        }   // <-- ReadImage()

        /// <summary>
        /// WriteableBitmapからファイルに書き出す
        /// </summary>
        /// <param name="filePath">書き込みファイル名</param>
        /// <param name="bitmap">WriteableBitmap</param>
        /// <returns></returns>
        public static bool WriteImage(string filePath, WriteableBitmap bitmap)
        {   // ----->
            bool ret = false;

            try
            {
                // write file to stream
                using (FileStream fsWrite = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                {
                    var encoder = ImageControl.GetEncoder(filePath);

                    // The encoder is given a single frame built from the bitmap and writes it to
                    // the open stream.
                    encoder.Frames.Add(BitmapFrame.Create(bitmap));

                    encoder.Save(fsWrite);
                }

                ret = true;
            }
            catch (Exception e)
            {
                DebugLog.Output("[{0}]Bitmap Error! {1}", filePath, e.Message);
                ret = false;
            }

            return ret;
        }   // <-----   WriteImage()
    }
}
