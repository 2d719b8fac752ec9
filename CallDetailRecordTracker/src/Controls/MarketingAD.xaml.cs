/*
 * Code-behind that only loads the XAML, whose sole child is a WebContentControl named webContent.
 */
using System.Windows.Controls;

namespace CallDetailRecordTracker.Controls
{
    /// <summary>
    /// Interaction logic for MarketingAd.xaml
    /// </summary>
    public partial class MarketingAD
    {
        public MarketingAD()
        {
            InitializeComponent();
        }
    }
}
