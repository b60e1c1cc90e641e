// Stand-in for the phone plug-in Plugin.Messaging (not served here): only the members the app calls.
// There is no phone, so the dialer writes the number it dials to the console.
using System;

namespace Plugin.Messaging
{
    public class CrossMessaging
    {
        public static CrossMessaging Current { get; } = new CrossMessaging();

        public PhoneDialer PhoneDialer { get; } = new PhoneDialer();
    }

    public class PhoneDialer
    {
        public bool CanMakePhoneCall => true;

        public void MakePhoneCall(string number)
        {
            Console.WriteLine("Dialing " + number);
        }
    }
}
