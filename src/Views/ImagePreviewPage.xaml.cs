/*
 * Builds a compiled XAML page through InitializeComponent and, when given an
 * ImagePreviewViewModel, makes it the page's binding source.
 */
using Acquisition.ViewModels;
using Cegid.Api.CashManager;
using Cegid.Api.CashManager.Entities;

using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Acquisition.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ImagePreviewPage : ContentPage
	{
	    /// <summary>
	    /// This constructor sets no BindingContext, so the XAML bindings have nothing to read until
	    /// one is assigned.
	    /// </summary>
	    public ImagePreviewPage ()
		{
			InitializeComponent ();

		}

	    public ImagePreviewPage(ImagePreviewViewModel viewModel)
	    {
            InitializeComponent();
	        BindingContext = viewModel;
	    }
	}
}
