// Stand-in for the USB licence dongle that the shell asks for the display's CheckDog and the
// plug-ins' GetExpiryDateDog: a device, not rebuilt. It answers as a machine with no dongle
// attached: it reads no key and no expiry date, and every check is refused. Only the members the
// shell calls.
namespace Dongle
{
    public class UsbDongle
    {
        /// <summary>
        /// The dongle's answer to a check (set: true when Start asks, false for the test-run state):
        /// with none attached there is no answer. The controller display starts the line only on
        /// true, and hides its test-run lock only on false, so null refuses both.
        /// </summary>
        public object Check(bool set)
        {
            return null;
        }

        /// <summary>The expiry date read from the dongle: with none attached, no date.</summary>
        public object ExpiryDate()
        {
            return null;
        }
    }
}
