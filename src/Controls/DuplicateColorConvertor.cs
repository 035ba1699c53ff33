using System;
using System.Globalization;
using Xamarin.Forms;

namespace Acquisition.Controls
{
    /// <summary>A document's DuplicateId to its row colour: a repeated document (not 0) is highlighted.</summary>
    public class DuplicateColorConvertor : IValueConverter
    {
        public static readonly Color Highlight = Color.FromHex("#FDEBD0");

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is int duplicateId && duplicateId != 0 ? Highlight : Color.White;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotSupportedException();
    }
}
