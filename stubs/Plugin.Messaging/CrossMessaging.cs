// Stand-in for Xam.Plugins.Messaging: the phone dialer and the e-mail messenger hand what they
// would send to the device, which prints it.
using Android.StandIn;

namespace Plugin.Messaging
{
    public static class CrossMessaging
    {
        public static MessagingImplementation Current { get; } = new MessagingImplementation();
    }

    public class MessagingImplementation
    {
        public PhoneCallTask PhoneDialer { get; } = new PhoneCallTask();
        public EmailTask EmailMessenger { get; } = new EmailTask();
    }

    public class PhoneCallTask
    {
        // A device whose "deny" setting names "phone" cannot place calls.
        public bool CanMakePhoneCall => DeviceState.Grants("phone");

        public void MakePhoneCall(string number, string name = null) => DeviceState.Print("call " + number);
    }

    public class EmailTask
    {
        public bool CanSendEmail => true;

        public void SendEmail(string to, string subject = null, string message = null) =>
            DeviceState.Print("email to " + to + " subject " + subject + " body " + message);
    }
}
