/*
 * Turns one image, given either as base64 text or as an http address, into a full-size bitmap and
 * two smaller thumbnails, and then writes all three as PNG files into three subfolders of a
 * configured directory. stringConverter fills the static thumbs array, and thumbSaver later saves
 * whatever that array holds, so stringConverter must succeed first. In filesNImgs, element 1
 * carries the data or the address, while elements 0 and 2 appear only in log messages. Failures
 * are logged; stringConverter then returns false and thumbSaver returns an empty string.
 */
using System;
using System.Net;
using System.IO;
using System.Drawing;
using System.Linq;
using System.Collections.Generic;

namespace DataImporter
{
    public class Base64Parser
    {
        /// <summary>
        /// Static, so every instance shares the same three slots: index 0 holds the 40 pixel
        /// thumbnail, index 1 the 100 pixel one and index 2 the source image; this order matches
        /// the folder list in thumbSaver.
        /// </summary>
        private static Image[] thumbs = new Image[3];
        public bool stringConverter(string[] filesNImgs)
        {
            // Target sizes for thumbs[0] and thumbs[1], as used by the scaling loop below.
            int[] pixelZahlen = new int[] { 40, 100 };
            try
            {
                if (!filesNImgs[1].StartsWith("http"))
                {
                    thumbs[2] = stringToImage(filesNImgs[1]);
                }
                else
                {
                    using (HttpWebResponse httpResp = sharedMethods.webStream(filesNImgs[1]))
                    {
                        // If the response is null, no image can be loaded and false is returned.
                        if (httpResp != null)
                        {
                            using (Image webImg = Image.FromStream(httpResp.GetResponseStream()))
                            {
                                // Image.FromStream needs its stream kept open for the image's
                                // lifetime, so copying into a new Bitmap gives an image that
                                // survives disposal of both the response and webImg.
                                thumbs[2] = new Bitmap(webImg);
                            }
                        }
                        else
                        {
                            sharedMethods.logger("ERROR: The image " + filesNImgs[0] + " from File " + filesNImgs[2] + " could not be converted\r\n");
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                sharedMethods.logger("ERROR: The image " + filesNImgs[0] + " from File " + filesNImgs[2] + " could not be converted\r\n" + ex);
                return false;
            }

            try
            {
                // Builds slots 0 and 1 from slot 2; if slot 2 could not be read as an image, the
                // exception lands in the catch below and the method returns false.
                for (int i = 0; i < 2; i++)
                {
                    thumbs[i] = thumbScaler(thumbs[2], pixelZahlen[i]);
                }
            }
            catch (Exception ex)
            {
                sharedMethods.logger("ERROR: Scaling Image " + filesNImgs[0] + " from File " + filesNImgs[2] + " to a thumbnail of failed\r\n" + ex);
                return false;
            }
            return true;
        }

        private Image stringToImage(string base64String)
        {
            try
            {
                if (base64String.Length % 4 != 0)
                {
                    // Drops trailing characters so the length becomes a multiple of four, because
                    // Convert.FromBase64String rejects other lengths; a 10-character string keeps
                    // its first 8 characters (10 % 4 = 2).
                    base64String = base64String.Remove(base64String.Length - (base64String.Length % 4));
                }
                byte[] imageBytes = Convert.FromBase64String(base64String);
                if (imageBytes != null)
                {
                    ImageConverter imgConv = new ImageConverter();
                    return imgConv.ConvertFrom(imageBytes) as Image;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("ERROR: Base64-File could not be converted" + "\r\n" + ex);
            }
            return null;
        }

        /// <summary>
        /// Fits the image into a square of _width on its longer side and keeps the aspect ratio,
        /// truncating the shorter side. For 800x400 with _width 100 the ratio is 2, giving 100x50;
        /// for 300x600 the ratio is 0.5, giving 50x100; a square image takes the else branch and
        /// stays 100x100.
        /// </summary>
        private Image thumbScaler(Image thumb, int _width)
        {
            int new_imgHeight = _width;
            int new_imgWidth = _width;

            double width_height_ratio =
                (double)thumb.Width / (double)thumb.Height;

            if (width_height_ratio > 1)
            {
                new_imgHeight = (int)((double)new_imgHeight / width_height_ratio);
            }
            else
            {
                new_imgWidth = (int)((double)new_imgWidth * width_height_ratio);
            }

            return thumb.GetThumbnailImage(new_imgWidth, new_imgHeight, null, IntPtr.Zero);
        }

        public string thumbSaver(string _imgName)
        {
            string imgPath = "";
            string img_Name = _imgName + ".png";
            int moveCounter = 0;

            try
            {
                string[] folders = { "img_w40", "img_w100", "img" };
                string basePath = CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_db_thumbnail_path");
                // Looks for a name that is free in all three folders: if name.png exists in any of
                // them, it tries name_0.png, then name_1.png and so on; moveCounter ends one past
                // the suffix it chose.
                while (folders.Any(f => File.Exists(Path.Combine(Path.Combine(basePath, f), img_Name))))
                {
                    img_Name = _imgName + "_" + moveCounter++ + ".png";
                }

                for (int i = 0; i < 3; i++)
                {
                    imgPath = Path.Combine(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_db_thumbnail_path"), folders[i]);
                    if (!Directory.Exists(imgPath))
                    {
                        try
                        {
                            Directory.CreateDirectory(imgPath);
                        }
                        catch (Exception ex)
                        {
                            sharedMethods.logger("\r\nERROR: The necessary directory " + folders[i] + "does not exist and could not be created." + "\r\n" + "Thumbnail" + _imgName + " could not be saved" + "\r\n" + ex + "\r\n");
                            return "";
                        }
                    }
                    if (!File.Exists(Path.Combine(imgPath, img_Name)))
                    {
                        try
                        {
                            thumbs[i].Save(Path.Combine(imgPath, img_Name), System.Drawing.Imaging.ImageFormat.Png);
                            continue;
                        }
                        catch (Exception ex)
                        {
                            sharedMethods.logger("ERROR: Thumbnail" + _imgName + " could not be saved" + "\r\n" + ex + "\r\n");
                            return "";
                        }
                    }
                    // Reached only when the file appeared after the name search above. The name
                    // then moves on to the next free numbered name in this folder, and later
                    // folders and the returned value use that new name.
                    if (File.Exists(Path.Combine(imgPath, img_Name)))
                    {
                        for (; File.Exists(Path.Combine(imgPath, _imgName + "_" + moveCounter + ".png")); moveCounter++) ;
                        img_Name = _imgName + "_" + moveCounter + ".png";
                        try
                        {
                            thumbs[i].Save(Path.Combine(imgPath, img_Name), System.Drawing.Imaging.ImageFormat.Png);
                        }
                        catch (Exception ex)
                        {
                            sharedMethods.logger("ERROR: Thumbnail" + _imgName + " could not be saved" + "\r\n" + ex + "\r\n");
                            return "";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                sharedMethods.logger("ERROR: thumbnail " + img_Name + " could not be saved" + "\r\n" + ex);
                return "";
            }

            // Path.Combine with a single element returns that element unchanged, so the caller
            // gets the bare file name, not a full path.
            return Path.Combine(new string[] { img_Name });
        }
    }
}
