/*
 * Public entry point that keeps one DoodleWindow and creates it on the first Show; after Destroy,
 * the next Show builds a new one.
 */
namespace JCDoodlePlugin
{
    public static class Entrance
    {
        private static DoodleWindow _doodleWindow = null;

        public static void Show()
        {
            if (_doodleWindow == null)
            {
                _doodleWindow = new DoodleWindow();
            }
            _doodleWindow.Show();
        }

        public static void Destroy()
        {
            if (_doodleWindow != null)
            {
                _doodleWindow.Destroy();
            }
            _doodleWindow = null;
        }
    }
}
