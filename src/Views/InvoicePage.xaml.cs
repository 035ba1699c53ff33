/*
 * Code-behind for the invoice page: it binds an InvoiceViewModel, resizes and refreshes the VAT
 * list whenever any view-model property changes, fills the currency picker, and asks the view
 * model to confirm saving or discarding when the page disappears.
 */
using Acquisition.Controls;
using Acquisition.ViewModels;

namespace Acquisition.Views
{
	public partial class InvoicePage
	{
		InvoiceViewModel ViewModel;
		public InvoicePage()
		{
			InitializeComponent();
		}

		public InvoicePage(InvoiceViewModel viewModel)
		{
			InitializeComponent();

			// ViewModel is assigned before BindingContext, so OnBindingContextChanged can already
			// read ViewModel.Currencies.
			BindingContext = ViewModel = viewModel;
			ViewModel.Navigation = Navigation;

			ViewModel.PropertyChanged += (sender, e) =>
			{
				// Sizes the list to its rows, e.g. 3 VATs at RowHeight 40 give 119; with no VAT
				// list it falls back to MinimumHeightRequest minus 1.
				VatsListView.HeightRequest = ((ViewModel.Item.Vats != null) ? (ViewModel.Item.Vats.Count * VatsListView.RowHeight) : VatsListView.MinimumHeightRequest) - 1;
				// Clearing first makes the list re-read Vats even when it is the same collection
				// instance.
				VatsListView.ItemsSource = null;
				VatsListView.ItemsSource = ViewModel.Item.Vats;
			};

			ViewModel.Load();
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			Currencies.Items.Clear();
			foreach (var item in ViewModel.Currencies)
			{
				Currencies.Items.Add(item);
			}
		}

		void OnItemSelected(object sender, Xamarin.Forms.SelectedItemChangedEventArgs args)
		{
			// Clearing the selection lets the same row be tapped again.
			VatsListView.SelectedItem = null;
		}

		protected override void OnDisappearing()
		{
			ViewModel.ConfirmSaveDiscardChanges();
			base.OnDisappearing();
		}

		protected override void OnAppearing()
		{
			if(ViewModel != null)
				ViewModel.IsLeavingForSelection = false;
			base.OnAppearing();
		}

		void Handle_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// The text colour changes only once a date is set; clearing the date leaves it as it
			// is.
			if(e.PropertyName == nameof(NullableDatePicker.NullableDate))
				if(((NullableDatePicker)sender).NullableDate.HasValue)
					((Xamarin.Forms.DatePicker)sender).TextColor = Xamarin.Forms.Color.FromHex("2B2C2D");
		}

		void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
		{
		}
	}
}
