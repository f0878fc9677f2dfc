// Stand-in for Plugin.Media (Xam.Plugin.Media): the camera "takes" a small placeholder picture, saved where the app asks inside the app's data folder.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new Camera();

        class Camera : IMedia
        {
            // An 8x8 blue PNG.
            const string Picture = "iVBORw0KGgoAAAANSUhEUgAAAAgAAAAICAIAAABLbSncAAAAEUlEQVR42mNQmnUNK2IYWhIAGBFkgQ6qv10AAAAASUVORK5CYII=";

            public bool IsCameraAvailable => true;
            public bool IsTakePhotoSupported => true;

            public Task<bool> Initialize() => Task.FromResult(true);

            /// <summary>
            /// The token and DefaultCamera are ignored and no camera opens. The real plugin returns
            /// null when the user cancels, which never happens here.
            /// </summary>
            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default)
            {
                string dir = Directory.CreateDirectory(Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, options.Directory ?? "")).FullName;
                string path = Path.Combine(dir, string.IsNullOrEmpty(options.Name) ? $"IMG_{DateTime.Now:yyyyMMdd_HHmmss}.jpg" : options.Name);
                File.WriteAllBytes(path, Convert.FromBase64String(Picture));
                return Task.FromResult(new MediaFile(path));
            }
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        Task<bool> Initialize();
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default);
    }

    public enum CameraDevice
    {
        Rear
    }

    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
        public CameraDevice DefaultCamera { get; set; }
    }

    public sealed class MediaFile
    {
        readonly string path;

        public MediaFile(string path)
        {
            this.path = path;
        }

        public Stream GetStream() => File.OpenRead(path);
    }
}
