/*
 * Lists the data provider's items for the text typed into an attached text box in a drop-down
 * under the box. Down moves into the list; Enter or a click puts the chosen item into the box, and
 * Escape closes the list.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using CallDetailRecordTracker.Interfaces;

namespace CallDetailRecordTracker.Controls
{
    /// <summary>
    /// One manager drives one list and popup; AttachTextBox points them at a box, and ShowItems and
    /// Choose always act on the box attached last.
    /// </summary>
    public class AutoCompleteManager
    {
        private readonly ListBox _list = new ListBox();
        private readonly Popup _popup;
        private TextBox _textBox;
        /// <summary>
        /// Set only while Choose writes the chosen item into the box, so the TextChanged that write
        /// raises does not refill and reopen the list with that item's own matches.
        /// </summary>
        private bool _choosing;

        public IAutoCompleteDataProvider DataProvider { get; set; }

        public AutoCompleteManager()
        {
            // StaysOpen false lets a click outside the popup close it; Bottom placement, with the
            // PlacementTarget that AttachTextBox sets, puts it under the box.
            _popup = new Popup { Child = _list, Placement = PlacementMode.Bottom, StaysOpen = false };
            _list.MouseLeftButtonUp += (s, e) => Choose();
            _list.KeyDown += (s, e) =>
            {
                if (e.Key == Key.Enter)
                    Choose();
                else if (e.Key == Key.Escape)
                    _popup.IsOpen = false;
            };
        }

        public void AttachTextBox(TextBox textBox)
        {
            // Attaching the same box again returns here, so its TextChanged and PreviewKeyDown
            // handlers are not added twice.
            if (_textBox == textBox)
                return;
            _textBox = textBox;
            _popup.PlacementTarget = textBox;
            textBox.TextChanged += (s, e) => ShowItems();
            textBox.PreviewKeyDown += (s, e) =>
            {
                // PreviewKeyDown comes before the box handles Down, and Handled stops the box's
                // own caret move. Focusing the first item's container moves the keys to the list,
                // whose KeyDown then takes Enter and Escape. The container can be null when the
                // list has not made it yet.
                if (e.Key == Key.Down && _popup.IsOpen)
                {
                    _list.SelectedIndex = 0;
                    ((ListBoxItem)_list.ItemContainerGenerator.ContainerFromIndex(0))?.Focus();
                    e.Handled = true;
                }
                else if (e.Key == Key.Escape)
                    _popup.IsOpen = false;
            };
        }

        private void ShowItems()
        {
            // No list is shown without a provider, while Choose is writing, or when the text
            // changes while the box lacks keyboard focus, as when code sets it.
            if (_choosing || DataProvider == null || !_textBox.IsKeyboardFocusWithin)
                return;
            var items = DataProvider.GetItems(_textBox.Text).ToList();
            _list.ItemsSource = items;
            _list.MinWidth = _textBox.ActualWidth;
            // An empty result closes the popup rather than showing an empty list.
            _popup.IsOpen = items.Count > 0;
        }

        private void Choose()
        {
            if (_list.SelectedItem == null)
                return;
            _choosing = true;
            // The cast needs the provider's items to be strings; any other item throws
            // InvalidCastException.
            _textBox.Text = (string)_list.SelectedItem;
            _textBox.CaretIndex = _textBox.Text.Length;
            _choosing = false;
            _popup.IsOpen = false;
            _textBox.Focus();
        }
    }
}
