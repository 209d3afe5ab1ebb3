// Stand-in for ExifLib's ExifReader.ReadJpeg: hands the JPEG to MetadataExtractor and returns the
// EXIF date ("yyyy:MM:dd HH:mm:ss", null when absent) and GPS degrees/minutes/seconds with their
// hemispheres (zeros and Unknown when absent).
using System.IO;
using System.Linq;
using MetadataExtractor;
using MetadataExtractor.Formats.Exif;
using MetadataExtractor.Formats.Jpeg;

namespace ExifLib
{
    public static class ExifReader
    {
        public static JpegInfo ReadJpeg(Stream stream)
        {
            var directories = JpegMetadataReader.ReadMetadata(stream);
            var info = new JpegInfo
            {
                DateTime = directories.OfType<ExifIfd0Directory>().FirstOrDefault()?.GetString(ExifDirectoryBase.TagDateTime)
                    ?? directories.OfType<ExifSubIfdDirectory>().FirstOrDefault()?.GetString(ExifDirectoryBase.TagDateTimeOriginal)
            };
            var gps = directories.OfType<GpsDirectory>().FirstOrDefault();
            if (gps != null)
            {
                info.GpsLatitude = Degrees(gps, GpsDirectory.TagLatitude);
                info.GpsLongitude = Degrees(gps, GpsDirectory.TagLongitude);
                var lat = gps.GetString(GpsDirectory.TagLatitudeRef);
                var lon = gps.GetString(GpsDirectory.TagLongitudeRef);
                info.GpsLatitudeRef = lat == "N" ? ExifGpsLatitudeRef.North : lat == "S" ? ExifGpsLatitudeRef.South : ExifGpsLatitudeRef.Unknown;
                info.GpsLongitudeRef = lon == "E" ? ExifGpsLongitudeRef.East : lon == "W" ? ExifGpsLongitudeRef.West : ExifGpsLongitudeRef.Unknown;
            }
            return info;
        }

        static double[] Degrees(GpsDirectory gps, int tag) =>
            gps.GetRationalArray(tag)?.Select(r => r.ToDouble()).ToArray() ?? new double[3];
    }

    /// <summary>
    /// This stub declares only the date and GPS members; ExifLib's JpegInfo also has others, such
    /// as Width, Height and Orientation, which are neither declared nor read here.
    /// </summary>
    public class JpegInfo
    {
        public string DateTime { get; set; }
        public double[] GpsLatitude { get; set; } = new double[3];
        public double[] GpsLongitude { get; set; } = new double[3];
        public ExifGpsLatitudeRef GpsLatitudeRef { get; set; }
        public ExifGpsLongitudeRef GpsLongitudeRef { get; set; }
    }

    public enum ExifGpsLatitudeRef
    {
        Unknown, North, South
    }

    public enum ExifGpsLongitudeRef
    {
        Unknown, East, West
    }
}
