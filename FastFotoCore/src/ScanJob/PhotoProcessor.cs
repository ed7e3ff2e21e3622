/*
 * Turns scanned bitmaps into saved photo files on background threads. Process puts an item on a
 * shared queue, and worker threads poll it every 50 ms and run the enhancement provider on each
 * item. For scanner photos a worker then writes metadata, picks a free numbered name under a lock
 * and moves the results into the save folder. Every dequeued item raises eventPhotoProcessed and
 * has its source bitmap deleted, even on failure. TrySetup seeds the numbering offset from the
 * files on disk and the stored last number; Dispose makes the workers stop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

using FastFotoCore.Config;
using EnhancementProvider;
using FastFotoCore.ScanJob.MetaData;
using FastFotoCore.ErrorMessageDialog;
using FastFotoCore.Localization;
using FastFotoCore.ErrorMessageDialog.Enum;
using FastFotoCore.Utils;
using System.Text.RegularExpressions;
using System.Globalization;

namespace FastFotoCore.ScanJob
{
	public class PhotoProcessor : IDisposable
	{
		/// <summary>
		/// One queued item; bitmapPath is the temporary source, deleted once the item is done, and
		/// the flags are passed to the enhancement provider.
		/// </summary>
		public struct PhotoScan
		{
			public string bitmapPath;
			public int photoNumber;
			public bool isBackScan;
			public bool shouldAutoEnhance;
            public bool shouldRemoveRedEyes;
            public bool shouldRestoreFadedColor;
            public bool saveOrig;
            public bool isPhotoFromDesktopApp;
            public ConfigManager.FileType fileType;
		}

        /// <summary>
        /// Shared by Process, CancelProcess and all workers; every access locks on the queue
        /// itself.
        /// </summary>
        private readonly Queue<PhotoScan> _photoQueue = new Queue<PhotoScan>();
		private readonly object _folderLocked = new object();
		private readonly object _destinationLocked = new object();
		private readonly object _errorMessageLocked = new object();

		/// <summary>
		/// Added to photoNumber to give the file number: after TrySetup finds 41 on disk, photo 1
		/// becomes 0042.
		/// </summary>
		private volatile int _photoNumberOffset = 0;
		private volatile bool _isDisposed = false;
        /// <summary>
        /// Makes the not-enough-space dialog appear at most once for this instance.
        /// </summary>
        private volatile bool _isNotEnoughSpaceAlreadyShown = false;
        /// <summary>
        /// Arguments are the original destination, the enhanced destination and the photo number;
        /// the empty default lets it be invoked and locked on without a null check.
        /// </summary>
        public event Action<string, string, int> eventPhotoProcessed = (i, n, o) => { };

        Provider _enhancementProvider;

		/// <summary>
		/// Starts one worker fewer than the processor count, but at least one: 8 processors give 7
		/// workers, 1 gives 1. They are foreground threads and keep running until Dispose.
		/// </summary>
		public PhotoProcessor(string enhancementServiceFileName)
		{
            _enhancementProvider = new Provider(enhancementServiceFileName);

			int cpuCount = Math.Max(1, Environment.ProcessorCount - 1);
			for (int i = 0; i < cpuCount; i++) {
				var thread = new Thread(WorkerThread)
				{
					Name = "EnhancementThread"
				};
				thread.Start();
			}
		}

		/// <summary>
		/// Only raises the flag; an idle worker exits within about 50 ms, a busy one after its
		/// current photo.
		/// </summary>
		public void Dispose()
		{
			_isDisposed = true;
		}

        /// <summary>
        /// If the save folder is not writable the offset stays 0 and the current scan job is
        /// cancelled.
        /// </summary>
        public bool TrySetup()
        {
            var isSetupOK = TryRecalculateLastPhotoIndex(out _photoNumberOffset);
            if (!isSetupOK)
            {
                BaseScanJob.currentScanJob.CancelScanning();
            }

            return isSetupOK;
        }

		public void Process(PhotoScan photoScan)
		{
			Log.Debug("photo_processor", "Process photo: {0} (number={1} isBack={2})", photoScan.bitmapPath, photoScan.photoNumber, photoScan.isBackScan);
			lock(_photoQueue)
				_photoQueue.Enqueue(photoScan);
		}

        /// <summary>
        /// Delete photos in queue 
        /// </summary>
        /// <returns>Count of cancelled jobs </returns>
        public int CancelProcess()
        {
            // Only items still queued are removed and their bitmaps deleted; items a worker has
            // already dequeued finish normally and still raise the event.
            int count = 0;
            lock (_photoQueue)
            {
                count = _photoQueue.Count;
                while (_photoQueue.Count > 0)
                {
                    var photoScan = _photoQueue.Dequeue();
                    if (File.Exists(photoScan.bitmapPath)) File.Delete(photoScan.bitmapPath);
                }
            }
            return count;
        }

		/// <summary>
		/// Finds the highest number among files whose names start with the prefix (any case) and
		/// end in a listed image extension, then takes the stored last number if that is higher.
		/// Returns false with 0 when the folder is not writable.
		/// </summary>
		private bool TryRecalculateLastPhotoIndex(out int lastIndex)
		{
			bool isSuccess = false;
			lastIndex = 0;

			var path = EnsureFolderPath();

			if (FileUtility.IsDirectoryWritable(path))
			{

				var files = Directory.GetFiles(path)
				.Select(Path.GetFileName)
				.Where(it => it.StartsWith(ConfigManager.actualPhotoPrefixName, true, CultureInfo.InvariantCulture)
						&& (it.EndsWith(".jpg")
							|| it.EndsWith(".jpeg")
							|| it.EndsWith(".tif")
							|| it.EndsWith(".tiff")))
				.ToList();

				foreach (var fileName in files)
				{
					// RightToLeft picks the rightmost run of four or more digits, so
					// "FF_0042_a.jpg" yields 42.
					var match = Regex.Match(fileName, @"\d{4,}", RegexOptions.RightToLeft);   // get the last run of digits as a Match

                    int n;
                    // Runs too long for an int fail TryParse, and those files are skipped.
                    if (match.Success && int.TryParse(match.Value, out n) && n > lastIndex) // Will succeed for a string of 9 digits or fewer. see https://msdn.microsoft.com/en-us/library/system.string.length(v=vs.110).aspx#Remarks
                    {
                        lastIndex = n;
					}
				}
				var lastSavedNumber = ConfigManager.GetFilePrefixLastNumber(ConfigManager.actualPhotoPrefixName);
				if (lastSavedNumber > lastIndex) {
					lastIndex = lastSavedNumber; // we still need this in case it doesn't increment by one (ex: skipFrame)
				}

				isSuccess = true;
			}
			return isSuccess;
		}

		/// <summary>
		/// Checks again inside the lock so only one thread creates the folder. If creation fails,
		/// the configured path is reset and the default is returned without being created here.
		/// </summary>
		private string EnsureFolderPath()
        {
			var folderPath = ConfigManager.actualPathToSavePhoto;
			if (!Directory.Exists(folderPath))
            {
				lock (_folderLocked)
				{
					if (!Directory.Exists(folderPath))
					{
                        try
                        {
                            Directory.CreateDirectory(folderPath);
                        }
                        catch (Exception e)
                        {
                            Log.Debug(
                                "photo_processor",
                                "Could not create folder at path: {0} Reseting path to default. Error: {1}",
                                folderPath,
                                e
                            );
                            ConfigManager.ResetPathToSavePhoto();

                            folderPath = ConfigManager.actualPathToSavePhoto;
                        }
					}
				}
			}
			return folderPath;
		}

		private string CombineFilePath(string folderPath, string prefix, string suffix, int index)
        {
			// The number is padded to at least four digits: 42 gives "0042", 12345 stays "12345".
			var numberString = string.Format("{0:D4}", index);
			// Underscores are trimmed from both ends, so prefix "FF" with suffix "_a" gives
			// "FF_0042_a", and an empty prefix gives "0042" rather than "_0042".
			var fileName = string.Format("{0}_{1}{2}", prefix, numberString, suffix).Trim(new char[] { '_' });
			return Path.Combine(folderPath, fileName);
		}

		private void WorkerThread()
		{
			for (;;)
			{
				if (_isDisposed) { return; }
				ProcessImage();
			}
		}
		
        /// <summary>
        /// First image from queue is processed
        /// </summary>
		private void ProcessImage()
		{
            // Sleeps before every check, so an idle worker looks at the queue about 20 times a
            // second.
            PhotoScan? photoScan = null;
			while (!photoScan.HasValue)
			{
				if (_isDisposed) { return; }

				Thread.Sleep(50);
				lock (_photoQueue)
					if (_photoQueue.Count > 0)
						photoScan = _photoQueue.Dequeue();
			}

			// The finally block reports whatever these hold, so a failure before assignment
			// reports empty strings; desktop items always leave fileDstOrig empty.
			var fileDstOrig = string.Empty;
			var fileDstEnhc = string.Empty;

			try {
                if (photoScan.Value.isPhotoFromDesktopApp)
                {
                    ProcessPhotoFromDesktopApp(photoScan, out fileDstEnhc);
                }
                else
                {
                    ProcessPhotoFromScanner(photoScan, out fileDstEnhc, out fileDstOrig);
                }

			}
			catch (Exception ex)
			{
				Log.Debug("photo_processor", "Unhandeled exception happened in ProcessImage() body: {0} HResult : {1}", ex.Message, ex.HResult);
			}
			finally
			{
				// ALWAYS need to make this happen because heres where is decreasing boofor queuing. If it doesn't, the photo will end up not being delivered, ever. See ScanJobUI.PhotoProcessedCallback(pathToOriginalScannedPhoto, pathToEnhancedPhoto, photoNumber);
				Log.Debug("photo_processor", "Process image notify: {0} (number={1} isBack={2})", photoScan.Value.bitmapPath, photoScan.Value.photoNumber, photoScan.Value.isBackScan);
				lock (eventPhotoProcessed)
				{
					eventPhotoProcessed(fileDstOrig, fileDstEnhc, photoScan.Value.photoNumber);
				}
				Log.Debug("photo_processor", "Process image ended: {0} (number={1} isBack={2})", photoScan.Value.bitmapPath, photoScan.Value.photoNumber, photoScan.Value.isBackScan);

				// at the end clean up the source bitmap we have.
				if (File.Exists(photoScan.Value.bitmapPath))
					File.Delete(photoScan.Value.bitmapPath);
			}
		}
        
		/// <summary>
		/// The provider is given the bitmap, and its output is then looked for at the bitmap path
		/// with the extension swapped for the configured original and enhanced postfixes; each file
		/// is handled only if it exists.
		/// </summary>
		private void ProcessPhotoFromScanner(PhotoScan? photoScan, out string fileDstEnhc, out string fileDstOrig)
        {
            Log.Debug("photo_processor", "Image dequeued. Start of processing: {0} (number={1} isBack={2})", photoScan.Value.bitmapPath, photoScan.Value.photoNumber, photoScan.Value.isBackScan);
            // A path with no dot makes Substring throw, which ProcessImage catches and logs.
            string noExtPath = photoScan.Value.bitmapPath.Substring(0, photoScan.Value.bitmapPath.LastIndexOf("."));
            string pathOrig = noExtPath + ConfigManager.postfixOriginalWithExtension;
            string pathEnhc = noExtPath + ConfigManager.postfixEnhancedWithExtension;

            bool isEnhanced = _enhancementProvider.ProcessImage(photoScan.Value.bitmapPath,
                photoScan.Value.isBackScan,
                photoScan.Value.saveOrig,
                photoScan.Value.shouldRestoreFadedColor,
                photoScan.Value.shouldRemoveRedEyes,
                photoScan.Value.shouldAutoEnhance,
                Enum.GetName(typeof(ConfigManager.FileType), photoScan.Value.fileType)
            );


            Log.Debug("photo_processor", "Enhancement Service finished: processed photo {0} result={3} (number={1} isBack={2})", photoScan.Value.bitmapPath, photoScan.Value.photoNumber, photoScan.Value.isBackScan, isEnhanced);

            // Tags are trimmed before being written into both files.
            string[] photoTags = ConfigManager.arrayPhotoTags;
            for (int i = 0; i < photoTags.Length; i++)
            {
                photoTags[i] = photoTags[i].Trim();
            }
            // MetaData management ---------------- begin --------------------------------
            for (int retryCount = 0; retryCount < 10; retryCount++)
            {
                try
                {
                    if (File.Exists(pathOrig))
                    {
                        using (FileStream stream = new FileStream(pathOrig, FileMode.Open, FileAccess.ReadWrite))
                        {
                            FFMetaData ffMetaData = new FFMetaData() { isRedEyes = false, isBack = photoScan.Value.isBackScan, isAutoEnh = false, isColorRestorated = false, isScanned = true };

                            MetaDataEditor.AddMetaInfo(stream, photoTags, ConfigManager.dateTag, ffMetaData, null);
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Debug("photo_processor", "Exception. Could not write metadata to files. RetryCount: {2}: {0} HResult : {1}", ex.Message, ex.HResult, retryCount);
                    Thread.Sleep(100); // Wait until the file can be reopened
                }
            }

            for (int retryCount = 0; retryCount < 10; retryCount++)
            {
                try
                {
                    if (File.Exists(pathEnhc))
                    {
                        using (FileStream stream = new FileStream(pathEnhc, FileMode.Open, FileAccess.ReadWrite))
                        {
                            // The enhanced copy records which enhancements were requested for it.
                            FFMetaData ffMetaData = new FFMetaData() { isRedEyes = photoScan.Value.shouldRemoveRedEyes, isBack = photoScan.Value.isBackScan, isAutoEnh = photoScan.Value.shouldAutoEnhance, isColorRestorated = photoScan.Value.shouldRestoreFadedColor, isScanned = true };

                            MetaDataEditor.AddMetaInfo(stream, photoTags, ConfigManager.dateTag, ffMetaData, null);
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Debug("photo_processor", "Exception. Could not write metadata to files. RetryCount: {2}: {0} HResult : {1}", ex.Message, ex.HResult, retryCount);
                    Thread.Sleep(100); // Wait until the file can be reopened
                }
            }
            // MetaData management ---------------- end ----------------------------------

            bool hasVariantRepeated = false;
			ushort cntRepeat = 0;
			ushort maxCntRepeat = 100;
			// Back scans use their own postfix and extension, so a front and a back with the same
			// number get different names.
			string fileExtensionFF = (photoScan.Value.isBackScan) ? ConfigManager.postfixBacksideWithExtension : ConfigManager.fileExtension;

			int nextNumber;
			// The name is chosen and the files moved under one lock, so no other worker can take
			// the same free number between the check and the move.
			lock (_destinationLocked)
			{
				// If either name is taken, the offset is rebuilt from disk and the names are built
				// again. Photo 3 with offset 40 gives 43; if 43 exists and the highest number on
				// disk is 47, the offset becomes 47 - 3 + 1 = 45 and the next try gives 48. The
				// new offset carries over to later photos. After 100 rebuilds, or if the folder is
				// not writable, both names become null and the scan job is cancelled.
				do {
					string folderPath = EnsureFolderPath();
					nextNumber = photoScan.Value.photoNumber + _photoNumberOffset;
					fileDstOrig = CombineFilePath(folderPath, ConfigManager.actualPhotoPrefixName, string.Empty, nextNumber) + fileExtensionFF;
					fileDstEnhc = CombineFilePath(folderPath, ConfigManager.actualPhotoPrefixName, "_a", nextNumber) + fileExtensionFF;

					hasVariantRepeated = File.Exists(fileDstOrig) || File.Exists(fileDstEnhc);
					if (hasVariantRepeated) {
						Log.Debug("photo_processor", "Name to save photo is occupied {0}, {1}", fileDstOrig, fileDstEnhc);

						int lastIndex;
						if (cntRepeat < maxCntRepeat && TryRecalculateLastPhotoIndex(out lastIndex)) {
							_photoNumberOffset = (lastIndex - photoScan.Value.photoNumber) + 1;
						} else {
							Log.Debug("photo_processor", "Could not calculate destination path to save photos. Retry count: {0}. Can't continue...", cntRepeat);
							fileDstOrig = null;
							fileDstEnhc = null;
							BaseScanJob.currentScanJob.CancelScanning();
                            BaseScanJob.currentScanJob.CancelEnhancement();
                            break;
						}
						cntRepeat++;
					}
				} while(hasVariantRepeated);

				// Stored so a later recalculation starts above this number even when no file on
				// disk shows it.
				ConfigManager.SetFilePrefixLastNumber(ConfigManager.actualPhotoPrefixName, nextNumber);
				
				try
				{
					// A null or empty name or a missing output file skips that move.
					if (!string.IsNullOrEmpty(fileDstOrig) &&  File.Exists(pathOrig))
						File.Move(pathOrig, fileDstOrig);

					if (!string.IsNullOrEmpty(fileDstEnhc) && File.Exists(pathEnhc))
						File.Move(pathEnhc, fileDstEnhc);
				}
				catch(Exception ex)
				{
                    // Disk-full results show one dialog per instance; the second check inside the
                    // lock stops two workers from both showing it. Any move failure reports null
                    // paths and cancels both scanning and enhancement.
                    if (ErrorMessageDialog.ErrorMessageDialog.notEnoughSpaceExceptionHResults.Contains(ex.HResult))
                    {
                        if (!_isNotEnoughSpaceAlreadyShown)
                        {
                            lock (_errorMessageLocked)
                            {
                                if (!_isNotEnoughSpaceAlreadyShown)
                                {
                                    _isNotEnoughSpaceAlreadyShown = true;
                                    ErrorMessageDialog.ErrorMessageDialog.Show(LocalizationManager.GetLocalizedString("not_enough_space_to_save_foto"), ErrorMessageButton.Ok);
                                }
                            }
                        }
                    }

                    Log.Debug("photo_processor", "Exception. Could not save to destination folder: {0} HResult : {1}", ex.Message, ex.HResult);
					fileDstOrig = null;
					fileDstEnhc = null;
					BaseScanJob.currentScanJob.CancelScanning();
                    BaseScanJob.currentScanJob.CancelEnhancement();
                }
			}
		}

        /// <summary>
        /// Desktop items get no metadata and no move; the reported path is the enhanced output
        /// beside the source bitmap.
        /// </summary>
        private void ProcessPhotoFromDesktopApp(PhotoScan? photoScan, out string enhcPhotoPath)
        {
            string noExtPath = photoScan.Value.bitmapPath.Substring(0, photoScan.Value.bitmapPath.LastIndexOf("."));
            enhcPhotoPath = noExtPath + ConfigManager.postfixEnhancedWithExtension;

            bool isEnhanced = _enhancementProvider.ProcessImage(photoScan.Value.bitmapPath,
                    photoScan.Value.isBackScan,
                    photoScan.Value.saveOrig,
                    photoScan.Value.shouldRestoreFadedColor,
                    photoScan.Value.shouldRemoveRedEyes,
                    photoScan.Value.shouldAutoEnhance,
                    Enum.GetName(typeof(ConfigManager.FileType), photoScan.Value.fileType)
            );

            Log.Debug("photo_processor", "Enhancement Service for desctop app finished: processed photo {0} result={3} (number={1} isBack={2})", photoScan.Value.bitmapPath, photoScan.Value.photoNumber, photoScan.Value.isBackScan, isEnhanced);
        }
        
	}
}
