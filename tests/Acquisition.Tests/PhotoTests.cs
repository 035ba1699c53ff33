/*
 * Exercises photo capture, gallery import, upload and the uploads screen with real JPEG files
 * written under the test folder. Camera and gallery images come from paths set in environment
 * variables, and without one the command reports that no camera is available or leaves the
 * dashboard shown. Sent photos are kept under Taken, pending ones under Taken/Uploading/<type>,
 * and the copy received by the API under uploads/A, and the assertions inspect all three on disk.
 */
using System;
using System.IO;
using System.Linq;
using Acquisition.Modules.Documents;
using Acquisition.ViewModels;
using Acquisition.Views;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;

namespace Acquisition.Tests
{
    public class PhotoTests : AppTest
    {
        string AppData => Path.Combine(Folder, "app");
        string Taken => Path.Combine(AppData, "Taken");

        /// <summary>
        /// Writes a blank JPEG of the given size at quality 80 and returns its path, so tests can
        /// compare pixel sizes and bytes later.
        /// </summary>
        string Picture(string name, int width, int height)
        {
            var path = Path.Combine(Folder, name);
            using (var bitmap = new SKBitmap(width, height))
            using (var data = bitmap.Encode(SKEncodedImageFormat.Jpeg, 80))
                File.WriteAllBytes(path, data.ToArray());
            return path;
        }

        /// <summary>
        /// Reads the width and height through an SKCodec from the file header.
        /// </summary>
        static (int, int) Size(string path)
        {
            using (var codec = SKCodec.Create(path))
                return (codec.Info.Width, codec.Info.Height);
        }

        /// <summary>
        /// Fails unless the detail page is the image preview, then returns that page's view model.
        /// </summary>
        ImagePreviewViewModel Preview => (ImagePreviewViewModel)Assert.IsType<ImagePreviewPage>(Detail.CurrentPage).BindingContext;

        UploadsViewModel Uploads => (UploadsViewModel)Shown<UploadsPage>().BindingContext;

        [Fact]
        public void ATakenPhotoIsShrunkUploadedAndListed()
        {
            Start("tok-a");
            Menu.CameraCommand.Execute(null);
            Assert.Equal("No camera available", Dialogs.Messages.Single());
            Assert.IsType<HomePage>(Detail.CurrentPage);

            Environment.SetEnvironmentVariable("ACQUISITION_CAMERA_IMAGE", Picture("big.jpg", 2600, 1300));
            // Set to 2 so the check after the upload shows that sending a purchase sets the date
            // filter back to 1.
            PurchasesDocumentManager.Instance.DateFilterIdx = 2;
            Menu.CameraCommand.Execute(null);
            var preview = Preview;
            Assert.StartsWith(Path.Combine(AppData, "Pictures", "CMTemp", "mp-"), preview.Photo.Path);
            Assert.True(preview.IsVisible);
            // Category 1 of the preview is expected to be sent as Meals.
            preview.SelectedCategory = preview.Categories[1];
            preview.UploadCommand.Execute(null);

            var document = ApiDocuments.Single();
            Assert.Equal(("purchases", "Meals", 0, DateTime.Today), ((string)document["Type"], (string)document["Category"], (int)document["DocStatus"], ((DateTime)document["ImportDate"]).Date));
            var stored = Path.Combine(Taken, Path.GetFileName(preview.Photo.Path));
            // The 2600 × 1300 picture is halved to 1300 × 650, keeping its 2:1 ratio, both in
            // Taken and in the uploaded copy.
            Assert.Equal((1300, 650), Size(stored));
            Assert.Equal((1300, 650), Size(Directory.GetFiles(Path.Combine(Folder, "uploads", "A")).Single()));
            // After the upload, the temporary capture folder and the pending Uploading tree are
            // both empty.
            Assert.Empty(Directory.GetFiles(Path.Combine(AppData, "Pictures", "CMTemp")));
            Assert.Empty(Directory.GetFiles(Path.Combine(Taken, "Uploading"), "*", SearchOption.AllDirectories));
            Assert.Equal(1, PurchasesDocumentManager.Instance.DateFilterIdx);
            Assert.Equal((int)document["Id"], PurchasesDocumentManager.Instance.Data.Single().Id);
            Assert.Equal(stored, Uploads.Items.Single().FilePath);
        }

        [Fact]
        public void AnImportedPhotoIsSentAsItIsAndACancelDoesNothing()
        {
            Start("tok-a");
            Menu.ImportCommand.Execute(null);
            Assert.IsType<HomePage>(Detail.CurrentPage);

            Environment.SetEnvironmentVariable("ACQUISITION_GALLERY_IMAGE", Picture("small.jpg", 800, 600));
            Menu.ImportCommand.Execute(null);
            // Type index 1 sends the photo as a sale instead of a purchase.
            Preview.TypeIndex = 1;
            Preview.UploadCommand.Execute(null);
            Assert.Equal("sales", (string)ApiDocuments.Single()["Type"]);
            Assert.Equal((800, 600), Size(Path.Combine(Taken, "small.jpg")));
            // An imported 800 × 600 picture is neither resized nor re-encoded: the uploaded bytes
            // equal the source file.
            Assert.Equal(File.ReadAllBytes(Path.Combine(Folder, "small.jpg")), File.ReadAllBytes(Directory.GetFiles(Path.Combine(Folder, "uploads", "A")).Single()));
        }

