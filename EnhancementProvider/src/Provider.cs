using System.Diagnostics;

namespace EnhancementProvider
{
    public class Provider
    {
        private string _pathToExecutable;

        public Provider(string pathToExecuteble)
        {
            _pathToExecutable = pathToExecuteble;
        }

        /// <summary>
        ///     Enhances the image on the file system.
        /// </summary>
        /// <param name="pathSrc">Absolute path to the soursefile.</param>
        /// <param name="isBackside">Enforces that the provided image is flipped along the Y-axis.</param>
        /// <param name="enhance">Request the image to be enhanced automatically.</param>
        /// <param name="saveOrig">Request the soursefile to be saved with a .orig suffix.</param>
        /// <param name="removeRedEyes">Request the image to be red-eye-corrected.</param>
        /// <param name="restore">
        ///     Request the original image to be restored.
        ///     If true, all settings are ignored and the soursefile is restored if existing. 
        /// </param>
        /// <param name="fileType">
        ///     This value must be one of the following: PNG, JPG, JPEG.
        ///     If several values are provided at the same time, only the first one is considered.
        /// </param>
        /// <returns>True if everything went okay.</returns>
        /// <remarks>
        ///     This method is threadsafe, so concurring process starts are possible.
        /// </remarks>
        public bool ProcessImage(
            string pathSrc, bool isBackside, bool saveOrig, bool restore, bool removeRedEyes, bool enhance, string fileType)
        {
            // Arguments are passed by position, so this order is what the tool receives. The path
            // is quoted so a path containing spaces stays one argument; booleans are written as
            // "True" or "False".
            var p = AcquireProcess(
                @"""" + pathSrc + @"""",
                isBackside,
                saveOrig,
                restore,
                removeRedEyes,
                enhance,
                fileType
                );

            p.UseShellExecute = false;
            var instance = Process.Start(p);
            // Blocks the calling thread with no timeout until the tool exits.
            instance.WaitForExit();
            // Only exit code 0 counts as success. It is read before Dispose because the process
            // object can no longer report it afterwards.
            var success = instance.ExitCode == 0;
            instance.Dispose();
            return success;
        }

        private ProcessStartInfo AcquireProcess(params object[] args)
        {
            var info = new ProcessStartInfo();
            info.FileName = _pathToExecutable;
            info.WindowStyle = ProcessWindowStyle.Hidden;
            // Each value gets a trailing space, so the argument line always ends with one.
            foreach (var arg in args)
                info.Arguments += arg + " ";
            return info;
        }
    }
}
