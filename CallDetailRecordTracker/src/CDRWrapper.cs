/*
 * Wraps one call record for display. IP addresses arrive as integer strings and are turned into
 * dotted text, dates are exposed as strings, and the two termination codes decide the Success or
 * Failed status and the row color. Code must be set before DestCode, because the DestCode setter
 * computes Status from both codes at that moment. BackColor recomputes Status in the same way each
 * time it is read.
 */
using System;
using System.Text;
using System.Windows.Media;
namespace CallDetailRecordTracker
{
    public class CDRWrapper
    {
        public string OriginPhone { get; set; }
        public string DestPhone { get; set; }
        public int Duration { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string RedirectReason { get; set; }

        /// <summary>
        /// Uses the current culture's default date and time format.
        /// </summary>
        public String StartDateFormat
        {
            get
            {
                return StartDate.ToString();
            }
        }

        public String EndDateFormat
        {
            get
            {
                return EndDate.ToString();
            }
        }
        private string _originIp;

        public string OriginIP
        {
            get { return _originIp; }
            set
            {
                // Convert.ToInt32 turns null into 0, which gives 0.0.0.0. It throws on text that
                // is not a number or is outside the Int32 range.
                var ip = IntToIPv4(Convert.ToInt32(value));
                _originIp = ip.ToString();
            }
        }
        private string _destIP;

        public string DestIP
        {
            get { return _destIP; }
            set {
                var ip = IntToIPv4(Convert.ToInt32(value));
                _destIP = ip.ToString();
            }
        }

        public static System.Net.IPAddress IntToIPv4(int ipAddress)
        {
            // Bytes come out in the machine's order. On little-endian machines the low byte
            // becomes the first octet, so 16777343 (0x0100007F) gives 127.0.0.1.
            byte[] bytes = BitConverter.GetBytes(ipAddress);
            return new System.Net.IPAddress(bytes);
        }


        public string MOS { get; set; }
        public string Status { get; set; }

        private string _code;
        private VoipCallTerminationCause _codeValue;

        private string _destCode;
        private VoipCallTerminationCause _destCodeValue;

        public string DestCode
        {
            get { return _destCode; }
            set
            {
                // Null maps to 0, and the cast accepts any integer, even one with no named enum
                // member.
                int destCodeValue = Convert.ToInt32(value);
                _destCodeValue = (VoipCallTerminationCause)destCodeValue;
                _destCode = value;
                
                // Success needs both the origin and destination codes to be among these four
                // causes; anything else gives Failed.
                if (_codeValue == VoipCallTerminationCause.Normalcallclearing
                    || _codeValue == VoipCallTerminationCause.Noerror
                    || _codeValue == VoipCallTerminationCause.Callawardedandbeingdeliveredinanestablishedchannel
                    || _codeValue == VoipCallTerminationCause.Permanentframemodeconnectionoperational)
                {
                    if (_destCodeValue == VoipCallTerminationCause.Normalcallclearing
                        || _destCodeValue == VoipCallTerminationCause.Noerror
                        || _destCodeValue == VoipCallTerminationCause.Callawardedandbeingdeliveredinanestablishedchannel
                        || _destCodeValue == VoipCallTerminationCause.Permanentframemodeconnectionoperational)
                    {
                        Status = "Success";
                        return;
                    }
                }
                Status = "Failed";
                
            }
        }
        public System.Windows.Media.Brush BackColor
        {
            get
            {
                // Repeats the DestCode test and also sets Status. It returns a transparent brush
                // for success, or red at alpha 50 of 255 for failure.
                if (_codeValue == VoipCallTerminationCause.Normalcallclearing
                   || _codeValue == VoipCallTerminationCause.Noerror
                   || _codeValue == VoipCallTerminationCause.Callawardedandbeingdeliveredinanestablishedchannel
                   || _codeValue == VoipCallTerminationCause.Permanentframemodeconnectionoperational)
                {
                    if (_destCodeValue == VoipCallTerminationCause.Normalcallclearing
                        || _destCodeValue == VoipCallTerminationCause.Noerror
                        || _destCodeValue == VoipCallTerminationCause.Callawardedandbeingdeliveredinanestablishedchannel
                        || _destCodeValue == VoipCallTerminationCause.Permanentframemodeconnectionoperational)
                    {
                        Status = "Success";
                        return System.Windows.Media.Brushes.Transparent;
                    }
                }
                Status = "Failed";
                return new SolidColorBrush(System.Windows.Media.Color.FromArgb(50, 0xFF, 0, 0));
            }
        }

        public string Code
        {
            get
            {
                return _code;
            }
            set
            {
                _code = value;
                // Stores the text and its enum value but leaves Status unchanged.
                int codeValue = Convert.ToInt32(value);
                _codeValue = (VoipCallTerminationCause)codeValue;
            }
        }
    }
}
