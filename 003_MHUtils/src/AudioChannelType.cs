/*
 * Lists the audio channels, and each value gets its own AudioChannel.
 */
namespace MHUtils
{
    public enum AudioChannelType
    {
        Sound,
        Music,
    }
}
