/*
 * Makes a PasswordBox's password bindable through the attached BoundPassword property. A new
 * property value is copied into the box, and the box's PasswordChanged handler is then attached.
 * Typing writes the password back to the property, and the static _updating flag keeps that
 * write-back from reassigning the box's own text.
 */
using System.Windows;
using System.Windows.Controls;

namespace CallDetailRecordTracker
{
    public class BoundPasswordBox
    {
        /// <summary>
        /// Shared by every box; true only during PasswordChanged's own SetBoundPassword call.
        /// </summary>
        static bool _updating = false;
        /// <summary>
        /// The default is null, so a bound string, the empty one included, runs the change callback.
        /// </summary>
        public static readonly DependencyProperty BoundPasswordProperty = DependencyProperty.RegisterAttached(
                                                                    "BoundPassword",
                                                                    typeof(string),
                                                                    typeof(BoundPasswordBox),
                                                                    new FrameworkPropertyMetadata(null, OnBoundPasswordChanged));

        public static string GetBoundPassword(DependencyObject d)
        {
            return (string)d.GetValue(BoundPasswordProperty);
        }

        public static void SetBoundPassword(DependencyObject d, string value)
        {
            d.SetValue(BoundPasswordProperty, value);
        }

        private static void OnBoundPasswordChanged(DependencyObject d,
                                                   DependencyPropertyChangedEventArgs e)
        {
            PasswordBox box = d as PasswordBox;

            //Remove event handler if it was attached to the dependency object already
            if (box != null)
                box.PasswordChanged -= PasswordChanged;

            //Only switch off updating when the updating was invoked by a user action.
            if (e.NewValue != null)
            {
                // Skipped when the change came from typing, because the box already holds that
                // text.
                if (!_updating)
                    box.Password = e.NewValue.ToString();
            }
            else
                box.Password = string.Empty;

            //attach event handler for a later change of the Password property
            box.PasswordChanged += PasswordChanged;
        }

        private static void PasswordChanged(object sender,
                                             RoutedEventArgs e)
        {
            // The flag wraps the write because OnBoundPasswordChanged runs synchronously inside
            // SetValue and must leave the box untouched.
            PasswordBox password = sender as PasswordBox;
            _updating = true;
            SetBoundPassword(password, password.Password);
            _updating = false;
        }
    }
}
