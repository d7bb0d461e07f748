// Stand-in for Emgu.CV (OpenCV for .NET), which no registry here serves: only the members that
// CameraAccess calls. A capture reads one frame from an http(s) URL or a file path, decodes it
// with StbImageSharp and keeps it as BGR pixels; an image encodes as JPEG with StbImageWriteSharp.
using System;
using System.IO;
using System.Net.Http;
using StbImageSharp;
using StbImageWriteSharp;

namespace Emgu.CV
{
    public class VideoCapture : IDisposable
    {
        private readonly string _source;

        public VideoCapture(string fileName)
        {
            _source = fileName;
        }

        public void Start()
        {
        }

        public void Stop()
        {
        }

        /// <summary>
        /// Reads the current frame of the source; null when it gives none.
        /// </summary>
        public Mat QueryFrame()
        {
            byte[] encoded;
            if (_source.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || _source.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                using (var httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
                    encoded = httpClient.GetByteArrayAsync(_source).GetAwaiter().GetResult();
            }
            else
                encoded = File.ReadAllBytes(_source);

            var decoded = ImageResult.FromMemory(encoded, StbImageSharp.ColorComponents.RedGreenBlue);
            var mat = new Mat { Width = decoded.Width, Height = decoded.Height, Data = decoded.Data };
            for (int i = 0; i < mat.Data.Length; i += 3)
            {
                (mat.Data[i], mat.Data[i + 2]) = (mat.Data[i + 2], mat.Data[i]);
            }
            return mat;
        }

        public bool Retrieve(Mat mat, int flag = 0)
        {
            var frame = QueryFrame();
            mat.Width = frame.Width;
            mat.Height = frame.Height;
            mat.Data = frame.Data;
            return true;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A frame of 8-bit pixels, three channels in BGR order.
    /// </summary>
    public class Mat : IDisposable
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public byte[] Data { get; set; }

        public Image<TColor, TDepth> ToImage<TColor, TDepth>() where TColor : struct
        {
            return new Image<TColor, TDepth>(this);
        }

        public void Dispose()
        {
        }
    }

    public class Image<TColor, TDepth> : IDisposable where TColor : struct
    {
        private readonly Mat _mat;

        public Image(Mat mat)
        {
            _mat = mat;
        }

        /// <summary>
        /// The image as JPEG at the given quality (0 to 100).
        /// </summary>
        public byte[] ToJpegData(int quality = 95)
        {
            var rgb = (byte[])_mat.Data.Clone();
            for (int i = 0; i < rgb.Length; i += 3)
            {
                (rgb[i], rgb[i + 2]) = (rgb[i + 2], rgb[i]);
            }
            using (var stream = new MemoryStream())
            {
                new ImageWriter().WriteJpg(rgb, _mat.Width, _mat.Height, StbImageWriteSharp.ColorComponents.RedGreenBlue, stream, quality);
                return stream.ToArray();
            }
        }

        public void Dispose()
        {
        }
    }
}

namespace Emgu.CV.Structure
{
    public struct Bgr
    {
    }
}
