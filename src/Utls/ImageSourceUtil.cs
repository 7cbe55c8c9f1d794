/*
 * Loads image files into frozen WPF bitmaps, writes cached thumbnail files, renders WPF elements
 * to PNG and reads GIF frames. GetImageSource reads the file into a byte array and first decodes
 * it with WPF's BitmapImage. If that throws, it decodes the same bytes with System.Drawing and
 * converts the GDI bitmap handle into a BitmapSource. The thumbnail methods read the source with
 * System.Drawing, scale it and save the result under folders from PathUtils, naming the file by a
 * new GUID or by the MD5 of the source path. GetThumbImageOfMaterialView and
 * DeleteThumImagePathFile build the same cache name, so the delete finds the file the other one
 * wrote.
 */
using MovieMaker.Common.Base;
using System;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MovieMaker.Common.Utls
{
    public static class ImageSourceUtil
    {
        /// <summary>
        /// Fixed thumbnail size in pixels used by GetTimeLineThumbImage; both sides are forced to
        /// 90 whatever the source's aspect ratio.
        /// </summary>
        public const int THUM_IMAGE_WIDTH = 90;
        public const int THUM_IMAGE_HEIGHT = 90;

        /// <summary>
        /// Reads the whole file into memory, so later decoding works from a MemoryStream and does
        /// not keep the file open; read errors are written to the console and rethrown to the
        /// caller.
        /// </summary>
        static byte[] GetImageBytes(string filePath)
        {
            byte[] imgBuffer = null;
            try
            {
                imgBuffer = File.ReadAllBytes(filePath);
            }
            catch (Exception ex)
            {
                Console.WriteLine(">> 获取图片数据失败." + ex.Message);
                throw ex;
            }
            return imgBuffer;
        }

        public static ImageSource GetImageSource(string imgPath)
        {
            byte[] buffer = null;
            if (!string.IsNullOrEmpty(imgPath) && System.IO.File.Exists(imgPath))
            {
                buffer = GetImageBytes(imgPath);
            }

            BitmapSource bmpSource = null;
            try
            {
                // Both decoders receive the same bytes; the GDI+ fallback covers data that
                // BitmapImage rejects but System.Drawing can read.
                bmpSource = GetBitmapImage(buffer);
            }
            catch (Exception)
            {
                bmpSource = GetBitmapSource(buffer);
            }

            buffer = null;
            return bmpSource;
        }

        /// <summary>
        /// Works like the one-argument overload but asks the decoder for width by height pixels;
        /// the fallback applies a size only when both values are non-null, which they always are
        /// from this overload.
        /// </summary>
        public static ImageSource GetImageSource(string imgPath, int width, int height)
        {
            byte[] buffer = null;
            if (!string.IsNullOrEmpty(imgPath) && System.IO.File.Exists(imgPath))
            {
                buffer = GetImageBytes(imgPath);
            }

            BitmapSource bmpSource = null;
            try
            {
                bmpSource = GetBitmapImage(buffer, width, height);
            }
            catch (Exception)
            {
                bmpSource = GetBitmapSource(buffer, width, height);
            }

            buffer = null;
            return bmpSource;
        }

        /// <summary>
        /// 获取图片的缩略图
        /// </summary>
        /// <param name="imgPath">图片文件</param>
        /// <returns>缩略图文件</returns>
        public static string GetThumbImage(string imgPath)
        {
            // A missing source gives an empty string instead of an exception, so callers must
            // check the result before using it as a path.
            if (!File.Exists(imgPath))
            {
                return string.Empty;
            }
            var strFile = System.IO.Path.GetFileName(imgPath);
            var tempFile = PathUtils.MediaCachePath;
            if (!Directory.Exists(tempFile))
            {
                Directory.CreateDirectory(tempFile);
            }
            // A fresh GUID prefixes the file name on every call, so each call writes its own new
            // thumbnail file and repeated calls for the same image are not reused.
            tempFile = System.IO.Path.Combine(tempFile, Guid.NewGuid().ToString() + strFile);
            if (!File.Exists(tempFile))
            {
                using (Bitmap img = (Bitmap)Bitmap.FromFile(imgPath))
                {
                    // Height is fixed at 150 and width follows the aspect ratio: a 1920x1080
                    // source gives rat 1.777… and tWidth (int)(150*1.777…) = 266.
                    double rat = (double)img.Width / (double)img.Height;
                    int tHeight = 150;
                    int tWidth = (int)((tHeight) * rat);
                    using (var thumb = img.GetThumbnailImage(tWidth, tHeight, null, IntPtr.Zero))
                    {
                        thumb.Save(tempFile);
                    }
                }
            }
            return tempFile;
        }
        /// <summary>
        /// 素材界面获取缩略图
        /// </summary>
        /// <param name="imgPath"></param>
        /// <param name="materialId"></param>
        /// <returns></returns>
        public static string GetThumbImageOfMaterialView(string imgPath, string materialId)
        {
            if (!File.Exists(imgPath))
            {
                return string.Empty;
            }
            var strFile = System.IO.Path.GetFileName(imgPath);
            string extension = System.IO.Path.GetExtension(imgPath);
            var tempFilePath = System.IO.Path.Combine(PathUtils.ThumbCachePath, "MaterialThumb");
            if (!Directory.Exists(tempFilePath))
            {
                Directory.CreateDirectory(tempFilePath);
            }
            // The materialId argument is overwritten with the MD5 of the path, so the cache name
            // depends only on imgPath; a .png source always maps to HASH_150.png in the
            // MaterialThumb folder.
            materialId = MD5Utl.GetMD5String(imgPath);
            string newfileName = materialId + "_" + 150 + extension;
            var tempFile = System.IO.Path.Combine(tempFilePath, newfileName);
            // An existing cached thumbnail is returned unchanged, so a replaced source file at the
            // same path keeps its old thumbnail until DeleteThumImagePathFile removes it.
            if (!File.Exists(tempFile))
            {
                using (Bitmap img = (Bitmap)Bitmap.FromFile(imgPath))
                {
                    double rat = (double)img.Width / (double)img.Height;
                    int height = 150;
                    int width = (int)((height) * rat);
                    using (var thumb = img.GetThumbnailImage(width, height, null, IntPtr.Zero))
                    {
                        thumb.Save(tempFile);
                    }
                }
            }
            return tempFile;
        }
        /// <summary>
        /// 移除原图对应的缩略图文件
        /// </summary>
        /// <param name="imgPath"></param>
        public static void DeleteThumImagePathFile(string imgPath)
        {
            // Rebuilds the name exactly as GetThumbImageOfMaterialView does; any change to the
            // folder, the _150 suffix or the hashing there must be matched here, or the delete
            // misses without any error.
            string extension = System.IO.Path.GetExtension(imgPath);
            var tempFilePath = System.IO.Path.Combine(PathUtils.ThumbCachePath, "MaterialThumb");
            string fileName = MD5Utl.GetMD5String(imgPath);
            string newfileName = fileName + "_" + 150 + extension;
            var tempFileName = System.IO.Path.Combine(tempFilePath, newfileName);
            if (File.Exists(tempFileName))
            {
                // Delete errors, such as a file locked by a reader, are swallowed, and the stale
                // thumbnail stays in place.
                try
                {
                    File.Delete(tempFileName);
                }
                catch
                { 
                
                }
            }
        }
        /// <summary>
        /// 获取图片的缩略图
        /// </summary>
        /// <param name="imgPath">图片文件</param>
        /// <returns>缩略图文件</returns>
        public static string GetTimeLineThumbImage(string imgPath)
        {
            if (!File.Exists(imgPath))
            {
                return string.Empty;
            }
            var strFile = System.IO.Path.GetFileName(imgPath);
            var tempFile = PathUtils.MediaCachePath;
            if (!Directory.Exists(tempFile))
            {
                Directory.CreateDirectory(tempFile);
            }
            // Prefixing the file name with the MD5 of the full path keeps same-named files from
            // different folders apart and lets a repeat call reuse the cached file.
            tempFile = System.IO.Path.Combine(tempFile, MD5Utl.GetMD5String(imgPath) + strFile);
            if (!File.Exists(tempFile))
            {
                using (var img = (Bitmap)System.Drawing.Image.FromFile(imgPath))
                {
                    // The thumbnail is stretched to 90x90 without keeping the aspect ratio.
                    using (var convertedImage = img.GetThumbnailImage(THUM_IMAGE_WIDTH, THUM_IMAGE_HEIGHT, null, IntPtr.Zero))
                    {
                        convertedImage.Save(tempFile);
                    }
                }
            }
            return tempFile;
        }

        /// <summary>
        /// CacheOption OnLoad makes EndInit read the whole stream, which is why the MemoryStream
        /// can be disposed right after. Freeze makes the bitmap usable from other threads. Setting
        /// only one decode dimension lets WPF keep the aspect ratio.
        /// </summary>
        private static BitmapSource GetBitmapImage(byte[] imgBuffer, int? width = null, int? height = null)
        {
            BitmapImage bitmapImage = new BitmapImage();
            try
            {
                bitmapImage.BeginInit();
                if (imgBuffer != null && imgBuffer.Length > 0)
                {
                    using (var mem = new MemoryStream(imgBuffer))
                    {
                        bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                        bitmapImage.StreamSource = mem;
                        if (width != null)
                        {
                            bitmapImage.DecodePixelWidth = width.Value;
                        }
                        if (height != null)
                        {
                            bitmapImage.DecodePixelHeight = height.Value;
                        }
                        bitmapImage.EndInit();
                        bitmapImage.Freeze();
                    }
                }
            }
            catch (Exception ex)
            {
                // EndInit closes the BeginInit/EndInit pair before the exception is rethrown to
                // GetImageSource, which then tries the GDI+ path.
                bitmapImage.EndInit();
                throw ex;
            }
            return bitmapImage;
        }

        /// <summary>
        /// The Bitmap is turned into an HBITMAP, a native GDI object that the managed Bitmap does
        /// not own, so it is deleted in finally even if conversion throws. Size options apply only
        /// when both width and height are given. A null or empty buffer returns null.
        /// </summary>
        static BitmapSource GetBitmapSource(byte[] buffer, int? width = null, int? height = null)
        {
            BitmapSource bmpSource = null;
            if (buffer != null && buffer.Length > 0)
            {
                using (var mem = new MemoryStream(buffer))
                {
                    using (var bmp = new System.Drawing.Bitmap(mem))
                    {
                        var sizeOption = BitmapSizeOptions.FromEmptyOptions();
                        if (width != null && height != null)
                        {
                            sizeOption = BitmapSizeOptions.FromWidthAndHeight(width.Value, height.Value);
                        }
                        var hBitmap = bmp.GetHbitmap();
                        try
                        {
                            bmpSource = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty,
                                 sizeOption);
                        }
                        finally
                        {
                            UnsafeMethodNative.DeleteObject(hBitmap);
                        }
                    }
                }
            }
            return bmpSource;
        }

        /// <summary>
        /// Renders the element at imgWidth by imgHeight pixels. Scaling the system DPI by the ratio
        /// of target size to actual size makes the element fill the bitmap: a 200-wide element at
        /// 96 DPI with imgWidth 400 gives xRatio 2 and a render DPI of 192. The element must
        /// already be laid out, because an ActualWidth of 0 makes the ratio infinite.
        /// </summary>
        public static void SaveImageFromFrameworkElment(FrameworkElement element, int imgWidth, int imgHeight, string filePath)
        {
            double dpiX;
            double dpiY;
            ScreenUtil.GetSystemDPI(out dpiX, out dpiY);
            // FileMode.Create overwrites any existing file at filePath.
            using (FileStream fs = new FileStream(filePath, FileMode.Create))
            {
                var xRatio = imgWidth / element.ActualWidth;
                var yRatio = imgHeight / element.ActualHeight;
                RenderTargetBitmap bit = new RenderTargetBitmap(imgWidth, imgHeight, dpiX * xRatio, dpiY * yRatio, PixelFormats.Pbgra32);
                bit.Render(element);
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bit));
                encoder.Save(fs);
            }
        }

        /// <summary>
        /// 获取GIF帧数
        /// </summary>
        /// <param name="gifPath"></param>
        /// <returns></returns>
        public static int GetFramesOfGif(string gifPath)
        {
            // A missing file gives 0 frames, but decode errors for a file that exists propagate to
            // the caller.
            int frames = 0;
            if (File.Exists(gifPath))
            {
                using (var stream = new FileStream(gifPath, FileMode.Open, FileAccess.Read))
                {
                    var decoder = new GifBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                    frames = decoder.Frames.Count;
                }
            }
            return frames;
        }

        /// <summary>
        /// gif转换jpg
        /// </summary>
        /// <param name="gifPath"></param>
        /// <param name="jpgPath"></param>
        public static void ConvertGifToJpg(string gifPath, string jpgPath)
        {
            if (File.Exists(gifPath))
            {
                using (var stream = new FileStream(gifPath, FileMode.Open, FileAccess.Read))
                {
                    var decoder = new GifBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                    var encoder = new JpegBitmapEncoder();
                    // Only the first GIF frame is encoded, so animated GIFs become a single still
                    // image.
                    encoder.Frames.Add(decoder.Frames[0]);
                    using (var jpgStream = new FileStream(jpgPath, FileMode.Create))
                    {
                        encoder.Save(jpgStream);
                    }
                }
            }
        }
    }
}
