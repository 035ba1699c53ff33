/*
 * Keeps a nullable date, bound two ways, beside the picker's non-nullable Date, and copies each
 * into the other when it changes.
 */
using System;
using Xamarin.Forms;

namespace Acquisition.Controls
{
    /// <summary>A DatePicker whose date may be empty.</summary>
    public class NullableDatePicker : DatePicker
    {
        public static readonly BindableProperty NullableDateProperty = BindableProperty.Create(
            nameof(NullableDate), typeof(DateTime?), typeof(NullableDatePicker), null, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                // A null NullableDate leaves Date as it is, because the base picker cannot hold an
                // empty date.
                if (newValue is DateTime date)
                    ((NullableDatePicker)bindable).Date = date;
            });

        public DateTime? NullableDate
        {
            get => (DateTime?)GetValue(NullableDateProperty);
            set => SetValue(NullableDateProperty, value);
        }

        /// <summary>
        /// The NullableDate != Date check below stops the two properties from setting each other in
        /// a loop.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // A date picked by the user becomes the nullable date.
            if (propertyName == DateProperty.PropertyName && NullableDate != Date)
                NullableDate = Date;
        }
    }
}
