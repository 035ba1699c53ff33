// Stand-in for Xam.Plugin.Media (the phone's camera and gallery, a device).
// The camera "takes" its picture by copying the image file that ACQUISITION_CAMERA_IMAGE names to
// AppDataDirectory/Pictures/<Directory>/<Name>; without that file there is no camera. The gallery
// hands back a copy of the file that ACQUISITION_GALLERY_IMAGE names; without it the user cancelled.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { Small, Medium, Large, Full }

    public class StoreCameraMediaOptions
    {
        public bool SaveToAlbum { get; set; }
        public string Directory { get; set; }
        public string Name { get; set; }
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(string path, Func<Stream> streamGetter, Func<Stream> streamGetterForExternalStorage = null, string albumPath = null, string originalFilename = null)
        {
            Path = path;
        }

        public string Path { get; }
    }

    public interface IMedia
    {
        Task<bool> Initialize();
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        bool IsPickPhotoSupported { get; }
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new FileMedia();
    }

    class FileMedia : IMedia
    {
        static string Source(string setting) => Environment.GetEnvironmentVariable(setting);

        public Task<bool> Initialize() => Task.FromResult(true);

        public bool IsCameraAvailable => File.Exists(Source("ACQUISITION_CAMERA_IMAGE"));

        public bool IsTakePhotoSupported => true;

        public bool IsPickPhotoSupported => true;

        /// <summary>
        /// SaveToAlbum is ignored here, whereas the plugin also puts the photo in the device's
        /// album when it is set.
        /// </summary>
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) =>
            Task.FromResult(Copy(Source("ACQUISITION_CAMERA_IMAGE"), Path.Combine(FileSystem.AppDataDirectory, "Pictures", options.Directory ?? ""), options.Name));

        /// <summary>
        /// PhotoSize is ignored, so the file is copied unchanged, whereas the plugin scales the
        /// picked photo to that size.
        /// </summary>
        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) =>
            Task.FromResult(Copy(Source("ACQUISITION_GALLERY_IMAGE"), Path.Combine(FileSystem.AppDataDirectory, "Pictures", "Gallery"), null));

        static MediaFile Copy(string source, string folder, string name)
        {
            if (!File.Exists(source))
                return null;
            Directory.CreateDirectory(folder);
            var target = Path.Combine(folder, name ?? Path.GetFileName(source));
            File.Copy(source, target, true);
            return new MediaFile(target, null);
        }
    }
}
