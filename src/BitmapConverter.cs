/*
 * Adjusts the brightness and contrast of GDI+ bitmaps with colour matrices, and the brightness of
 * WPF WriteableBitmaps by editing raw pixel bytes. The GDI+ methods draw the source into a new
 * bitmap of the same size through an ImageAttributes that holds the matrix. The WPF method copies
 * the pixels into a byte array, shifts each colour byte, and writes the array into a new bitmap
 * with the same format, DPI and palette. Each call leaves its input untouched and returns a new
 * bitmap.
 */
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Drawing;

namespace Garlatix
{
    /// <summary>
    /// Bitmap提供クラスの輝度・コントラスト調整拡張メソッド
    /// </summary>
    public static class BitmapConverter
    {
        /// <summary>
        /// 輝度調整
        /// </summary>
        /// <param name="image">対象となるImageインスタンス</param>
        /// <param name="delta">輝度調整値(-1.0f～1.0f)</param>
        /// <returns>調整後のImage</returns>
        public static System.Drawing.Bitmap AdjustBrightness(this System.Drawing.Bitmap image, float delta)
        {
            // The Bitmap(width, height) constructor creates a 32bppArgb bitmap, so the result is
            // in that format whatever the source format was.
            System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(image.Width, image.Height);
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp);

            //カラーマトリクスの作成
            System.Drawing.Imaging.ColorMatrix cm = new System.Drawing.Imaging.ColorMatrix(
                new float[][]
                    {
                        new float[]{1.0f,0.0f,0.0f,0.0f,0.0f},
                        new float[]{0.0f,1.0f,0.0f,0.0f,0.0f},
                        new float[]{0.0f,0.0f,1.0f,0.0f,0.0f},
                        new float[]{0.0f,0.0f,0.0f,1.0f,0.0f},
                        new float[]{delta,delta,delta,0.0f,1.0f}});

            //ImageAttributeを作成して、カラーマトリクスを設定する
            System.Drawing.Imaging.ImageAttributes ia = new System.Drawing.Imaging.ImageAttributes();
            // The fifth matrix row is added to red, green and blue in 0 to 1 units, so a delta of
            // 0.1 lifts a channel at 0.4 to 0.5. The alpha column is the identity, so alpha is
            // kept.
            ia.SetColorMatrix(cm);

            // The source is drawn pixel for pixel over the whole target rectangle, so every pixel
            // passes through the matrix once.
            g.DrawImage(image, new System.Drawing.Rectangle(0, 0, image.Width, image.Height), 0, 0, image.Width, image.Height, System.Drawing.GraphicsUnit.Pixel, ia);
            // The caller owns the returned bitmap.
            g.Dispose();
            ia.Dispose();

            return bmp;
        }

