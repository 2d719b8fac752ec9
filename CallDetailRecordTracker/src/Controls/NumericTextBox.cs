/*
 * A TextBox that checks each typed or pasted string before it lands. It builds the text that would
 * result and requires it to parse as a double when DataType is "double", otherwise as an Int32.
 * The result must also lie within MinValue/MaxValue when they are set and, if longer than one
 * character, must not start with '0'. Rejected typing is swallowed by marking the preview event
 * handled; rejected pastes are cancelled. The limits are stored as int? dependency properties and
 * read back as double? for comparison.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace CallDetailRecordTracker.Controls
{
    public class NumericTextBox : TextBox
    {
        /// <summary>
        /// "double" selects double parsing; any other value, including null, selects Int32 parsing.
        /// </summary>
        public static readonly DependencyProperty DataTypeProperty
            = DependencyProperty.Register("DataType", typeof(string), typeof(NumericTextBox),
              new UIPropertyMetadata());

        public static readonly DependencyProperty MaxValueProperty
            = DependencyProperty.Register("MaxValue", typeof(int?), typeof(NumericTextBox),
              new UIPropertyMetadata());

        public static readonly DependencyProperty MinValueProperty
           = DependencyProperty.Register("MinValue", typeof(int?), typeof(NumericTextBox),
             new UIPropertyMetadata());

        public NumericTextBox()
        {
            AddHandler(DataObject.PastingEvent, new DataObjectPastingEventHandler(DataPasting));
        }

        /// <summary>
        /// Null means no lower bound; otherwise the stored int is widened to double.
        /// </summary>
        public double? MinValue
        {
            get
            {
                var toValue = ((int?)this.GetValue(MinValueProperty));
                if (!toValue.HasValue)
                {
                    return null;
                }
                else
                {
                   return toValue.GetValueOrDefault();
                }

            }
            set
            {
                this.SetValue(MinValueProperty, (int?)value);
            }
        }

        public double? MaxValue
        {
            get
            {
                var toValue = ((int?)this.GetValue(MaxValueProperty));
                if (!toValue.HasValue)
                {
                    return null;
                }
                else
                {
                    return toValue.GetValueOrDefault();
                }
            }
            set
            {
                this.SetValue(MaxValueProperty, (int?)value);
            }
        }

        public string DataType
        {
            get
            {
                return ((string)this.GetValue(DataTypeProperty));
            }
            set
            {
                this.SetValue(DataTypeProperty, value);
            }
        }

        void DataPasting(object sender, DataObjectPastingEventArgs e)
        {
            // Pasted strings go through the same checks as typed characters.
            String text = e.DataObject.GetData(typeof(String)) as String;
            if (!IsTextValid(text))
            {
                e.CancelCommand();
                e.Handled = true;
            }
        }

        private bool IsTextValid(String newText)
        {
            Boolean result = true;
            // Replaces the current selection with the new text, giving the text the box would hold
            // after the edit.
            var number = Text.Remove(this.SelectionStart, this.SelectionLength);
            number = number.Insert(this.SelectionStart, newText);

            result = IsNumericText(number) && IsInRange(number);

            // Example: "07" and "0.5" are refused, while "0" alone is allowed.
            if (result && (number.Length > 1) && (number[0] == '0')) 
            {
                result = false;
            }
            
            return result;
        }

        /// <summary>
        /// Text that does not parse as a double counts as in range here, leaving rejection to
        /// IsNumericText. Each partial entry is checked, so with MaxValue 100, typing "1" after
        /// "10" gives "101" and is refused. A partial entry below a MinValue above zero may still
        /// grow to it, so only values below both MinValue and zero are refused.
        /// </summary>
        private bool IsInRange(string data)
        {
            double value = 0;
            bool result = true;
            if (double.TryParse(data, out value))
            {
                if ((MinValue != null) && (value < Math.Min(MinValue.Value, 0)))
                {
                    result = false;
                }
                if ((MaxValue != null) && (value > MaxValue.Value))
                {
                    result = false;
                }
            }
            return result;

        }

        private bool IsNumericText(string str)
        {
            bool result = false;
            if (DataType == "double")
            {
                double value = 0;
                result = double.TryParse(str, out value);
            }
            else
            {
                int value = 0;
                result = Int32.TryParse(str, out value);
            }
            return result;
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            // Setting Handled on the preview event keeps the TextInput stage from inserting the
            // character.
            base.OnPreviewTextInput(e);
            e.Handled = !IsTextValid(e.Text);
        }

    }

}
