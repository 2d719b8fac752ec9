/*
 * A text box with placeholder text. When RevertibleText is set before initialization, the box
 * shows it in dark gray at 13 points and remembers the real Foreground and FontSize. Typing or
 * pasting restores the real style and marks the content as the user's. Losing focus with only
 * whitespace puts the tip back. The new Text property hides the tip from callers that use this
 * type. Bindings and references typed as TextBox still see base.Text, tip included.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System;
using System.Windows.Input;

namespace CallDetailRecordTracker.Controls
{
    /// <summary>
    /// Textbox which keeps initial and user-selected text
    /// </summary>
    internal class RevertibleTextBox : TextBox
    {
        /// <summary>
        /// The real style, captured in OnInitialized just before the tip style replaces it.
        /// </summary>
        private double _oldFontSize;
        private Brush _oldForeground;

        private double _tipFontSize;
        private Brush _tipForeground;
        /// <summary>
        /// True once the content belongs to the user rather than the tip.
        /// </summary>
        private bool _isTextEntered;

        /// <summary>
        /// Must be set before OnInitialized, e.g. as a XAML attribute, for the tip to be shown.
        /// </summary>
        private string _revertibleText = string.Empty;

        public RevertibleTextBox()
        {
            _tipForeground = Brushes.DarkGray;
            _tipFontSize = 13d;

            DataObject.AddPastingHandler(this, OnPaste);
        }

        public string RevertibleText
        {
            get
            {
                return _revertibleText;
            }
            set
            {
                _revertibleText = value;
            }
        }

        public new string Text
        {
            get
            {
                // Reading has a side effect: when no user text has been entered, or the text
                // equals the tip, the box is emptied. Example: with tip "Search" showing, Text
                // returns "" and the box goes blank.
                if (!_isTextEntered || base.Text.Equals(RevertibleText))
                {
                    base.Text = string.Empty;
                }

                return base.Text;
            }
            set
            {
                // An empty value is ignored until the user has entered text, so assigning "" while
                // the tip shows keeps the tip.
                if (_isTextEntered || !string.IsNullOrEmpty(value))
                {
                    base.Text = value;
                }

                // Any content other than the tip switches to the real style and marks the text as
                // the user's.
                if (InputedText != _revertibleText)
                {
                    Foreground = _oldForeground;
                    FontSize = _oldFontSize;
                    _isTextEntered = true;
                }
            }
        }

        private string InputedText
        {
            get
            {
                return base.Text.Trim();
            }
            set
            {
                base.Text = value.Trim();
            }
        }
        
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // The real style is saved first, tip or not, or the tip style would be captured.
            _oldForeground = Foreground;
            _oldFontSize = FontSize;
            if (!string.IsNullOrEmpty(_revertibleText))
            {
                // Puts the tip in the box and then applies the tip style.
                InputedText = _revertibleText;
                Foreground = _tipForeground;
                FontSize = _tipFontSize;
            }
        }

        void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
			// Pastes without text data leave style and flag unchanged.
			bool isText = e.SourceDataObject.GetDataPresent(DataFormats.Text, true);
            if (!isText)
			{
                return;
			}

            string pasteText = e.SourceDataObject.GetData(DataFormats.Text) as string;

            // Reading Text here goes through the getter above, which empties the box if it still
            // holds the tip.
            if (!string.IsNullOrEmpty(pasteText) && !pasteText.Equals(Text, StringComparison.InvariantCultureIgnoreCase))
            {
                Foreground = _oldForeground;
                FontSize = _oldFontSize;
                _isTextEntered = true;
            }
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);

            // The Text getter already empties the box when no user text has been entered, so
            // focusing clears the tip through this read.
            if (Text == _revertibleText && !_isTextEntered)
            {
                _isTextEntered = true;
                InputedText = string.Empty;
                Foreground = _oldForeground;
                FontSize = _oldFontSize;
            }
        }

        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            // The style is restored before the base class inserts the character, so the first
            // character already appears in the real style.
            Foreground = _oldForeground;
            FontSize = _oldFontSize;
            _isTextEntered = true;
            base.OnTextInput(e);
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            // InputedText trims, so whitespace-only content also brings the tip back; the flag is
            // cleared last, after the setter has written the tip.
            if (InputedText == string.Empty)
            {
                Text = _revertibleText;
                Foreground = _tipForeground;
                FontSize = _tipFontSize;
                _isTextEntered = false;
            }
        }
    }
}
