/*
 * Declares how a future message appears and when it goes out. Both enums have zero defaults.
 */
namespace Selvedex.ModLib
{
    public enum FutureMessageType
    {
        None = 0,
        PhoneText,
        Notification,
        HelpText,
        Subtitle,
        UpdateText,
    }

    public enum FutureMessageDeliveryType
    {
        Default = 0,
        ASAP,
        OnTimeout,
    }
}
