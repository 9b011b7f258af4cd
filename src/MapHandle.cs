/*
 * Keeps a reference to the MainForm passed to its constructor.
 */
namespace NeverMap
{
    public class MapHandle
    {
        private MainForm main;

        public MapHandle(MainForm main)
        {
            this.main = main;
        }
    }
}
