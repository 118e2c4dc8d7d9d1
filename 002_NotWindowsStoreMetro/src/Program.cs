/*
 * Entry point that creates the App and starts it running.
 */
namespace NotWindowsStoreMetro
{
    public class Program
    {
        static void Main(string[] args)
        {
            App app = new App();
            app.Run();
        }
    }
}
