/*
 * Maps numeric call termination causes to readable text through Description attributes. Values
 * below 0x100 are single cause codes. Three members sit between 0x00040000 and 0x00070000. The
 * rest are 32-bit values whose trailing comments give a status number. Every literal is
 * hexadecimal, so a cause read as decimal has to be converted before it is compared: 16 is 0x10,
 * which is Normalcallclearing. A value with no member has no description, and
 * AttributeHelper.GetEnumDescription returns it as its number.
 */
using System.ComponentModel;

namespace CallDetailRecordTracker
{
    /// <summary>
    /// The base type is long because several literals, such as 0xA1000011, are larger than
    /// int.MaxValue (0x7FFFFFFF) and would not compile with the default int base.
    /// </summary>
    public enum VoipCallTerminationCause : long
    {
        /// <summary>
        /// Zero is also the default of the type, so an uninitialised field reads as No error.
        /// </summary>
        [Description(@"No error")]
        Noerror                                                     = 0x0,

        [Description(@"Unallocated (unassigned) number")]
        Unallocatedunassignednumber                                 = 0x1,

        [Description(@"No route to specified transit network (national use)")]
        Noroutetospecifiedtransitnetwork                            = 0x2,

        [Description(@"No route to destination")]
        Noroutetodestination                                        = 0x3,

        [Description(@"Send special information tone")]
        Sendspecialinformationtone                                  = 0x4,

        [Description(@"Misdialed trunk prefix (national use)")]
        Misdialedtrunkprefix                                        = 0x5,

        [Description(@"Channel unacceptable")]
        Channelunacceptable                                         = 0x6,

        [Description(@"Call awarded and being delivered in an established channel")]
        Callawardedandbeingdeliveredinanestablishedchannel          = 0x7,

        [Description(@"Preemption")]
        Preemption                                                  = 0x8,

        [Description(@"Preemption—circuit reserved for reuse")]
        Preemptioncircuitreservedforreuse                           = 0x9,

        /// <summary>
        /// The values jump from 0x9 to 0x10. 0x10 is 16, so 10 through 15 have no member.
        /// </summary>
        [Description(@"Normal call clearing")]
        Normalcallclearing                                          = 0x10,

        /// <summary>
        /// 0x11 is 17, the (17) that TerminationCases shows for User busy and stores as 18.
        /// </summary>
        [Description(@"User busy")]
        Userbusy                                                    = 0x11,

        [Description(@"No user responding")]
        Nouserresponding                                            = 0x12,

        [Description(@"No answer from user (user alerted)")]
        Noanswerfromuser                                            = 0x13,

        [Description(@"Subscriber absent")]
        Subscriberabsent                                            = 0x14,

        [Description(@"Call rejected")]
        Callrejected                                                = 0x15,

        [Description(@"Number changed")]
        Numberchanged                                               = 0x16,

        /// <summary>
        /// 0x17 to 0x19 (23 to 25) have no member; 0x1A is 26.
        /// </summary>
        [Description(@"Non-selected user clearing")]
        Nonselecteduserclearing                                     = 0x1A,

        [Description(@"Destination out of order")]
        Destinationoutoforder                                       = 0x1B,

        [Description(@"Invalid number format (address incomplete)")]
        Invalidnumberformat                                         = 0x1C,

        [Description(@"Facility rejected")]
        Facilityrejected                                            = 0x1D,

        [Description(@"Response to STATUS ENQUIRY")]
        ResponsetoStatusenquiry                                     = 0x1E,

        /// <summary>
        /// 0x1F is 31.
        /// </summary>
        [Description(@"Normal, unspecified")]
        Normalunspecified                                           = 0x1F,

        /// <summary>
        /// 0x22 is 34; 32 and 33 have no member.
        /// </summary>
        [Description(@"No circuit/channel available")]
        Nocircuitchannelavailable                                   = 0x22,

        [Description(@"Network out of order")]
        Networkoutoforder                                           = 0x26,

        [Description(@"Permanent frame mode connection out of service")]
        Permanentframemodeconnectionoutofservice                    = 0x27,

        [Description(@"Permanent frame mode connection operational")]
        Permanentframemodeconnectionoperational                     = 0x28,

        /// <summary>
        /// 0x29 is 41, matching the (41) Temporary failure in TerminationCases.
        /// </summary>
        [Description(@"Temporary failure")]
        Temporaryfailure                                            = 0x29,

        [Description(@"Switching equipment congestion")]
        Switchingequipmentcongestion                                = 0x2A,

