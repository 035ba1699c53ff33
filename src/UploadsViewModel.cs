/*
 * Builds an upload list by merging the UploadsManager's pending files with the .jpg photos found
 * under the storage folder, skipping disk files whose name is already listed. Manager events for
 * an added, completed or failed upload all clear IsBusy and rebuild the list the same way. When a
 * completed upload leaves the manager empty, the menu switches to purchases or sales based on that
 * file's Type. Camera and import only hand off to App, and deleting removes the file from disk,
 * from Items and from Mgr.Data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acquisition.Helpers;
using Acquisition.Modules;
using Acquisition.Modules.Common;
using Acquisition.Modules.Documents;
using Acquisition.Modules.Documents.Models;
using Acquisition.Resources;

using Acr.UserDialogs;
using Ixriren.Api.Common.Models;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Acquisition
{
    public class UploadsViewModel : BaseViewModel
    {
        #region Constructors

        public UploadsViewModel()
        {
            this.Items = new ObservableRangeCollection<UploadFile>();
            this.Mgr = UploadsManager.Instance;

            this.AddHandlers();
            this.LoadFolderContent();

            RemoveAllCommand = new Command(DeleteAll);
            CameraCommand = new Command(StartCamera);
            ImportCommand = new Command(ImportPhoto);

            DeleteCommand = new Command(async (p) => await Delete((UploadFile)p));

            UploadCommand = new Command((p) => this.Upload((UploadFile)p));

        }

        /// <summary>
        /// Waits 400 ms, then opens the image preview for the file's path. ContinueWith may run off
        /// the UI thread, so the preview call is sent back through BeginInvokeOnMainThread.
        /// </summary>
        private async void Upload(UploadFile p)
        {
          
            await Task.Delay(400).ContinueWith((r) =>
            {
                Device.BeginInvokeOnMainThread(() => { App.ShowImagePreview(new Plugin.Media.Abstractions.MediaFile(p.FilePath, null)); });

            });

          
        }


        private async Task Delete(UploadFile p)
        {
            var confirmDelete = await UserDialogs.Instance.ConfirmAsync(string.Format(Resources.Resources.InvoicePageConfirmDelete, p.Filename), null,
                                                                        Resources.Resources.Yes, Resources.Resources.Cancel);

            if (confirmDelete)
            {
                // The disk file is deleted first. The row is then removed from Items, and the
                // matching pending entry, found by path, from Mgr.Data, so the next rebuild does
                // not bring it back.
                new FileInfo(p.FilePath).Delete();

                this.Items.RemoveRange(new[] { p });
                 
                var deleteMgrItem = this.Mgr.Data.FirstOrDefault(d => d.FilePath == p.FilePath);
                if (deleteMgrItem != null)
                {
                      this.Mgr.Data.Remove(deleteMgrItem);
                }
            }
        }

     
        #endregion

        #region Properties

        public ObservableRangeCollection<UploadFile> Items { get; set; }

        public UploadsManager Mgr { get; internal set; }

        public ICommand LoadItemsCommand { get; set; }
        public ICommand LoadMoreItemsCommand { get; set; }

        public ICommand RemoveAllCommand { get; set; }
        public ICommand UploadCommand { get; set; }
        public ICommand DeleteCommand { get; set; }

        public ICommand CameraCommand { get; }
        public ICommand ImportCommand { get; }

        #endregion

        #region Private Methods

        private void ImportPhoto()
        {
            App.ImportPhoto();
        }


        private void StartCamera()
        {
            App.CapturePhoto();
        }

        /// <summary>
        /// While pending files remain, the list is only refreshed. Once none are left, the app
        /// moves to purchases when e.Type is "purchases" and to sales for any other value.
        /// </summary>
        private void Mgr_DidCompletedFileUpload(object sender, UploadFile e)
        {
            this.IsBusy = false;

            this.LoadFolderContent();

            if (this.Mgr.Data.Any())
            {
                return;
            }

            if (e.Type == "purchases")
                MenuViewModel.ShowPurchases();
            else
                MenuViewModel.ShowSales();
        }


        private void Mgr_DidAddNewFile(object sender, UploadFile e)
        {
            this.IsBusy = false;
            this.LoadFolderContent();
        }

        private void Mgr_DidFailedFileUpload(object sender, UploadFile e)
        {
            this.IsBusy = false;
            this.LoadFolderContent();
        }

        /// <summary>
        /// Removing first keeps a repeated call on this instance from subscribing twice to the
        /// shared manager's events.
        /// </summary>
        public void AddHandlers()
        {
            this.RemoveHandlers();
            this.Mgr.DidCompletedFileUpload += Mgr_DidCompletedFileUpload;
            this.Mgr.DidAddNewFile += Mgr_DidAddNewFile;
            this.Mgr.DidFailedFileUpload += Mgr_DidFailedFileUpload;

        }

        public void RemoveHandlers()
        {
            this.Mgr.DidCompletedFileUpload -= Mgr_DidCompletedFileUpload;
            this.Mgr.DidAddNewFile -= Mgr_DidAddNewFile;
            this.Mgr.DidFailedFileUpload -= Mgr_DidFailedFileUpload;
        }



        private void DeleteAll()
        {
            // Looks in Pictures/Taken under app data, falls back to Taken directly under it, and
            // returns without changes when neither exists.
            var dir = new DirectoryInfo(Path.Combine(FileSystem.AppDataDirectory,"Pictures","Taken"));

            if (!dir.Exists)
            {
                dir = new DirectoryInfo(Path.Combine(FileSystem.AppDataDirectory, "Taken"));
            }

                if (!dir.Exists)

                {
                    return;
                }

                // Only top-level .jpg files are deleted; the list is then rebuilt from the
                // manager's pending files alone.
                foreach (var file in dir.GetFiles("*.jpg"))
                {
                    file.Delete();
                }


            this.Items.Clear();
            this.Items.AddRange(Mgr.Data, System.Collections.Specialized.NotifyCollectionChangedAction.Add);

        }


        /// <summary>
        /// Pending manager files come first, then disk photos in descending name order. A disk
        /// photo whose file name matches an already listed row is left out, so a pending file is
        /// not shown twice.
        /// </summary>
        private void LoadFolderContent()
        {
            this.Items.Clear();

            this.Items.AddRange(Mgr.Data, System.Collections.Specialized.NotifyCollectionChangedAction.Add);

            var dirInfo = PhotoManagerHelper.GetStorageFolder();

                var items = new List<UploadFile>();

            var files = dirInfo.GetFiles("*.jpg", SearchOption.AllDirectories);

                files.OrderByDescending(f => f.Name).ToList().ForEach(file =>
                {

                    if (!Items.Any(d => d.Filename == file.Name))
                    {
                        // Files found on disk are marked as already uploaded, with a readable size
                        // and their creation time.
                        items.Add(new UploadFile()
                        {
                            Filename = file.Name,
                            FilePath = file.FullName,
                            IsUploaded = true,
                            Size = Utilities.SizeSuffix(file.Length),
                            Date = file.CreationTime,
                        });

                    }

                });

                this.Items.AddRange(items, System.Collections.Specialized.NotifyCollectionChangedAction.Add);

            
        }

        #endregion
    }
}
