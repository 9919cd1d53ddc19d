// Stand-in for the engine's device pieces: textures and PNG files, the cameras (one rear, one front, blank), screenshots
// (a blank PNG of the screen's size), full-screen movies (printed), device info and quality levels.
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat { RGB565 = 7 }

    public class Texture2D : Texture
    {
        Texture2D() : this(1, 1)
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
        {
        }

        public void Apply()
        {
        }

        public IntPtr GetNativeTexturePtr()
        {
            return new IntPtr(GetInstanceID());
        }

        /// <summary>Takes the size of the PNG image given; false (and the size kept) for anything else.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24 || !data.AsSpan(0, 8).SequenceEqual(Png.Signature) || Encoding.ASCII.GetString(data, 12, 4) != "IHDR")
            {
                return false;
            }
            width = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16));
            height = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20));
            return true;
        }
    }

    public partial class Material
    {
        public Vector2 mainTextureOffset;
    }

    /// <summary>The device's cameras: one rear and one front, each giving a blank picture.</summary>
    public class WebCamTexture : Texture
    {
        public static WebCamDevice[] devices
        {
            get { return new[] { new WebCamDevice("Camera 0", false), new WebCamDevice("Camera 1", true) }; }
        }
    }

    public struct WebCamDevice
    {
        public string name { get; }
        public bool isFrontFacing { get; }

        internal WebCamDevice(string name, bool isFrontFacing)
        {
            this.name = name;
            this.isFrontFacing = isFrontFacing;
        }
    }

    public static partial class Application
    {
        /// <summary>Writes a blank PNG of the screen's size; a relative path is under persistentDataPath, as on Android.</summary>
        public static void CaptureScreenshot(string filename)
        {
            string path = Path.IsPathRooted(filename) ? filename : Path.Combine(persistentDataPath, filename);
            File.WriteAllBytes(path, Png.Blank(Screen.width, Screen.height));
        }
    }

    public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }

    public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

    public static class Handheld
    {
        /// <summary>There is no screen to play on: prints the movie's path and returns, as a movie the player skipped.</summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            Console.WriteLine("movie: " + path);
            return true;
        }
    }

    public static class SystemInfo
    {
        /// <summary>Stable for this machine and user, in the form of an Android device id (40 hex digits).</summary>
        public static string deviceUniqueIdentifier
        {
            get { return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant(); }
        }

        public static string graphicsDeviceVersion
        {
            get { return "OpenGL ES 2.0"; }
        }
    }

    public static class QualitySettings
    {
        static int level;

        public static int GetQualityLevel()
        {
            return level;
        }

        public static void SetQualityLevel(int index)
        {
            level = index;
        }

#pragma warning disable CA2255 // a class library's initializer, on purpose: it hooks the player loop before any frame
        [ModuleInitializer]
#pragma warning restore CA2255
        internal static void Hook()
        {
            EngineHost.Resetting += () => level = 0;
        }
    }

    /// <summary>Writes blank PNG files: an opaque black RGB image, deflated, each chunk with its CRC32.</summary>
    internal static class Png
    {
        internal static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        static readonly uint[] CrcTable = MakeTable();

        static uint[] MakeTable()
        {
            uint[] table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                }
                table[n] = c;
            }
            return table;
        }

        internal static byte[] Blank(int width, int height)
        {
            // Every row is its filter byte (0) and black pixels, all zero.
            byte[] raw = new byte[height * (1 + width * 3)];
            MemoryStream deflated = new MemoryStream();
            using (ZLibStream z = new ZLibStream(deflated, CompressionLevel.Optimal, true))
            {
                z.Write(raw, 0, raw.Length);
            }
            byte[] header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(0), width);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
            header[8] = 8;
            header[9] = 2;
            MemoryStream png = new MemoryStream();
            png.Write(Signature, 0, Signature.Length);
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", deflated.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] body = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type, 0, 4, body, 0);
            data.CopyTo(body, 4);
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in body)
            {
                crc = CrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            byte[] number = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
            s.Write(number, 0, 4);
            s.Write(body, 0, body.Length);
            BinaryPrimitives.WriteUInt32BigEndian(number, ~crc);
            s.Write(number, 0, 4);
        }
    }
}