        [Description(@"Access information discarded")]
        Accessinformationdiscarded                                  = 0x2B,

        [Description(@"Requested circuit/channel not available")]
        Requestedcircuitchannelnotavailable                         = 0x2C,

        /// <summary>
        /// 0x2E is 46; 0x2D has no member.
        /// </summary>
        [Description(@"Precedence call blocked")]
        Precedencecallblocked                                       = 0x2E,

        [Description(@"Resource unavailable, unspecified")]
        Resourceunavailableunspecified                              = 0x2F,

        /// <summary>
        /// 0x31 is 49; 0x30 has no member.
        /// </summary>
        [Description(@"Quality of Service not available")]
        QualityofServicenotavailable                                = 0x31,

        [Description(@"Requested facility not subscribed")]
        Requestedfacilitynotsubscribed                              = 0x32,

        /// <summary>
        /// 0x35 is 53, matching the (53) on TerminationCases.OperationViolated.
        /// </summary>
        [Description(@"Service operation violated")]
        Serviceoperationviolated                                    = 0x35,

        [Description(@"Incoming calls barred")]
        Incomingcallsbarred                                         = 0x36,

        [Description(@"Incoming calls barred within Closed User Group (CUG)")]
        IncomingcallsbarredwithinClosedUserGroup                    = 0x37,

        [Description(@"Bearer capability not authorized")]
        Bearercapabilitynotauthorized                               = 0x39,

        [Description(@"Bearer capability not presently available")]
        Bearercapabilitynotpresentlyavailable                       = 0x3A,

        /// <summary>
        /// 0x3E is 62; 0x3B to 0x3D have no member.
        /// </summary>
        [Description(@"Inconsistency in designated outgoing access information and subscriber class")]
        Inconsistencyindesignatedoutgoingaccessinformationandsubscriberclass = 0x3E,

        [Description(@"Service or option not available, unspecified")]
        Serviceoroptionnotavailable                                 = 0x3F,

        [Description(@"Bearer capability not implemented")]
        Bearercapabilitynotimplemented                              = 0x41,

        [Description(@"Channel type not implemented")]
        Channeltypenotimplemented                                   = 0x42,

        [Description(@"Requested facility not implemented")]
        Requestedfacilitynotimplemented                             = 0x45,

        [Description(@"Only restricted digital information bearer capability is available (national use)")]
        Onlyrestricteddigitalinformationbearercapabilityisavailable = 0x46,

        /// <summary>
        /// 0x4F is 79.
        /// </summary>
        [Description(@"Service or option not implemented, unspecified")]
        Serviceoroptionnotimplemented                               = 0x4F,

        /// <summary>
        /// 0x51 is 81; 0x50 has no member.
        /// </summary>
        [Description(@"Invalid call reference value")]
        Invalidcallreferencevalue                                   = 0x51,

        [Description(@"Identified channel does not exist")]
        Identifiedchanneldoesnotexist                               = 0x52,

        [Description(@"A suspended call exists, but this call identity does not")]
        Asuspendedcallexistsbutthiscallidentitydoesnot              = 0x53,

        [Description(@"Call identity in use")]
        Callidentityinuse                                           = 0x54,

        [Description(@"No call suspended")]
        Nocallsuspended                                             = 0x55,

        [Description(@"Call having the requested call identity has been cleared")]
        Callhavingtherequestedcallidentityhasbeencleared            = 0x56,

        [Description(@"User not member of CUG (Closed User Group)")]
        UsernotmemberofCug                                          = 0x57,

        [Description(@"Incompatible destination")]
        Incompatibledestination                                     = 0x58,

        [Description(@"Destination number missing and DC not subscribed")]
        DestinationnumbermissingandDCnotsubscribed                  = 0x5A,

        [Description(@"Invalid transit network selection (national use)")]
        Invalidtransitnetworkselection                              = 0x5B,

        /// <summary>
        /// 0x5F is 95.
        /// </summary>
        [Description(@"Invalid message, unspecified")]
        Invalidmessageunspecified                                   = 0x5F,

        [Description(@"Mandatory information element is missing")]
        Mandatoryinformationelementismissing                        = 0x60,

        [Description(@"Message type nonexistent or not implemented")]
        Messagetypenonexistentornotimplemented                      = 0x61,

        [Description(@"Message is not compatible with the call state, or the message type is nonexistent or not implemented")]
        Messageisnotcompatiblewiththecallstate                      = 0x62,

