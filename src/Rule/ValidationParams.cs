/*
 * Holds bindable values in dependency properties. BindingProxy carries any object in Data and,
 * being a Freezable, must return a fresh instance from CreateInstanceCore. ValidationParams
 * carries the string Data that FileNameRule reads as the full export path for its length check.
 */
using System.Windows;

namespace MovieMaker.Common.Rule
{
    public class BindingProxy : Freezable
    {
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }

        public object Data
        {
            get { return (object)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy), new UIPropertyMetadata(null));
    }

    public class ValidationParams : DependencyObject
    {
        public string Data
        {
            get { return (string)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        /// <summary>
        /// Defaults to an empty string, which FileNameRule treats as having no path and so skips
        /// the length check.
        /// </summary>
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(string), typeof(ValidationParams), new FrameworkPropertyMetadata(string.Empty));
    }
}
