/*
 * A share button toggles a popup whose four rows all start at height 0. Each time the popup opens,
 * a row is raised to 60 pixels when WebBug.ShareItems has its key ("facebook", "twitter", "email")
 * or when RateLink is non-empty. Clicking a row's text passes that key to
 * WebBug.PerformShareAction. The rate row instead hands RateLink to Process.Start. RateLink must
 * be set before the popup opens for the rate row to appear.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Path=System.IO.Path;
using Microsoft.Win32;

using ValteMex.FreeTools.Logging;


namespace CallDetailRecordTracker.Controls
{
    /// <summary>
    /// Interaction logic for MarketingSharePopUp.xaml
    /// </summary>
    public partial class MarketingSharePopUp
    {
        public MarketingSharePopUp()
        {
            InitializeComponent();
            // Subscribing here means row visibility is recomputed on every opening, so share items
            // added later still show up the next time.
            bdrShareContainer.Opened += bdrShareContainer_Opened;
        }

        /// <summary>
        /// Heights are only ever raised, never set back to zero, so a row shown once stays shown
        /// for the life of the control.
        /// </summary>
        private void bdrShareContainer_Opened(object sender, EventArgs e)
        {
            var shareItems = WebBug.ShareItems;
            if (shareItems.ContainsKey("facebook"))
            {
                facebookRow.Height = new GridLength(60);
            }
            if (shareItems.ContainsKey("twitter"))
            {
                twitterRow.Height = new GridLength(60);
            }
            if (shareItems.ContainsKey("email"))
            {
                mailRow.Height = new GridLength(60);
            }
            if (!string.IsNullOrEmpty(RateLink))
            {
                rateRow.Height = new GridLength(60);
            }
        }

        /// <summary>
        /// Set by the host control; null or empty keeps the rate row collapsed.
        /// </summary>
        public string RateLink { get; set; }
        

        private void text_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the press handled stops it bubbling to parent elements; MouseUp is a
            // separate event, so the row's click handler still runs.
            e.Handled = true;
        }

        private void textUpdateFacebook_MouseUp(object sender, MouseButtonEventArgs e)
        {
            WebBug.PerformShareAction("facebook");
        }

        private void textTweet_MouseUp(object sender, MouseButtonEventArgs e)
        {
            WebBug.PerformShareAction("twitter");
        }

        private void textEmail_MouseUp(object sender, MouseButtonEventArgs e)
        {
            WebBug.PerformShareAction("email");
        }

        private void textReview_MouseUp(object sender, MouseButtonEventArgs e)
        {
            RateAndReviewClick();
        }

        private void RateAndReviewClick()
        {
           try
            {
                // Any exception from launching the link, including a missing link, is logged at
                // debug level and otherwise ignored.
                System.Diagnostics.Process.Start(RateLink);
            }
            catch (Exception ex)
            {
                Logger.Log.Debug("Exception in launching the web page. Ignoring the exception. " + ex.Message);                
            }
        }

        private void btnShare_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the popup; StaysOpen="False" in the XAML also closes it when the user clicks
            // elsewhere.
            bdrShareContainer.IsOpen = !bdrShareContainer.IsOpen;
        }
    }
}