        [Description(@"An information element or parameter does not exist or is not implemented")]
        Aninformationelementorparameterdoesnotexist                 = 0x63,

        [Description(@"Invalid information element contents")]
        Invalidinformationelementcontents                           = 0x64,

        [Description(@"The message is not compatible with the call state")]
        Themessageisnotcompatiblewiththecallstate                  = 0x65,

        /// <summary>
        /// 0x66 is 102, the code that TerminationCases lists as (102).
        /// </summary>
        [Description(@"Call terminated when timer expired; a recovery routine executed to recover from the error")]
        Callterminatedwhentimerexpired                              = 0x66,

        [Description(@"Parameter nonexistent or not implemented - passed on (national use)")]
        Parameternonexistentornotimplemented                        = 0x67,

        [Description(@"Message with unrecognized parameter discarded")]
        Messagewithunrecognizedparameterdiscarded                   = 0x6E,

        [Description(@"Protocol error, unspecified")]
        Protocolerror                                               = 0x6F,

        /// <summary>
        /// 0x7A is 122; 0x70 to 0x79 have no member.
        /// </summary>
        [Description(@"Precedence Level Exceeded")]
        PrecedenceLevelExceeded                                     = 0x7A,

        [Description(@"Device not Preemptable")]
        DevicenotPreemptable                                        = 0x7B,

        /// <summary>
        /// 0x7D is 125. This member, the next one and 0x83 carry vendor-specific descriptions.
        /// </summary>
        [Description(@"Out of bandwidth (Cisco specific)")]
        Outofbandwidth                                              = 0x7D,

        /// <summary>
        /// Callsplit (0x7E, 126) and CallSplit (0x00060000) below are separate members, and C#
        /// treats names that differ only in case as distinct.
        /// </summary>
        [Description(@"Call split (Cisco specific)")]
        Callsplit                                                   = 0x7E,

        [Description(@"Interworking, unspecified")]
        Interworking                                                = 0x7F,

        /// <summary>
        /// 0x81 is 129 and 0x83 is 131, the largest of the single-code values.
        /// </summary>
        [Description(@"Precedence out of bandwidth")]
        Precedenceoutofbandwidth                                    = 0x81,

        [Description(@"Call Control Discovery PSTN Failover (Cisco specific)")]
        CallControlDiscoveryPstnFailover                            = 0x83,

        /// <summary>
        /// 0x00040000 is 262144.
        /// </summary>
        [Description(@"Conference Full")]
        ConferenceFull                                              = 0x00040000,

        /// <summary>
        /// 0x00060000 is 393216, the (393216) Call Split that TerminationCases stores as 393217.
        /// </summary>
        [Description(@"Call Split")]
        CallSplit                                                   = 0x00060000,

        /// <summary>
        /// 0x00070000 is 458752.
        /// </summary>
        [Description(@"Conference drop any party/last party")]
        ConferenceDropAnyParty                                      = 0x00070000,




        //--0x01000000--//
        [Description(@"Bad Request")]
        BadRequest                                                  = 0x01000029, //400

        /// <summary>
        /// From here on the top byte varies and the bottom byte holds a small value. For example,
        /// 0x02000015 is 33554453, and its low byte 0x15 equals the value of Callrejected;
        /// BadRequest above, 0x01000029, has low byte 0x29, which is Temporaryfailure's value.
        /// </summary>
        [Description(@"Unauthorized")]
        Unauthorized                                                = 0x02000015, //401

        [Description(@"Payment Required")]
        PaymentRequired                                             = 0x03000015, //402

        [Description(@"Forbidden")]
        Forbidden                                                   = 0x04000015, //403

        /// <summary>
        /// 0x05000001 is 83886081, the (83886081) Not found in TerminationCases, which stores it
        /// plus one.
        /// </summary>
        [Description(@"Not Found")]
        NotFound                                                    = 0x05000001, //404

        [Description(@"Method Not Allowed")]
        MethodNotAllowed                                            = 0x0600003F, //405

        /// <summary>
        /// NotAcceptable2 and NotAcceptable (0xA400001F) share the text "Not Acceptable", so a list
        /// built from descriptions shows it twice; tell them apart by value, not by text.
        /// </summary>
        [Description(@"Not Acceptable")]
        NotAcceptable2                                              = 0x0700004F, //406

        [Description(@"Proxy Authentication Required")]
        ProxyAuthenticationRequired                                 = 0x08000015, //407

        [Description(@"Request Timeout")]
        RequestTimeout                                              = 0x09000066, //408

