using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using FastFotoCore.Config;

namespace FastFotoCore.Utils
{
    /// <summary>
    /// File helpers for write checks, system disk space, image listing and scan-type detection by
    /// file name.
    /// </summary>
    public static class FileUtility
    {
        /// <summary>
        /// Serializes IsDirectoryWritable so concurrent probes of the same path do not create or
        /// delete each other's probe folder.
        /// </summary>
        private static object _lockedObjectForFolderAccessCheck = new object();

        /// <summary>
        /// Probes writability by creating and then deleting a new uniquely named subfolder; returns
        /// false if the drive root is missing or any step throws.
        /// </summary>
        public static bool IsDirectoryWritable(string path)
        {
            bool isDirWritable = false;
            lock (_lockedObjectForFolderAccessCheck)
            {
                try
                {
                    DirectoryInfo xDirInfo = new DirectoryInfo(path);
                    if (xDirInfo.Root.Exists)
                    {
                        // A name no folder has yet, so the delete below never takes an existing one.
                        string tmp = Path.Combine(path, "temp" + Guid.NewGuid().ToString("N"));
                        string topNewFolder = tmp;
                        // Walks up to the highest ancestor that does not exist yet, so the delete
                        // also removes every folder the probe had to create.
                        while (!Directory.Exists(Path.GetDirectoryName(topNewFolder)))
                        {
                            topNewFolder = Path.GetDirectoryName(topNewFolder);
                        }
                        Directory.CreateDirectory(tmp);
                        // Deletes recursively from that top-most new folder; if path already
                        // existed, only the probe folder itself is removed.
                        Directory.Delete(topNewFolder, true);
                        isDirWritable = true;
                    }
                }
                catch (UnauthorizedAccessException ex)
                {
                    Log.Debug("directory_access_validation", "Directory {0} is not writable. Error: {1}", path, ex.Message);
                }
                catch (Exception ex2)
                {
                    Log.Debug("directory_access_validation", "Unhandled exception: {0}", ex2.Message);
                }
            }

            return isDirWritable;
        }

        /// <summary>
        /// Opens the existing file for read/write, so a missing file also returns false.
        /// </summary>
        public static bool IsFileWritable(string path)
        {
            bool isFileWritable = false;
            try
            {
                using (FileStream fileStream = File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    isFileWritable = true;
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                Log.Debug("file_access_validation", "File {0} is not writable. Error: {1}", path, ex.Message);
            }
            catch (Exception ex2)
            {
                Log.Debug("file_access_validation", "File {0} is not writable. Error: {1}", path, ex2.Message);
            }

            return isFileWritable;
        }

        public static bool IsEnoughSpaceOnSystemDisk()
        {
            // The threshold is 2 GiB (2 * 1024^3 = 2147483648 bytes).
            return GetAvailableFreeSpaceOnSystemDisk() > ConfigConstant.minFreeDriveSpaceRequired;
        }

        /// <summary>
        /// Returns 0 when no drive name matches the root of the system directory.
        /// </summary>
        public static long GetAvailableFreeSpaceOnSystemDisk()
        {
            long availableFreeSpace = 0;
            string systemDiskName = new DirectoryInfo(Environment.SystemDirectory).Root.Name;

            DriveInfo[] allDrives = DriveInfo.GetDrives();
            foreach (DriveInfo drive in allDrives)
            {
                // Root.Name and DriveInfo.Name both end with a separator, so an exact comparison
                // is enough.
                if (drive.Name.Equals(systemDiskName))
                {
                    availableFreeSpace = drive.AvailableFreeSpace;
                }
            }

            return availableFreeSpace;
        }

        public static int GetImagesCountInFolder(string folderPath)
        {
            // Counting walks the whole folder tree, since the enumeration is lazy and recursive.
            return GetAllImagesInFolder(folderPath).Count();
        }

        public static IEnumerable<string> GetAllImagesInFolder(string folderPath)
        {
            // Extensions are lower-cased before lookup, so ".JPG" matches when ".jpg" is listed.
            return Directory.EnumerateFiles(folderPath, "*.*", SearchOption.AllDirectories)
                                                     .Where(xFileName => ConfigConstant.supportedExtensions.Contains(Path.GetExtension(xFileName).ToLower()));
        }

        /// <summary>
        /// Detects if a photo is "original"/"raw" photo, which does not have any postfix at file name.
        /// </summary>
        /// <param name="pathToPhoto">path to a photo.</param>
        /// <returns>true if a photo is RAW photo.</returns>
        public static bool IsPhotoOriginal(string pathToPhoto)
        {
            return DoesPhotoHavePostfix(pathToPhoto, string.Empty);
        }

        /// <summary>
        /// Detects if a photo is "enhanced" photo, which has "_a" at the end of file name.
        /// </summary>
        /// <param name="pathToPhoto">path to a photo.</param>
        /// <returns>true if a photo is an enhanced photo.</returns>
        public static bool IsPhotoEnhanced(string pathToPhoto)
        {
            return DoesPhotoHavePostfix(pathToPhoto, "_a");
        }

        /// <summary>
        /// Detects if a photo is "backside" photo, which has "_b" at the end of file name.
        /// </summary>
        /// <param name="pathToPhoto">path to a photo.</param>
        /// <returns>true if a photo is a backside photo.</returns>
        public static bool IsPhotoBackside(string pathToPhoto)
        {
            return DoesPhotoHavePostfix(pathToPhoto, "_b");
        }

        /// <summary>
        /// The name must end in at least four digits, then the postfix, then .jpg, .jpeg, .tif or
        /// .tiff; "scan_0012_b.tif" is a backside scan. Matching is case-sensitive, so ".JPG" does
        /// not match.
        /// </summary>
        private static bool DoesPhotoHavePostfix(string pathToPhoto, string postfix)
        {
            return Regex.Match(pathToPhoto, "_?\\d{4,}" + postfix + "\\.jpe?g$", RegexOptions.RightToLeft).Success ||
                   Regex.Match(pathToPhoto, "_?\\d{4,}" + postfix + "\\.tif$", RegexOptions.RightToLeft).Success ||
                   Regex.Match(pathToPhoto, "_?\\d{4,}" + postfix + "\\.tiff$", RegexOptions.RightToLeft).Success;
        }
    }
}
