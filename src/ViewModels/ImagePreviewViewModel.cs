/*
 * Shows a photo for the user to send and lets them retake it, pick purchases or sales and an
 * optional category. It then hands the photo to the photo helper and opens the uploads screen.
 * Categories load in the background from the constructor; until they arrive, or if the call fails,
 * the list stays empty and the category picker is hidden.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Acquisition.Helpers;
using Cegid.Api.CashManager;
using Cegid.Api.CashManager.Entities;
using Plugin.Media.Abstractions;
using Xamarin.Forms;

namespace Acquisition.ViewModels
{
    /// <summary>The photo taken or imported, before it is sent as a purchase or sales document of a category.</summary>
    public class ImagePreviewViewModel : BaseViewModel
    {
        public ImagePreviewViewModel(MediaFile photo)
        {
            Photo = photo;
            // The order of these entries must match what Upload reads from TypeIndex.
            Types = new List<string> { Resources.Resources.MenuPagePurchases, Resources.Resources.MenuPageSales };
            RetakeCommand = new Command(Retake);
            UploadCommand = new Command(Upload);
            LoadCategories();
        }

        MediaFile photo;
        public MediaFile Photo { get => photo; set => SetProperty(ref photo, value); }

        public List<string> Types { get; }

        /// <summary>0 purchases, 1 sales.</summary>
        public int TypeIndex { get; set; }

        List<DocumentCategory> categories = new List<DocumentCategory>();
        public List<DocumentCategory> Categories { get => categories; set => SetProperty(ref categories, value); }

        public DocumentCategory SelectedCategory { get; set; }

        /// <summary>The category part shows when the API has categories.</summary>
        public bool IsVisible => Categories.Count > 0;

        public ICommand RetakeCommand { get; }
        public ICommand UploadCommand { get; }

        async void LoadCategories()
        {
            var result = await CashManagerApi.Instance.GetCategories();
            if (result.HaveError)
                return;
            Categories = result.Data;
            // IsVisible is computed from Categories, so it needs its own change notice to be read
            // again.
            OnPropertyChanged(nameof(IsVisible));
        }

        async void Retake()
        {
            var file = await PhotoManagerHelper.TakePhoto();
            if (file != null)
                Photo = file;
        }

        void Upload()
        {
            // Any index other than 1 counts as purchases.
            var type = TypeIndex == 1 ? "sales" : "purchases";
            var path = PhotoManagerHelper.CopyToUploading(Photo.Path, type);
            // Without a chosen category an empty string is sent.
            PhotoManagerHelper.ProcessPhoto(new MediaFile(path, null), type, SelectedCategory?.Category ?? "");
            PhotoManagerHelper.ClearTemp();
            MenuViewModel.ShowUploads();
        }
    }
}
