/*
 * Lists image files in a folder and writes bitmaps to disk as JPEG.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace PhotoBooth.Base.Utils;

public static class FileUtil {
    private static List<string> _imgExtensions = new List<string>() {
		".jpg", ".jpeg", ".png", ".bmp", ".tif",
	};

	public static string[] GetImageFiles(string dir, SearchOption search = SearchOption.AllDirectories) {
		var files = Directory.GetFiles(dir, "*", search).ToList();
        // Keeps only the five listed extensions, ignoring case, so "IMG.JPG" is kept and ".tiff"
        // is not.
        files.RemoveAll(f => !_imgExtensions.Contains(Path.GetExtension(f).ToLower()));

        return files.ToArray();
	}

	/// <summary>
	/// Replaces any existing file and always writes JPEG data, whatever extension finalPath has.
	/// </summary>
	public static string SaveFile(string finalPath, Bitmap image) {
        if (File.Exists(finalPath)) {
            File.Delete(finalPath);
        }

        image.Save(finalPath, ImageFormat.Jpeg);
        return finalPath;
    }
}
