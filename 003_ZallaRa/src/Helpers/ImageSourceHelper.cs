using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZallaRa.Helpers
{
    /// <summary>
    /// Downloads branding images and keeps them as files in the app's data folder, so a later start
    /// can show them without a network.
    /// </summary>
    public static class ImageSourceHelper
    {
        private static readonly HttpClient _client = new HttpClient();

        private static string GetPath(string fileName) => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), fileName);

        /// <summary>
        /// Null when the download fails.
        /// </summary>
        public static async Task<byte[]> DownloadImage(string uri)
        {
            try
            {
                return await _client.GetByteArrayAsync(uri);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static void SaveToDisk(string fileName, byte[] bytes)
        {
            if (bytes == null)
                return;

            var path = GetPath(fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, bytes);
        }

        /// <summary>
        /// Null when no such file was saved.
        /// </summary>
        public static ImageSource GetImageFromDisk(string fileName)
        {
            var path = GetPath(fileName);
            return File.Exists(path) ? GetImageFromByteArray(File.ReadAllBytes(path)) : null;
        }

        public static ImageSource GetImageFromByteArray(byte[] bytes)
        {
            return bytes == null ? null : ImageSource.FromStream(() => new MemoryStream(bytes));
        }
    }
}
