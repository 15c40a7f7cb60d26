/*
 * Attached properties that button styles can read for their normal, selected, hover and focused
 * images, text and brushes. None of them has metadata, so each one is null until it is set, and
 * every getter casts back to the registered type.
 */
using System.Windows;
using System.Windows.Media;

namespace JCDoodlePlugin
{
    internal static class ImageButtonProperties
    {
        /// <summary>
        /// The registered name "Image" and the GetImage and SetImage accessor names follow the
        /// attached-property naming pattern that XAML uses to find them.
        /// </summary>
        internal static readonly DependencyProperty ImageProperty =
            DependencyProperty.RegisterAttached("Image", typeof(ImageSource), typeof(ImageButtonProperties));

        internal static readonly DependencyProperty SelectedImageProperty =
            DependencyProperty.RegisterAttached("SelectedImage", typeof(ImageSource), typeof(ImageButtonProperties));

        internal static readonly DependencyProperty SelectedTextProperty =
            DependencyProperty.RegisterAttached("SelectedText", typeof(string), typeof(ImageButtonProperties));

        internal static readonly DependencyProperty MouseOverColorProperty =
            DependencyProperty.RegisterAttached("MouseOverColor", typeof(SolidColorBrush), typeof(ImageButtonProperties));

        internal static readonly DependencyProperty MouseOverImageProperty =
            DependencyProperty.RegisterAttached("MouseOverImage", typeof(ImageSource), typeof(ImageButtonProperties));

        internal static readonly DependencyProperty FocusedColorProperty =
            DependencyProperty.RegisterAttached("FocusedColor", typeof(SolidColorBrush), typeof(ImageButtonProperties));

        internal static ImageSource GetImage(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(ImageProperty);
        }

        /// <summary>
        /// Also copies the image into MouseOverImage, so a button set through this method shows the
        /// same image on hover. A different hover image has to be set after this call, or this call
        /// overwrites it.
        /// </summary>
        internal static void SetImage(DependencyObject obj, ImageSource image)
        {
            obj.SetValue(ImageProperty, image);
            obj.SetValue(MouseOverImageProperty, image);
        }

        internal static ImageSource GetSelectedImage(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(SelectedImageProperty);
        }

        internal static void SetSelectedImage(DependencyObject obj, ImageSource image)
        {
            obj.SetValue(SelectedImageProperty, image);
        }

        internal static string GetSelectedText(DependencyObject obj)
        {
            return (string)obj.GetValue(SelectedTextProperty);
        }

        internal static void SetSelectedText(DependencyObject obj, string text)
        {
            obj.SetValue(SelectedTextProperty, text);
        }

        /// <summary>
        /// The property system refuses values that are not a SolidColorBrush, so this cast only
        /// ever meets that type or null.
        /// </summary>
        internal static SolidColorBrush GetMouseOverColor(DependencyObject obj)
        {
            return (SolidColorBrush)obj.GetValue(MouseOverColorProperty);
        }

        internal static void SetMouseOverColor(DependencyObject obj, SolidColorBrush color)
        {
            obj.SetValue(MouseOverColorProperty, color);
        }

        internal static SolidColorBrush GetFocusedColor(DependencyObject obj)
        {
            return (SolidColorBrush)obj.GetValue(FocusedColorProperty);
        }

        internal static void SetFocusedColor(DependencyObject obj, SolidColorBrush color)
        {
            obj.SetValue(FocusedColorProperty, color);
        }

        internal static ImageSource GetMouseOverImage(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(MouseOverImageProperty);
        }

        internal static void SetMouseOverImage(DependencyObject obj, ImageSource image)
        {
            obj.SetValue(MouseOverImageProperty, image);
        }
    }
}
