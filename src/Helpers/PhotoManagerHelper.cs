/*
 * Takes or picks photos, shrinks them for upload and queues them with UploadsManager, staging
 * files under an Uploading folder inside the app's photo storage. CopyToUploading places a file in
 * Uploading/<type>, and ProcessPhoto wraps a file in an UploadFile whose completion handler moves
 * a staged file back to the storage root and reloads the purchases or sales document list.
 * RestartUploadingQueued re-queues staged .jpg files the upload manager doesn't already hold.
 * ClearTemp removes the camera's temporary shots.
 */
using Acquisition.Modules.Documents;
using Acquisition.Modules.Documents.Models;
using Acr.UserDialogs;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Acquisition.Helpers
{    
    public class PhotoManagerHelper
    {
        /// <summary>
        /// Initializes the media plugin before checking the camera. Returns null after showing an
        /// alert when no camera or photo capture is available.
        /// </summary>
        public static async Task<MediaFile> TakePhoto()
        {
            await CrossMedia.Current.Initialize();

            if (!CrossMedia.Current.IsCameraAvailable ||
                !CrossMedia.Current.IsTakePhotoSupported)
            {
                UserDialogs.Instance.Alert("No camera available", "No Camera", null);
                return null;
            }

            // The timestamp runs from year to milliseconds, so photos taken in quick succession
            // get distinct names that sort by capture time.
            string name = "mp-" + System.DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".jpg";

            return await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
            {
                SaveToAlbum = false,
                Directory = "CMTemp",
                Name = name,
            });
        }

        /// <summary>
        /// Looks for the camera's CMTemp folder under Pictures first, then directly under app data.
        /// Only top-level .jpg files in whichever folder exists are deleted.
        /// </summary>
        public static void ClearTemp()
        {
            var imagesCMFolder = new DirectoryInfo(Path.Combine(FileSystem.AppDataDirectory, "Pictures", "CMTemp"));
            if (!imagesCMFolder.Exists)
                imagesCMFolder = new DirectoryInfo(Path.Combine(FileSystem.AppDataDirectory, "CMTemp"));
            if (!imagesCMFolder.Exists)
                return;

            FileInfo[] files = imagesCMFolder.GetFiles("*.jpg");

            foreach (FileInfo file in files)
            {
                file.Delete();
            }
        }

        /// <summary>
        /// Creates Uploading and its type subfolder on demand, replaces any same-named file there,
        /// and returns the copy's path. For example, Taken/mp-1.jpg with type "purchases" becomes
        /// Taken/Uploading/purchases/mp-1.jpg, and the source file stays in place.
        /// </summary>
        public static string CopyToUploading(string path, string type)
        {
            var uploadingFolder = new DirectoryInfo(Path.Combine(GetStorageFolder().FullName, "Uploading"));
            if (!uploadingFolder.Exists) uploadingFolder.Create();

            var uploadingSubfolder = new DirectoryInfo(Path.Combine(uploadingFolder.FullName, type));
            if (!uploadingSubfolder.Exists) uploadingSubfolder.Create();

            var source = new FileInfo(path);
            var target = new FileInfo(Path.Combine(uploadingSubfolder.FullName, source.Name));

            if (target.Exists) target.Delete();

            FileInfo destination = source.CopyTo(target.FullName);

            return destination.FullName;
        }

        public static async Task<MediaFile> PickPhoto()
        {
            // Returns null after an alert when picking isn't supported; picked photos are
            // requested at the plugin's Medium size.
            if (!CrossMedia.Current.IsPickPhotoSupported)
            {
                UserDialogs.Instance.Alert("Permission not granted to photos.", "Photos Not Supported", null);
                return null;
            }

            return await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions { PhotoSize = PhotoSize.Medium });
        }

        private static async Task<byte[]> ReduceImageToUpload(string filepath)
        {
            byte[] resultBytes = LoadFileAsBytes(filepath);

            var result = await PhotoResizerHelper.Analyse(resultBytes);
            // Resizes only when either side exceeds 1300 pixels, bounding both sides by 1300;
            // smaller images are uploaded with their bytes unchanged.
            if (result["width"] > 1300 || result["height"] > 1300)
            {
                resultBytes = await PhotoResizerHelper.Resize(resultBytes, 1300, 1300, filepath);
                result = await PhotoResizerHelper.Analyse(resultBytes);
            }

            return resultBytes;
        }

        /// <summary>
        /// Returns void, so callers carry on without waiting for the resize or the queueing to
        /// finish.
        /// </summary>
        public static async void ProcessPhoto(MediaFile file, string type, string category = "")
        {
            var sourceFile = new FileInfo(file.Path);
            var uploadFile = new UploadFile()
            {
                Filename = sourceFile.Name,
                Bytes = await ReduceImageToUpload(file.Path),
                FilePath = file.Path,
                Date = sourceFile.CreationTime,
                Type = type,
                Category = category,
                Size = Utilities.SizeSuffix(sourceFile.Length, 1),
            };

            uploadFile.DidUploadCompleted += async (sender, e) =>
            {
                UploadFile uploadedFile = (UploadFile)sender;

                // Only staged files are moved back. Stripping the folder names turns
                // Taken/Uploading/sales/mp-1.jpg into Taken/mp-1.jpg. The paths are matched with
                // forward slashes.
                if (uploadedFile.FilePath.Contains("Uploading/"))
                {
                    string newpath = uploadedFile.FilePath.Replace("Uploading/", "").Replace("purchases/", "").Replace("sales/", "");
                    FileInfo source = new FileInfo(uploadedFile.FilePath);
                    var destination = new FileInfo(newpath);
                    // Removing any existing file first lets MoveTo succeed, because it throws when
                    // the target already exists.
                    destination.Delete();
                    source.MoveTo(newpath);
                }

                // Any type other than "purchases" reloads the sales list. A date filter index
                // outside 0, 1 and 3 is reset to 1 before the reload.
                if (uploadedFile.Type == "purchases")
                {
                    if (!IsListInCurrentYear(PurchasesDocumentManager.Instance.DateFilterIdx))
                        PurchasesDocumentManager.Instance.DateFilterIdx = 1;
                    await PurchasesDocumentManager.Instance.LoadAsync(true);
                }
                else
                {
                    if (!IsListInCurrentYear(SalesDocumentManager.Instance.DateFilterIdx))
                        SalesDocumentManager.Instance.DateFilterIdx = 1;
                    await SalesDocumentManager.Instance.LoadAsync(true);
                }
            };

            UploadsManager.Instance.AddNewFile(uploadFile);
        }

        public static byte[] LoadFileAsBytes(string path)
        {
            var file = new FileInfo(path);
            using (var stream = file.OpenRead())
                return ReadFileAsBytes(stream);
        }

        public static byte[] ReadFileAsBytes(Stream input)
        {
            // Copies the stream in 16 KB chunks until Read returns zero, so streams of unknown
            // length are read whole.
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Prefers an existing Pictures/Taken folder and otherwise uses Taken under app data,
        /// creating it if needed. Pictures/Taken itself is never created here.
        /// </summary>
        public static DirectoryInfo GetStorageFolder()
        {
            var storageFolder = new DirectoryInfo(Path.Combine(FileSystem.AppDataDirectory, "Pictures", "Taken"));
            if (!storageFolder.Exists)
                storageFolder = new DirectoryInfo(Path.Combine(FileSystem.AppDataDirectory, "Taken"));
            if (!storageFolder.Exists)
                storageFolder.Create();
            return storageFolder;
        }

        public static void RestartUploadingQueued()
        {
            var uploadingFolder = new DirectoryInfo(Path.Combine(GetStorageFolder().FullName, "Uploading"));
            if (!uploadingFolder.Exists)
                return;

            FileInfo[] files = uploadingFolder.GetFiles("*.jpg", SearchOption.AllDirectories);
            UploadsManager uploads = UploadsManager.Instance;
            // Files are skipped when their name matches a file already in UploadsManager, so a
            // name present in two type subfolders is queued only once. The type is inferred from
            // whether the path contains "purchases/".
            foreach (var file in files.OrderByDescending(f => f.Name))
            {
                if (!uploads.Data.Any(d => d.Filename == file.Name))
                {
                    string type = file.FullName.Contains("purchases/") ? "purchases" : "sales";
                    ProcessPhoto(new MediaFile(file.FullName, null, null, null, null), type);
                }
            }

            // The uploads view is shown whenever staged files exist, even if all of them were
            // already queued.
            if (files.Any())
                MenuViewModel.ShowUploads();
        }

        static bool IsListInCurrentYear(int importDateIdx)
        {
            return (importDateIdx == 0 || importDateIdx == 1 || importDateIdx == 3);
        }
    }
}