        [Description(@"Gone")]
        Gone                                                        = 0x0B000016, //410

        [Description(@"Length Required")]
        LengthRequired                                              = 0x0C00007F, //411

        [Description(@"Request Entity Too Long")]
        RequestEntityTooLong                                        = 0x0E00007F, //413

        [Description(@"Request Uri Too Long")]
        RequestUriTooLong                                           = 0x0F00007F, //414

        [Description(@"Unsupported Media Type")]
        UnsupportedMediaType                                        = 0x1000004F, //415

        [Description(@"Unsupported Uri Scheme")]
        UnsupportedUriScheme                                        = 0x1100007F, //416

        [Description(@"Bad Extension")]
        BadExtension                                                = 0x1500007F, //420

        [Description(@"Extension Required")]
        ExtensionRequired                                           = 0x1600007F, //421

        [Description(@"Interval Too Brief")]
        IntervalTooBrief                                            = 0x1800007F, //423

        [Description(@"Bad Location Info")]
        BadLocationInfo                                             = 0x19000015, //424

        /// <summary>
        /// 0x40000012 is 1073741842, the (1073741842) Temporary Unavailable in TerminationCases;
        /// its low byte 0x12 equals the value of Nouserresponding.
        /// </summary>
        [Description(@"Temporarily Unavailable")]
        TemporarilyUnavailable                                      = 0x40000012, //480

        [Description(@"Call Leg Does Not Exist")]
        CallLegDoesNotExist                                         = 0x41000029, //481

        [Description(@"Loop Detected = + Exchange Routing Error")]
        LoopDetected                                                = 0x42000019, //482

        [Description(@"Too Many Hoops")]
        TooManyHoops                                                = 0x43000019, //483

        [Description(@"Address Incomplete")]
        AddressIncomplete                                           = 0x4400001C, //484

        [Description(@"Ambiguous")]
        Ambiguous                                                   = 0x45000001, //485

        /// <summary>
        /// The low byte 0x11 equals the value of Userbusy, 17.
        /// </summary>
        [Description(@"Busy Here")]
        BusyHere                                                    = 0x46000011, //486

        [Description(@"Request Terminated")]
        RequestTerminated                                           = 0x4700001F, //487

        [Description(@"Not Acceptable Here")]
        NotAcceptableHere                                           = 0x4800001F, //488

        [Description(@"Request Pending")]
        RequestPending                                              = 0x4B000011, //491

        [Description(@"Undecipherable")]
        Undecipherable                                              = 0x4D000011, //493

        /// <summary>
        /// 0x54000029 still fits in an int, but the values from 0xA1000011 up pass int.MaxValue; an
        /// unchecked cast of those to int comes out negative, so convert them through long.
        /// </summary>
        [Description(@"Server Internal Error")]
        ServerInternalError                                         = 0x54000029, //500

        [Description(@"Bad Gateway")]
        BadGateway                                                  = 0x56000026, //502
        [Description(@"Service Unavailable")]
        ServiceUnavailable                                          = 0x57000029, //503
        /// <summary>
        /// This member and ServiceUnavailable both carry 503 in their comments but have different
        /// values (0xA700003F and 0x57000029), so the same status can map to either member.
        /// </summary>
        [Description(@"Service Unavailable Ser Option Noav")]
        ServiceUnavailableSerOptionNoav                             = 0xA700003F, //503
        [Description(@"Server Time Out")]
        ServerTimeOut                                               = 0x58000066, //504
        [Description(@"Sip Version Not Supported")]
        SipVersionNotSupported                                      = 0x5900007F, //505
        [Description(@"Message Too Large")]
        MessageTooLarge                                             = 0x5A00007F, //506

        /// <summary>
        /// 0xA1000011 is 2701131793, which is above int.MaxValue; this member and the ones after it
        /// need the long base.
        /// </summary>
        [Description(@"Busy Everywhere")]
        BusyEverywhere                                              = 0xA1000011, //600
        [Description(@"Decline")]
        Decline                                                     = 0xA2000015, //603
        [Description(@"Does Not Exist Anywhere")]
        DoesNotExistAnywhere                                        = 0xA3000001, //604
        /// <summary>
        /// 0xA700003F (ServiceUnavailableSerOptionNoav) is larger than this value, so
        /// Enum.GetValues lists this member before that one, even though it is declared last.
        /// </summary>
        [Description(@"Not Acceptable")]
        NotAcceptable                                               = 0xA400001F, //605
    }
}