        [Fact]
        public void RetakeReplacesThePhoto()
        {
            Environment.SetEnvironmentVariable("ACQUISITION_CAMERA_IMAGE", Picture("big.jpg", 100, 100));
            Start("tok-a");
            Menu.CameraCommand.Execute(null);
            var first = Preview.Photo.Path;
            // The pause separates the two captures in time, and the test then requires a new path
            // to a file that exists.
            System.Threading.Thread.Sleep(5);
            Preview.RetakeCommand.Execute(null);
            Assert.NotEqual(first, Preview.Photo.Path);
            Assert.True(File.Exists(Preview.Photo.Path));
        }

        [Fact]
        public void TheUploadsScreenListsDeletesAndSendsAgain()
        {
            Directory.CreateDirectory(Taken);
            foreach (var name in new[] { "mp-1.jpg", "mp-3.jpg", "mp-2.jpg" })
                File.Copy(Picture(name, 10, 10), Path.Combine(Taken, name));
            Start("tok-a");
            Menu.UploadsCommand.Execute(null);
            var uploads = Uploads;
            // The files are copied in the order 1, 3, 2 but listed 3, 2, 1, so the list order does
            // not follow creation order.
            Assert.Equal(new[] { "mp-3.jpg", "mp-2.jpg", "mp-1.jpg" }, uploads.Items.Select(i => i.Filename));
            Assert.EndsWith(" bytes", uploads.Items[0].Size);

            // Before Answer is set to true the confirmation is declined, so mp-3 stays on disk.
            uploads.DeleteCommand.Execute(uploads.Items[0]);
            Assert.True(File.Exists(Path.Combine(Taken, "mp-3.jpg")));
            Dialogs.Answer = true;
            uploads.DeleteCommand.Execute(uploads.Items[0]);
            Assert.False(File.Exists(Path.Combine(Taken, "mp-3.jpg")));
            Assert.Equal(2, uploads.Items.Count);

            // After mp-3 is deleted, row 0 is mp-2; the preview opens asynchronously, hence
            // WaitFor.
            Find<ListView>(Detail.CurrentPage, "ItemsListView").NotifyRowTapped(0, null);
            WaitFor(() => Detail.CurrentPage is ImagePreviewPage);
            Assert.Equal(Path.Combine(Taken, "mp-2.jpg"), Preview.Photo.Path);
            Detail.PopAsync();

            uploads.RemoveAllCommand.Execute(null);
            Assert.Empty(Directory.GetFiles(Taken));
            Assert.Empty(uploads.Items);

            Environment.SetEnvironmentVariable("ACQUISITION_GALLERY_IMAGE", Picture("g.jpg", 10, 10));
            uploads.ImportCommand.Execute(null);
            Assert.IsType<ImagePreviewPage>(Detail.CurrentPage);
        }

        [Fact]
        public void PhotosLeftUploadingAreSentAgainAtStart()
        {
            // Leaves one purchase and one sale in the pending Uploading folders, as an interrupted
            // upload would.
            foreach (var (type, name) in new[] { ("purchases", "mp-1.jpg"), ("sales", "mp-2.jpg") })
            {
                Directory.CreateDirectory(Path.Combine(Taken, "Uploading", type));
                File.Copy(Picture(name, 10, 10), Path.Combine(Taken, "Uploading", type, name));
            }
            Start("tok-a");
            // Start sends both again, the sale before the purchase.
            Assert.Equal(new[] { ("sales", "mp-2.jpg"), ("purchases", "mp-1.jpg") }, ApiDocuments.Select(d => ((string)d["Type"], (string)d["Filename"])));
            Assert.True(File.Exists(Path.Combine(Taken, "mp-1.jpg")));
            // Opening with FileShare.None throws if any handle to the moved file is still open.
            using (File.Open(Path.Combine(Taken, "mp-1.jpg"), FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
            Assert.Empty(UploadsManager.Instance.Data);
            Assert.IsType<UploadsPage>(Detail.CurrentPage);
        }

        [Fact]
        public void AFailedUploadStaysQueuedOnceAndOnDisk()
        {
            Directory.CreateDirectory(Path.Combine(Taken, "Uploading", "sales"));
            File.Copy(Picture("mp-1.jpg", 10, 10), Path.Combine(Taken, "Uploading", "sales", "mp-1.jpg"));
            // The stored settings sign in with a token the API rejects, so the queued upload
            // fails.
            File.WriteAllText(Path.Combine(AppData, "settings.json"), "{\"IsLoggedIn\": true, \"AuthToken\": \"revoked\"}");
            Start();
            // Running the queue again after Start must not add the photo twice: the manager holds
            // one entry, and the file stays in Uploading/sales.
            Helpers.PhotoManagerHelper.RestartUploadingQueued();
            Assert.Equal("mp-1.jpg", UploadsManager.Instance.Data.Single().Filename);
            Assert.True(File.Exists(Path.Combine(Taken, "Uploading", "sales", "mp-1.jpg")));
            Assert.Equal("mp-1.jpg", Uploads.Items.Single().Filename);
        }
    }
}
