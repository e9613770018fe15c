/*
 * Picks a MIME type for a byte array by comparing its first bytes with a fixed list of image file
 * signatures. The first signature in list order that the data starts with wins. Null data, or data
 * that matches none of them, gets the generic binary type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNEVIK.AccountRight.API.Core.Extensions
{
    public static class MimeExtension
    {
        public static string GetMimeType(this byte[] data)
        {
            // Two signatures map to the same TIFF type, so the mapping is many-to-one.
            var mimes = new List<Tuple<byte[], string>>
            {
                new Tuple<byte[], string>(new byte[] { 66, 77 }, "image/bmp"),
                new Tuple<byte[], string>(new byte[] { 71, 73, 70, 56, 57, 97 }, "image/gif"),
                new Tuple<byte[], string>(new byte[] { 255, 216, 255 }, "image/jpeg"),
                new Tuple<byte[], string>(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, "image/png"),
                new Tuple<byte[], string>(new byte[] { 73, 73, 42, 0 }, "image/tiff"),
                new Tuple<byte[], string>(new byte[] { 77, 77, 0, 42 }, "image/tiff")
            };

            if (data != null)
            {
                // A signature counts only when the data is at least as long as it. A 1-byte array
                // matches nothing, because the shortest signature is two bytes long.
                foreach (var mime in mimes
                    .Where(header => data.Count() >= header.Item1.Count() && data.Take(header.Item1.Count()).SequenceEqual(header.Item1)))
                {
                    return mime.Item2;
                }
            }

            // default
            return "application/octet-stream";
        }
    }
}
