/*
 * Gives ListView rows alternating colours. The ListView arrives as the converter parameter, and
 * the bound item's position in its ItemsSource picks the colour, so conversion works in one
 * direction only.
 */
using AlnoRo.Database;
using System;
using Xamarin.Forms;

namespace AlnoRo.Tools
{
    public class ListViewBackgroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int index = 0;
            // Items are matched by reference. A match at an even index gets White and at an odd
            // index Silver, and an item missing from the source throws.
            foreach (object item in (parameter as ListView).ItemsSource)
            {
                if (item != value)
                {
                    index++;
                    continue;
                }

                if (index % 2 == 0)
                {
                    return Color.White;
                }
                return Color.Silver;
            }
            throw new InvalidOperationException("invalid parameters provided");
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
			throw new NotImplementedException();
        }
    }
}
