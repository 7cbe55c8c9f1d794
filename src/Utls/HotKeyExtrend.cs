/*
 * A parameterless callback delegate and modifier flags whose values are separate bits, so Alt |
 * Ctrl equals 0x3.
 */
namespace MovieMaker.Common.Utls
{
    public delegate void HotKeyCallBackHanlder();

    public enum HotkeyModifiers
    {
        MOD_None = 0x0,

        MOD_Alt = 0x0001,

        MOD_Ctrl = 0x0002,

        MOD_Shift = 0x0004,

        MOD_WindowsKey = 0x0008
    }

   
}
