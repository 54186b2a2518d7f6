/*
 * Simulates key presses system-wide through the user32 keybd_event call. Each KeyDown needs a
 * matching KeyUp, or the key stays down.
 */
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace AutoScale.CommonClass
{
    //创建一个类 用来发送键盘按键消息
    //如果使用C# 发送键盘按键消息 推荐 SendKeys 方法
    public static class KeyboardSend
    {
        const int KEYEVENTF_EXTENDEDKEY = 0x1;
        const int KEYEVENTF_KEYUP = 0x2;

        [DllImport("user32.dll")]
        static extern void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);

        public static void KeyDown(Keys vKey)
        {
            // Only the low byte of the Keys value is sent, so modifier flags are dropped:
            // Keys.Shift (0x10000) becomes 0.
            keybd_event((byte)vKey, 0, KEYEVENTF_EXTENDEDKEY, 0);
        }

        public static void KeyUp(Keys vKey)
        {
            keybd_event((byte)vKey, 0, KEYEVENTF_EXTENDEDKEY | KEYEVENTF_KEYUP, 0);
        }
    }
    

}
