/*
 * Tracks which external programs, identified by bundle ID and default path, are installed, and
 * launches them for the push-button feature. DoCheckProgramsInstallation starts a background loop
 * that asks InstallationCheckerMac about four programs on each pass and records found paths in the
 * static installationPaths map. DoIsProgramInstalled and DoLaunchProgram read only that map, so
 * their answers reflect the latest finished pass, and the map is empty until the first pass. When
 * a pass adds or removes an entry, it calls _onInstallationsUpdated.
 */
#region using

using AppKit;
using FastFotoCore;
using FastFotoCore.PushButtonCore;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using FastFotoCore.Config;

#endregion

namespace FastFotoMac
{
    class MacInstallationUtility : InstallationUtility
    {
        private const int _autoUpdateRate = 10; // in seconds
        private const string _bundleIdDCP = "com.mivolix.Document-Capture";
        private const string _bundleIdABBYY = "com.abbyy.FineReaderPro.Sprint";
        private const string _bundleIdMivolixScan = "com.mivolix.scan.standalone";
        private const string _bundleIdMivolixScan2 = "com.mivolix.Mivolix-Scan-2";
        private const string _bundleIdScanSmart = "com.mivolix.scan.ScanSmart";

        private const string _pathDCP = "/Applications/Mivolix Software/Document Capture.app";
        private const string _pathABBYY = "/Applications/ABBYY FineReader Sprint.app";
        private const string _pathMivolixScan = "/Applications/Mivolix Software/MIVOLIX Scan.app";
        private const string _pathMivolixScan2 = "/Applications/Mivolix Software/Mivolix Scan 2.app";
        private const string _pathScanSmart = "/Applications/Mivolix Software/Mivolix ScanSmart.app";
        private const string _mutexRoName = "Global\\{0D7AD2C3-605D-41FB-B493-59F70F88DF8F}";

        /// <summary>
        /// Maps each program to the path found for it. Only CheckInstalledByQuery writes it, on the
        /// polling task, and a missing key means the program was not found on the last pass.
        /// </summary>
        private static Dictionary<PushButtonProgram, string> installationPaths = new Dictionary<PushButtonProgram, string>();

        protected override void DoCheckProgramsInstallation()
        {
            // The loop has no exit, so it keeps polling until the process ends or an exception
            // escapes it. Each pass resets isProgramsChanged first, so the callback fires only for
            // changes seen in that pass.
            Task.Run(async () =>
            {
                while (true)
                {
                    isProgramsChanged = false;
                    CheckInstalledByQuery(_bundleIdMivolixScan2, _pathMivolixScan2, PushButtonProgram.MivolixScan);
                    CheckInstalledByQuery(_bundleIdDCP, _pathDCP, PushButtonProgram.MivolixDocumentCapturePro);
                    CheckInstalledByQuery(_bundleIdScanSmart, _pathScanSmart, PushButtonProgram.MivolixScanSmart);
                    CheckInstalledByQuery(_bundleIdABBYY, _pathABBYY, PushButtonProgram.MivolixAbbyy);
                    // A button binding to another program that is no longer present is cleared.
                    // This runs after the checks above, so it sees this pass's results.
                    PushButtonProgram oldProgram = ConfigManager.bindedPushButtonProgram;
                    // The two excluded values are never keys of installationPaths, so without this
                    // test a binding to either of them would always be cleared.
                    if (oldProgram != PushButtonProgram.none && oldProgram != PushButtonProgram.MivolixFastFoto && !DoIsProgramInstalled(oldProgram))
                    {
                        ConfigManager.bindedPushButtonProgram = PushButtonProgram.none;
                    }
                    if (isProgramsChanged)
                    {
                        _onInstallationsUpdated();
                    }

                    // _autoUpdateRate is in seconds, so 10 gives a 10000 ms pause between passes.
                    await Task.Delay(_autoUpdateRate * 1000);
                }
            });
        }

        /// <summary>
        /// Answers from the last pass only. On a miss, path is set to an empty string and false is
        /// returned, so callers must check the result before using path.
        /// </summary>
        protected override bool DoIsProgramInstalled(PushButtonProgram program, out string path)
        {
            bool result = false;
            path = "";
            if (installationPaths.ContainsKey(program))
            {
                result = true;
                path = installationPaths[program];
            }
            
            return result;
        }

        protected override bool DoIsProgramInstalled(PushButtonProgram program)
        {
            string path = "";
            return DoIsProgramInstalled(program, out path);
        }

        /// <summary>
        /// Throws if the program was not found on the last poll. Otherwise it opens the stored
        /// path with "open".
        /// </summary>
        protected override void DoLaunchProgram(PushButtonProgram program)
        {
            if (!installationPaths.ContainsKey(program))
            {
                throw new Exception(string.Format("You tried to launch program : {0}, but there is no installation info for it", program));
            }

            // The path is wrapped in quotes so that a path containing spaces reaches the open
            // command as a single argument.
            Process process = new Process();
            process.StartInfo.FileName = "open";
            process.StartInfo.Arguments = "\"" + installationPaths[program] + "\"";
            process.Start();
        }

        /// <summary>
        /// Runs one check and updates the map. A newly found program sets isProgramsChanged. A
        /// program that is still found only has its path refreshed, and a changed path alone does
        /// not set the flag. A program that has vanished is removed and sets the flag.
        /// </summary>
        private bool CheckInstalledByQuery(string bundleId, string defaultInstallPath, PushButtonProgram program)
        {
            InstallationCheckerMac checker = new InstallationCheckerMac();
            string installationPath = "";
            bool isInstalled = checker.CheckIsProgramInstalled(bundleId, defaultInstallPath, out installationPath);
            if (isInstalled)
            {
                if (!installationPaths.ContainsKey(program))
                {
                    isProgramsChanged = true;
                }
                installationPaths[program] = installationPath;
            }
            else
            {
                if (installationPaths.ContainsKey(program))
                {
                    installationPaths.Remove(program);
                    isProgramsChanged = true;
                }
            }

            return isInstalled;
        }
    }
}
