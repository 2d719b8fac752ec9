/*
 * Holds one set of SNMPv3 credential fields as WPF dependency properties, so bound controls see
 * every change. The private constructor limits the class to two shared instances, Instance and
 * WizardInstance, and each keeps its own values. All fields default to null.
 */
using System.Windows;

namespace CallDetailRecordTracker
{
    public class SNMPV3CredentialInfo:DependencyObject
    {
        /// <summary>
        /// Both instances are DependencyObjects created along with the type, so they belong to the
        /// thread that first touches the class; GetValue and SetValue must be called from that
        /// thread.
        /// </summary>
        public static readonly SNMPV3CredentialInfo Instance = new SNMPV3CredentialInfo();
        public static readonly SNMPV3CredentialInfo WizardInstance = new SNMPV3CredentialInfo();
        private SNMPV3CredentialInfo()
        {
        }
        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }
        public string Username
        {
            get { return (string)GetValue(UsernameProperty); }
            set { SetValue(UsernameProperty, value); }
        }

        public string Context
        {
            get { return (string)GetValue(ContextProperty); }
            set { SetValue(ContextProperty, value); }
        }
        public string Authentication
        {
            get { return (string)GetValue(AuthenticationProperty); }
            set { SetValue(AuthenticationProperty, value); }
        }
        public string Encryption
        {
            get { return (string)GetValue(EncryptionProperty); }
            set { SetValue(EncryptionProperty, value); }
        }

        /// <summary>
        /// Static fields initialise in textual order, so these registrations run after Instance and
        /// WizardInstance are built. This works only because the constructor reads and sets no
        /// property; setting one there would pass a null DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty EncryptionProperty = DependencyProperty.Register("Encryption", typeof(string), typeof(SNMPV3CredentialInfo), new UIPropertyMetadata());
        public static readonly DependencyProperty AuthenticationProperty = DependencyProperty.Register("Authentication", typeof(string), typeof(SNMPV3CredentialInfo), new UIPropertyMetadata());
        public static readonly DependencyProperty ContextProperty = DependencyProperty.Register("Context", typeof(string), typeof(SNMPV3CredentialInfo), new UIPropertyMetadata());
        public static readonly DependencyProperty UsernameProperty = DependencyProperty.Register("Username", typeof(string), typeof(SNMPV3CredentialInfo), new UIPropertyMetadata());
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(SNMPV3CredentialInfo), new UIPropertyMetadata());
    }
}
