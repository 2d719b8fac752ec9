/*
 * An integer spinner. Value is clamped into Minimum..Maximum on every set and written into txtBox.
 * The buttons and the Up/Down keys step it by one. Typed and pasted text is refused unless the
 * resulting text parses as Int32. Losing focus parses the text back into Value. Minimum and
 * Maximum are each clamped against the other, so their order matters: to move the range to
 * 200..300, set Maximum first, because setting Minimum to 200 first would clamp it to the current
 * Maximum of 100.
 */
namespace CallDetailRecordTracker.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public partial class NumericUpDown
    {
        /// <summary>
        /// Defaults give a range of 0..100 starting at 0.
        /// </summary>
        private int _value = 0;
        private int _maximum = 100;
        private int _minimum = 0;

        public NumericUpDown()
        {
            InitializeComponent();
            // Pasting is checked separately because pasted text does not pass through
            // PreviewTextInput.
            txtBox.AddHandler(DataObject.PastingEvent, new DataObjectPastingEventHandler(DataPasting));
            txtBox.PreviewTextInput += new TextCompositionEventHandler(txtBox_PreviewTextInput);
        }

        public int Value
        {
            get
            {
                return _value;
            }
            set
            {
                // Example: with range 0..100, setting 150 stores 100 and displays "100".
                if (value < Minimum)
                {
                    value = Minimum;
                }

                if (value > Maximum)
                {
                    value = Maximum;
                }

                // txtBox is null until InitializeComponent has run; a value set earlier is stored
                // but not displayed.
                if (txtBox != null)
                {
                    txtBox.Text = value.ToString();
                }

                _value = value;
            }
        }

        public int Minimum
        {
            get
            {
                return _minimum;
            }
            set
            {
                if (value > Maximum)
                {
                    value = Maximum;
                }

                _minimum = value;
                // Re-clamps the current value, e.g. Value 5 with a new Minimum of 10 becomes 10.
                this.Value = Math.Max(_minimum, Value);
            }
        }

        public int Maximum
        {
            get
            {
                return _maximum;
            }
            set
            {
                if (value < Minimum)
                {
                    value = Minimum;
                }

                _maximum = value;
                // Re-clamps the current value, e.g. Value 80 with a new Maximum of 50 becomes 50.
                this.Value = Math.Min(_maximum, Value);
            }
        }

        private void txtBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Handling Up and Down keeps the TextBox from also moving the caret; other keys pass
            // through untouched.
            switch (e.Key)
            {
                case Key.Up:
                    this.Increment();
                    e.Handled = true;
                    break;
                case Key.Down:
                    this.Decrement();
                    e.Handled = true;
                    break;
            }
        }

        private void btnUp_Click(object sender, RoutedEventArgs e)
        {
            this.Increment();
        }

        private void btnDown_Click(object sender, RoutedEventArgs e)
        {
            this.Decrement();
        }

        private void Increment()
        {
            // At Maximum the value stays put. SelectAll keeps the whole number selected, so the
            // next typed digit replaces it.
            this.Value = Math.Min(_maximum, this.Value + 1);
            txtBox.SelectAll();
        }

        private void Decrement()
        {
            this.Value = Math.Max(_minimum, this.Value - 1);
            txtBox.SelectAll();
        }

        private void txtBox_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            txtBox.SelectAll();
        }

        private void txtBox_LostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            // Losing focus is the only point where typed text is committed to Value.
            ValidateText();
        }

        void txtBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Handling the preview event stops the character from being inserted.
            e.Handled = !IsTextNumeric(e.Text);
        }

        void DataPasting(object sender, DataObjectPastingEventArgs e)
        {
            String text = e.DataObject.GetData(typeof(String)) as String;
            if (!IsTextNumeric(text))
            {
                e.CancelCommand();
                e.Handled = true;
            }
        }
        
        private void ValidateText()
        {
            // TryParse leaves 0 on failure, so empty or unparsable text becomes 0, which the Value
            // setter then clamps up to Minimum.
            int number = 0;
            Int32.TryParse(txtBox.Text, out number);
            this.Value = number;
        }

        private bool IsTextNumeric(String newText)
        {
            // Builds the text the box would hold by replacing the current selection with the new
            // text. Example: text "12" with "2" selected and input "5" tests "15".
            var number = txtBox.Text.Remove(txtBox.SelectionStart, txtBox.SelectionLength);
            number = number.Insert(txtBox.SelectionStart, newText);
            int value = 0;
            return Int32.TryParse(number, out value);
        }
    }
}
