/*
 * A user control that exposes Password and IsInTextMode as dependency properties so markup can
 * bind and style them. The CLR properties below only forward to GetValue and SetValue, and the
 * control's layout comes from its XAML through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System;

namespace CallDetailRecordTracker.Controls
{
    /// <summary>
    /// Interaction logic for PasswordBoxAdv.xaml
    /// </summary>
    public partial class PasswordBoxAdv : UserControl
    {

        #region Dependency Properties

        /// <summary>
        /// The metadata sets no default value, so Password reads as null until something assigns
        /// it.
        /// </summary>
        public static readonly DependencyProperty PasswordProperty =
          DependencyProperty.Register("Password", typeof(String), typeof(PasswordBoxAdv), new UIPropertyMetadata());

        /// <summary>
        /// With no default given, IsInTextMode starts as false, the default of Boolean, so the
        /// unboxing cast in the getter has a value to read.
        /// </summary>
        public static readonly DependencyProperty IsInTextModeProperty =
          DependencyProperty.Register("IsInTextMode", typeof(Boolean), typeof(PasswordBoxAdv), new UIPropertyMetadata());

        #endregion

        #region Construtor/s

        public PasswordBoxAdv()
        {

            InitializeComponent();

        }

        #endregion
        
        #region Properties

        public bool IsInTextMode
        {
            get
            {
                return (bool)GetValue(IsInTextModeProperty);
            }
            set
            {
                SetValue(IsInTextModeProperty, value);
            }
        }

        public string Password
        {
            get
            {
                return (string)GetValue(PasswordProperty);
            }
            set
            {
                SetValue(PasswordProperty, value);
            }
        }

        #endregion
        
    }
}
