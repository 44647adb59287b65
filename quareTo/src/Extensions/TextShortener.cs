using System;
using System.Globalization;
using Xamarin.Forms;

namespace quareTo.Extensions
{
    /// <summary>
    /// Cuts a text longer than the given length and ends it with "...".
    /// </summary>
    public class TextShortener : IValueConverter
    {
        private readonly int _maxLength;

        public TextShortener(int maxLength)
        {
            _maxLength = maxLength;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is string text && text.Length > _maxLength ? text.Substring(0, _maxLength) + "..." : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
