/*
 * Starts the application only when the saved config does not say it is already in use. It marks
 * the config in use, runs the main window until it closes, and clears the mark on exit; any error
 * appears in a message box.
 */
using System;
using System.Windows.Forms;

namespace PhotoBooth.ImageProcessor
{
    class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            var config = LocalConfig.Load();
            try
            {
                if (config.InUse)
                {
                    throw new Exception("The application is already running. If you're sure it's not, restart the application");
                }

                config.InUse = true;
                config.Save();

                Application.EnableVisualStyles();
                Application.Run(new MainForm(config));
            }
            catch (Exception ex)
            {
                MessageBox.Show("Exception occurred during load: " + ex.Message);
            }
            finally
            {
                // This also runs when the already-running check throws, so that launch clears the
                // flag as well and the next launch can start.
                config.InUse = false;
                config.Save();

            }
        }
    }
}