        /// <summary>
        /// 輝度調整(WPF)
        /// </summary>
        /// <param name="image">対象となるImageインスタンス</param>
        /// <param name="delta">輝度調整値(-1.0f～1.0f)</param>
        /// <returns>調整後のImage</returns>
        public static System.Windows.Media.Imaging.WriteableBitmap AdjustBrightness(this System.Windows.Media.Imaging.WriteableBitmap image, float delta)
        {
            // The target copies the source's size, DPI, format and palette, so the byte layout
            // read from the source also fits the target for WritePixels.
            var outBmp = new System.Windows.Media.Imaging.WriteableBitmap(
                image.PixelWidth, image.PixelHeight, image.DpiX, image.DpiY, //sizes
                image.Format, image.Palette);

            var bmpWidth = outBmp.PixelWidth;
            var bmpHeight = outBmp.PixelHeight;

            // This rounds bits up to whole bytes: 32 bits gives 4 and 24 gives 3. The stride has
            // no row padding, so a Bgra32 image 10 pixels wide has a stride of 40 and an array of
            // 40 times its height.
            int bytesPerPixel = (image.Format.BitsPerPixel + 7) / 8;
            int stride = image.PixelWidth * bytesPerPixel;
            byte[] pixels = new byte[image.PixelHeight * stride];

            image.CopyPixels(pixels, stride, 0);

            for (int y = 0; y < image.PixelHeight; y++)
            {
                for (int x = 0; x < image.PixelWidth; x++)
                {
                    // This is the offset of the first byte of pixel (x, y) in the unpadded array.
                    int i = x * bytesPerPixel + y * stride;
                    // The last byte of each pixel is left unchanged, which for a four-byte format
                    // such as Bgra32 is alpha. A three-byte format such as Bgr24 has no alpha, so
                    // all three bytes are adjusted. With one byte per pixel the loop does nothing
                    // at all.
                    for (int k = 0; k < (bytesPerPixel == 3 ? 3 : bytesPerPixel - 1); k++)
                    {
                        // Each byte is scaled to 0 to 1, shifted and clamped. A byte of 100 with a
                        // delta of 0.1 gives 0.392 + 0.1 = 0.492, which becomes 125. A byte of 200
                        // with a delta of 0.5 passes 1.0 and is clamped to 255.
                        float level = delta + pixels[i + k] / 255.0f;
                        if (level > 1.0f)
                        {
                            level = 1.0f;
                        }
                        if (level < 0.0f)
                        {
                            level = 0.0f;
                        }
                        // The clamp keeps level between 0 and 1, so this cast can never wrap. The
                        // result is truncated, not rounded.
                        pixels[i + k] = (byte)(level * 255.0f);
                    }
                }
            }

            // The whole rectangle is written from the edited array, using the same stride it was
            // read with.
            outBmp.WritePixels(new System.Windows.Int32Rect(0, 0, bmpWidth, bmpHeight), pixels, stride, 0);

            return outBmp;
        }

        /// <summary>
        /// コントラスト調整
        /// </summary>
        /// <param name="image">対象となるImageインスタンス</param>
        /// <param name="contrast">コントラスト調整値(-100 ～ 100)</param>
        /// <returns>調整後のImage</returns>
        public static System.Drawing.Bitmap AdjustContrast(this System.Drawing.Bitmap image, float contrast)
        {
            System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(image.Width, image.Height);
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp);

            // Contrast runs from -100 to 100 and the rate is squared: 0 gives 1 (no change), 50
            // gives 1.5² = 2.25, and -100 gives 0, which flattens every channel to grey.
            float contrast_rate = (100.0f + contrast) / 100.0f;
            contrast_rate *= contrast_rate;

            // This shift keeps 0.5 fixed, because 0.5 × rate + 0.5 × (1 − rate) = 0.5. With a rate
            // of 2.25 the shift is -0.625, so a channel at 0.6 becomes 1.35 − 0.625 = 0.725,
            // pushed away from the middle.
            float shift_rate = 0.5f * (1.0f - contrast_rate);

            //カラーマトリクスの作成
            System.Drawing.Imaging.ColorMatrix cm = new System.Drawing.Imaging.ColorMatrix(
                new float[][]
                    {
                        new float[]{contrast_rate,0.0f,0.0f,0.0f,0.0f},
                        new float[]{0.0f,contrast_rate,0.0f,0.0f,0.0f},
                        new float[]{0.0f,0.0f,contrast_rate,0.0f,0.0f},
                        new float[]{0.0f,0.0f,0.0f,1.0f,0.0f},
                        new float[]{shift_rate,shift_rate,shift_rate,0.0f,1.0f}
                   });

            System.Drawing.Imaging.ImageAttributes ia = new System.Drawing.Imaging.ImageAttributes();
            ia.SetColorMatrix(cm);

            // The source is drawn through the contrast matrix in the same way as in the GDI+
            // brightness method.
            g.DrawImage(image, new System.Drawing.Rectangle(0, 0, image.Width, image.Height), 0, 0, image.Width, image.Height, System.Drawing.GraphicsUnit.Pixel, ia);
            g.Dispose();
            ia.Dispose();

            return bmp;
        }
    }
}
