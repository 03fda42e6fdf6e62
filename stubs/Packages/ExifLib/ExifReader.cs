// Stand-in for ExifLib: reads the orientation tag (0x0112) of a JPEG's EXIF block.
namespace ExifLib
{
    public enum ExifOrientation { Undefined = 0, TopLeft = 1, TopRight = 2, BottomRight = 3, BottomLeft = 4, LeftTop = 5, RightTop = 6, RightBottom = 7, LeftBottom = 8 }

    public class JpegInfo
    {
        public string FileName;
        public bool IsValid;
        public ExifOrientation Orientation = ExifOrientation.Undefined;
    }

    public static class ExifReader
    {
        /// <summary>
        /// This stub reads only the orientation tag of the first IFD and fills only FileName,
        /// IsValid and Orientation; ExifLib's reader also reads other EXIF tags, such as the image
        /// size.
        /// </summary>
        public static JpegInfo ReadJpeg(byte[] data, string name)
        {
            var info = new JpegInfo { FileName = name };
            if (data == null || data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8) return info;
            info.IsValid = true;
            var at = 2;
            while (at + 4 <= data.Length && data[at] == 0xFF)
            {
                var marker = data[at + 1];
                var length = (data[at + 2] << 8) | data[at + 3];
                if (marker == 0xDA || length < 2) break;
                if (marker == 0xE1 && length >= 16 && at + 2 + length <= data.Length && data[at + 4] == 'E' && data[at + 5] == 'x' && data[at + 6] == 'i' && data[at + 7] == 'f')
                {
                    info.Orientation = Orientation(data, at + 10, at + 2 + length);
                    break;
                }
                at += 2 + length;
            }
            return info;
        }

        static ExifOrientation Orientation(byte[] d, int tiff, int end)
        {
            var little = d[tiff] == 'I';
            int U16(int i) => little ? d[i] | (d[i + 1] << 8) : (d[i] << 8) | d[i + 1];
            int U32(int i) => little ? U16(i) | (U16(i + 2) << 16) : (U16(i) << 16) | U16(i + 2);
            var ifd = tiff + U32(tiff + 4);
            if (ifd + 2 > end) return ExifOrientation.Undefined;
            var count = U16(ifd);
            for (var n = 0; n < count; n++)
            {
                var entry = ifd + 2 + n * 12;
                if (entry + 12 > end) break;
                if (U16(entry) == 0x0112)
                {
                    var value = U16(entry + 8);
                    return value >= 1 && value <= 8 ? (ExifOrientation)value : ExifOrientation.Undefined;
                }
            }
            return ExifOrientation.Undefined;
        }
    }
}
