/*
 * Runs one scan session against a separate ScanService helper process and tracks every scanned
 * page until the photo processor has returned or cancelled it. StartScanJob prepares the save
 * folder and a fresh job. The constructor starts the helper and a TransportServer link, and
 * StartScanning runs ScanRoutine on its own thread, which finds the scanner by TWAIN identity,
 * opens it and enables it. Pages then arrive as ScanUpdate messages through HandleMessage and are
 * counted per photo under a lock that HandlePhotoProcessed shares. End is called when processed
 * plus cancelled pages equal scanned pages, and also on errors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FastFotoCore.Config;
using FastFotoCore.ErrorMessageDialog;
using FastFotoCore.Localization;
using FastFotoCore.ScanJob.Protocols;
using FastFotoCore.TransportClientServer;
using FastFotoCore.TwainMessageSuppressor;
using FastFotoCore.Ui;
using FastFotoCore.Ui.UiInterface;
using FastFotoCore.Utils;
using TWAINWorkingGroup;
using TWAINWorkingGroupToolkit;
using System.Threading.Tasks;
using System.Threading;
using System.Reflection;
using System.Diagnostics;
using System.Linq;

namespace FastFotoCore.ScanJob
{
    public sealed class ScanJob :  BaseScanJob, IScanJob
    {
        #region const

        /// <summary>
        /// When this file exists, ScanRoutine runs it after the scanner is found and before it is
        /// opened, passing the TWAIN id and IP address, and waits for it to exit.
        /// </summary>
        private static string _epsonScan2UtilityPath = "/Applications/Epson Software/Epson Scan 2 Utility.app/Contents/MacOS/Epson Scan 2 Utility";
        #endregion
        #region private fields

        /// <summary>
        /// boolean for cancelling scanning.
		/// </summary>
        private bool _cancelPending = false;

        /// <summary>
        /// is scanning is in progress.
        /// </summary>
        private bool _isScanning = false;

        /// <summary>
        /// Name of TWAIN data source.
        /// </summary>
		private string _currentScanner;
        
        /// <summary>
        /// Files that exist on disk after processing, originals and enhanced copies alike. End
        /// hands them to scanJobDoneEvent and uses their count to decide whether the
        /// restricted-folder message is shown.
        /// </summary>
        private List<string> _pathsToSavedFotos = new List<string>();

        /// <summary>
        /// Progress windows for scanning and enhancement processing.
        /// </summary>
        private IProgressable _viewScanProgress;
		/// <summary>
		/// Fetched only in FinishScanning when pages are still outstanding; HandlePhotoProcessed
		/// uses it only after _isProcessingView has been set.
		/// </summary>
		private IProgressable _viewEnhancementProgress;
        
        /// <summary>
        /// Last scanned photo id.
        /// </summary>
        private int _lastScannedPhotoId;
      
		/// <summary>
		/// Amount of processed photos during enhancement processing.
		/// </summary>
		private int _processedPhotosCount;

        /// <summary>
        /// Amount of cancelled photos during enhancement processing.
        /// </summary>
		private int _processedCancelCount;

        /// <summary>
        /// Amount of scanned pages during scanning.
        /// </summary>
		private int _scannedPagesCount;

		/// <summary>
		/// Pages returned by the processor, counted on every callback even when its photo number is
		/// unknown. Together with _processedCancelCount it must reach _scannedPagesCount: 5
		/// scanned, 3 processed and 2 cancelled gives 3 + 2 == 5, and the job ends.
		/// </summary>
		private int _processPagesCount;

        /// <summary>
        /// Dictionary of pairs [scanned id & frame count].
        /// </summary>
        private Dictionary<int, int> _dictPhotoIdToFramesCount = new Dictionary<int, int>();

        /// <summary>
        /// Temporary save last scanned photo before current scanning job.
        /// </summary>
        private int _previousBatchLastScannedPhotoId;

        /// <summary>
        /// ScanService.app process.
        /// </summary>
        private Process _twainProcess;

        /// <summary>
        /// Indicates whether the view is hidden or displayed.
        /// </summary>
        private bool _isProcessingView;

        /// <summary>
        /// Guards CancelEnhancement so that the cancel event and CancelProcess run at most once per
        /// job.
        /// </summary>
        private readonly object _cancelSyncObject = new object();
        /// <summary>
        /// Created in CreateScanService only while null and set back to null in Disconnect, so a
        /// later CreateScanService builds a new server and a new helper process.
        /// </summary>
        private TransportServer _transportServer;

        private PhotoProcessor _photoProcessor;

        /// <summary>
        /// Path to custom save photo directory that is not writable.
        /// </summary>
        private static string _restrictedPathToSavePhoto;

        #endregion

        #region private methods

        /// <summary>
        /// Builds the processor, caches the scan progress view and starts the helper at once.
        /// Because of this, the CreateScanService call in StartScanning does nothing while this
        /// connection is kept.
        /// </summary>
        public ScanJob()
        {
            _dictPhotoIdToFramesCount = new Dictionary<int, int>();

            _photoProcessor = new PhotoProcessor(ConfigConstant.enhancementServiceExecutablePath);
            _photoProcessor.eventPhotoProcessed += HandlePhotoProcessed;

            _viewScanProgress = UiManager.instance.GetView("scan_progress") as IProgressable;
            CreateScanService();
        }

        #endregion

        #region public methods

        #region static

        /// <summary>
        /// Checks the save folder, replaces the job and returns the new job only if its processor
        /// set up; on null, LaunchUtility does not switch to the progress view.
        /// </summary>
        public static IScanJob StartScanJob()
        {
            _restrictedPathToSavePhoto = null;
            Log.Debug("scan_job", "Starting scanjob, checking if folder to save photos is writable.");


            if (!Directory.Exists(ConfigManager.actualPathToSavePhoto))
            {
                Directory.CreateDirectory(ConfigManager.actualPathToSavePhoto);
            }
            // A folder that exists but is not writable is remembered and the configured path is
            // reset. End later names the new actualPathToSavePhoto in its message, and only if at
            // least one photo was saved.
            if (!FileUtility.IsDirectoryWritable(ConfigManager.actualPathToSavePhoto))
            {
                _restrictedPathToSavePhoto = ConfigManager.actualPathToSavePhoto;
                Log.Debug("scan_job", "Path to save photos is not writable now. _restrictedPath = '{0}'", _restrictedPathToSavePhoto);
                ConfigManager.ResetPathToSavePhoto();
            }

            ConfigManager.timeStartScanning = DateTime.Now;

            // Each session gets a new job, and with it a new helper, so nothing carries over from
            // the session before; "Scan Next Batch" goes on in the same job.
            FinScanJob();
            InitScanJob();

            bool isSetupSuccess = currentScanJob.TrySetup();
            return isSetupSuccess ? currentScanJob : null;
        }

        #endregion

        /// <summary>
        /// Disconnect sets _isScanning false and unsubscribes OnDisconnect before closing the link,
        /// so tearing it down here does not take the disconnect error path.
        /// </summary>
        public void Cleanup()
        {
            Disconnect();
            _photoProcessor.eventPhotoProcessed -= HandlePhotoProcessed;
            _photoProcessor.Dispose();
            _photoProcessor = null;

            currentScanJob = null;
        }

        public bool TrySetup()
        {
            return _photoProcessor.TrySetup();
        }

        /// <summary>
        /// CreateScanService only acts after a Disconnect has cleared the server; the routine runs
        /// on a new thread, so this call returns at once.
        /// </summary>
        public void StartScanning()
        {
            CreateScanService();

            StartScanRoutine();
        }

        // Cancelling happens:
        // - Before scanning, if user is in cancel window
        // - During scan
        // - During enhancement
        // - During enhancement/scan when scanning is finished
        // - After enhancement, if user presses scan button and cancels
        public void CancelEnhancement()
        {
            // The unlocked check skips the lock on repeat calls; the check inside the lock makes
            // two racing threads raise the cancel event and call CancelProcess only once.
            if (_isCancellingEnhancements) return;
            lock (_cancelSyncObject)
            {
                if (!_isCancellingEnhancements)
                {
                    _eventOnEnhancementCancel();
                    _isCancellingEnhancements = true;
                    // Pages the processor drops are counted here so FinishScanning and
                    // HandlePhotoProcessed can still balance against _scannedPagesCount.
                    _processedCancelCount = _photoProcessor.CancelProcess();
                }
            }
        }

        private Task _cancelTask;

        /// <summary>
        /// The cancel event fires on each call, but only the first call starts the task that sends
        /// CancelScan; _cancelTask is not reset, so later calls in this job send nothing.
        /// </summary>
        public void CancelScanning()
        {
            _eventOnScanningCancel();

            if (_cancelTask != null) return;

            _cancelTask = Task.Run(async delegate 
            {
                CancelScan cancelScanning = new CancelScan();

                //cannot cancel raw twain while connecting
                while (_transportServer == null || _transportServer.tcpClient == null)
                {
                    // Polls every 10 ms; the loop has no timeout and ends only when a client is
                    // present.
                    await Task.Delay(10);
                }

                // Set before the send so the following ScanDone goes to FinishScanning instead of
                // the repeat view, and so later error messages with a localized key are ignored.
                _cancelPending = true;
                _transportServer.SendMessageAsync(cancelScanning, 0);
            });//:Task
        }

        /// <summary>
        /// Decides how the job ends once scanning stops: at once when every page is accounted for,
        /// otherwise by switching to the enhancement view and leaving the final End to
        /// HandlePhotoProcessed. Example: 6 scanned, 4 processed and 0 cancelled shows the view;
        /// the sixth callback makes 6 == 6 and ends the job.
        /// </summary>
        public void FinishScanning()
        {
			// Under the lock HandlePhotoProcessed counts pages with, so a page returning between
			// the count check and the view flag is still seen by one of the two.
			lock (_dictPhotoIdToFramesCount)
			{
				if (_processPagesCount + _processedCancelCount == _scannedPagesCount)
				{
					End();
					return;
				}
				if (_processPagesCount + _processedCancelCount < _scannedPagesCount) //
				{
					_viewEnhancementProgress = UiManager.instance.GetView("enhancement_progress") as IProgressable;

					UiManager.instance.ShowView(_viewEnhancementProgress, "window_scan",
						_dictPhotoIdToFramesCount.Count);

					_viewEnhancementProgress.UpdateProgress(_processedPhotosCount);

					_isProcessingView = true;
				}
				else
				{
					throw (new Exception($"_processPagesCount ({_processPagesCount}) is larger than _scannedPhotospages ({_scannedPagesCount})!"));
				}
			}
        }

        /// <summary>
        /// Hides the scan windows, reports a restricted save folder, hands the saved paths to
        /// scanJobDoneEvent and removes an empty output folder when no page came back. It is called
        /// from the scan thread, the message handler, the disconnect handler and the processor
        /// callback.
        /// </summary>
        public void End()
        {
            // Set true at the start of ScanRoutine and turned off again here.
            TwainWindowSuppressor.shouldSuppress = false;

            UiManager.instance.HideWindow ("window_scan");
            UiManager.instance.HideWindow("window_cancel");

            Log.Debug ("scan_job", "Is restricted path to save photos null? {0}. Is any photo scanned? {1}.", _restrictedPathToSavePhoto == null, _pathsToSavedFotos.Count > 0);
            if (_restrictedPathToSavePhoto != null && _pathsToSavedFotos.Count > 0)
            {
                ErrorMessageDialog.ErrorMessageDialog.Show(
                    string.Format(LocalizationManager.GetLocalizedString("error_folder_was_restricted"),
                                  ConfigManager.actualPathToSavePhoto));
            }
            
            scanJobDoneEvent(_pathsToSavedFotos);

            // With zero returned pages, the output folder is deleted only when it holds no files;
            // a failed delete, for example while subfolders remain, is logged and ignored.
            if (_processPagesCount == 0) //scan job was cancelled before any real photo was saved
            {
				var dirInfo = new DirectoryInfo(ConfigManager.actualPathToSavePhoto);
				if (!dirInfo.EnumerateFiles().Any())
				{
					try
					{
						Directory.Delete(ConfigManager.actualPathToSavePhoto);
					}
					catch (Exception ex)
					{
						Log.Debug("scan_job", "Exception has occurred during deleting previously created custom subfolder at path '{0}'. Message: {1}",
							ConfigManager.actualPathToSavePhoto, ex.Message);
					}
				}
				ConfigManager.ClearCustomPrefixData ();
			}

			ConfigManager.ClearCustomPrefixData ();
        }

		#endregion

		#region photo processing logic

		/// <summary>
		/// Processor callback for one returned page. Each photo id maps to the number of its frames
		/// still out, and a photo counts as done when that number reaches zero. Example: front and
		/// back of photo 4 give a count of 2; the first callback leaves 1, the second leaves 0, and
		/// _processedPhotosCount rises by one.
		/// </summary>
		private void HandlePhotoProcessed (string pathPhotoOrig, string pathPhotoEnh, int photoNumber)
		{
			Log.Debug("scanning","HandlePhotoProcessed: pathPhotoOrig={0}, pathPhotoEnh={1} photoNumber={2}",pathPhotoOrig, pathPhotoEnh, photoNumber);
			lock (_dictPhotoIdToFramesCount)
			{
				if (_dictPhotoIdToFramesCount.ContainsKey (photoNumber))
				{
					_dictPhotoIdToFramesCount[photoNumber]--;
					if (_dictPhotoIdToFramesCount[photoNumber] == 0)
					{
						_processedPhotosCount++;
					}
				}
				_processPagesCount++;
			}
			Log.Debug("scanning", "processed count updated:_processedPhotosCount={0} _processPagesCount={1}", _processedPhotosCount , _processPagesCount);
            // Empty or missing paths are skipped, so only files present on disk reach
            // scanJobDoneEvent.
            if (!string.IsNullOrEmpty(pathPhotoOrig) && File.Exists(pathPhotoOrig))
            {
                _pathsToSavedFotos.Add(pathPhotoOrig);
            }
            if (!string.IsNullOrEmpty(pathPhotoEnh) && File.Exists(pathPhotoEnh))
            {
                _pathsToSavedFotos.Add(pathPhotoEnh);
            }

            // Until FinishScanning sets the flag, callbacks only update counters; FinishScanning
            // ends the job itself if the counts already balance at that point.
            if (_isProcessingView)
            {
                _viewEnhancementProgress.UpdateProgress(_processedPhotosCount);

				if (_processPagesCount + _processedCancelCount == _scannedPagesCount)
				{
					End();
				}
            }
		}

		#endregion

		#region Scanning logic

		/// <summary>
		/// The order matters: the listener must be up to provide its port, the helper is started
		/// with that port, and only then is the client accepted and reading begun.
		/// </summary>
		private void CreateScanService ()
		{
		    if (_transportServer == null)
		    {
		        _transportServer = new TransportServer();
			    _transportServer.handleMessageDelegate += HandleMessage;
			    _transportServer.onDisconnectDelegate += OnDisconnect;

			    _transportServer.InitializeConnection();

			    StartTwainProcess(_transportServer.listenerPort.Value);

			    _transportServer.AcceptClient();
			    _transportServer.BeginReading(nameof(_transportServer));
		    }
		}

		private void StartTwainProcess (int connectionPort)
		{
			_twainProcess = new Process ();
			// The path is resolved one folder above the entry assembly's folder, and the port is
			// the helper's only argument.
			_twainProcess.StartInfo.FileName = Path.GetDirectoryName (Assembly.GetEntryAssembly ().Location) + "/../ScanService.app/Contents/MacOS/ScanService";
			_twainProcess.StartInfo.Arguments = connectionPort.ToString ();
			_twainProcess.StartInfo.UseShellExecute = false;
			_twainProcess.Start ();
		}

		/// <summary>
		/// Runs for each incoming message. Replies are stored in responsesQueue under their message
		/// number, Ping is answered with Pong under the same number, and any unknown type ends the
		/// job with an error.
		/// </summary>
		private void HandleMessage (TransportMessage transportMessage)
		{
			var message = transportMessage.message;
			if (message is TwainResponse)
			{
				_transportServer.responsesQueue[transportMessage.messageNumber] = message;
			}
			else if (message is ScanUpdate)
			{
				HandleMessageScanUpdate ((ScanUpdate)message);
			}
			else if (message is ErrorMessage)
			{
				HandleMessageErrorMessage ((ErrorMessage)message);
			}
			else if (message is ScanDone)
			{
				HandleMessageScanDone ((ScanDone)message);
			}
            else if (message is Ping)
			{
				_transportServer.SendMessageAsync(new Pong(), transportMessage.messageNumber);
			}
			else if (message is Pong)
			{
				_transportServer.responsesQueue[transportMessage.messageNumber] = message;
			}
			else
			{
				Log.Error ("scanning", $"can't handle message of type: {message.GetType ()}");
				ErrorMessageDialog.ErrorMessageDialog.Show(LocalizationManager.GetLocalizedString("scanner_encountered_unknown_problem"), ErrorMessageDialog.Enum.ErrorMessageButton.Ok);

				End ();
			}
		}

		/// <summary>
		/// Each call starts a new named thread; it is also used to resume after a recoverable
		/// scanner error.
		/// </summary>
		private void StartScanRoutine ()
		{
			Thread scanThread = new Thread (ScanRoutine)
			{
				Name = "ScanJob Main"
			};

			scanThread.Start ();
		}

		/// <summary>
		/// Only a loss of the link during scanning counts as an error.
		/// </summary>
		private void OnDisconnect ()
		{
			if (_isScanning)
			{
				Log.Warn ("scanning", "ScanService disconnected but we were scanning. Cannot continue");
				ErrorMessageDialog.ErrorMessageDialog.Show(LocalizationManager.GetLocalizedString("scanner_encountered_unknown_problem"), ErrorMessageDialog.Enum.ErrorMessageButton.Ok);

				End ();
			}
		}

		private void Disconnect ()
		{
			_isScanning = false;
			// A null process reads as exited, so Kill is only tried on a started process that is
			// still running.
			if (!_twainProcess?.HasExited ?? false)
			{
				_twainProcess?.Kill ();
			}
			_currentScanner = string.Empty;

		    _transportServer.onDisconnectDelegate -= OnDisconnect;
            _transportServer.Disconnect();
		    _transportServer = null;

		    Thread.Sleep(100);
		}

        /// <summary>
        /// Marks the end of one batch. The last id becomes the base for the next batch, and without
        /// a pending cancel the repeat view is shown with the current photo count.
        /// </summary>
        private void HandleMessageScanDone (ScanDone message)
        {
            _previousBatchLastScannedPhotoId = _lastScannedPhotoId;
            _isScanning = false;
            Log.Debug ("scanning", "Scan ended!");

            if (_cancelPending)
            {
                FinishScanning ();
            }
            else
            {
                UiManager.instance.ShowView ("scan_repeat", "window_scan",
                    _dictPhotoIdToFramesCount.Count);
            }
        }

        private void HandleMessageScanUpdate (ScanUpdate message)
        {
            _scannedPagesCount++;
            ConfigManager.scannedPhotosCount++;
            // Ids continue across batches: if the last batch ended at 12, page 1 of the next
            // becomes 13. Two frames with the same page number, such as a front and a back
            // (frameNumber 2), land on one id and give it a count of 2.
            _lastScannedPhotoId = _previousBatchLastScannedPhotoId + message.pageNumber;
            Log.Debug ("scanning", "Scan in progress: {0}", _lastScannedPhotoId);
            lock (_dictPhotoIdToFramesCount)
            {
                if (!_dictPhotoIdToFramesCount.ContainsKey (_lastScannedPhotoId))
                {
                    _dictPhotoIdToFramesCount[_lastScannedPhotoId] = 0;
                }

                _dictPhotoIdToFramesCount[_lastScannedPhotoId] += 1;
            }

            // Progress counts distinct photo ids, not pages.
            _viewScanProgress.UpdateProgress (_dictPhotoIdToFramesCount.Count);

            _eventOnScanUpdate?.Invoke(message.pathToScannedFoto);

            // Settings are read for each page, so a change made during the scan applies from the
            // next page on.
            _photoProcessor.Process (new PhotoProcessor.PhotoScan
            {
                bitmapPath = message.pathToScannedFoto,
                photoNumber = _lastScannedPhotoId,
                isBackScan = message.frameNumber == 2,
                shouldRestoreFadedColor = ConfigManager.shouldRestoreFadedColor,
                shouldRemoveRedEyes = ConfigManager.shouldRemoveRedEyes,
                shouldAutoEnhance = ConfigManager.isAutoEnhance,
				saveOrig = ConfigManager.shouldSaveOrig,
                fileType = ConfigManager.fileType
            });
        }

		/// <summary>
		/// CancelScanning and Success codes both lead to a cancel. A code with its own localized
		/// text is treated as recoverable: the message is shown, except for
		/// ScanServiceManyMessageRetry, and a new ScanRoutine continues numbering after the last
		/// id. Any other code shows general_error filled with the code name and ends the job.
		/// </summary>
		private void HandleMessageErrorMessage(ErrorMessage message)
		{
            if (message.errorCode == Error.CancelScanning || message.errorCode == Error.Success)
            {
                CancelScanning();
                return;
            }

            string localizationKey = "general_error";
            string possibleLocalizationKey = message.errorCode.ToString();

            if (LocalizationManager.HasKey(possibleLocalizationKey))
            {
                // Errors arriving after a cancel request are dropped without restarting the scan.
                if (_cancelPending) return;

                if (message.errorCode != Error.ScanServiceManyMessageRetry)
                {
				    ErrorMessageDialog.ErrorMessageDialog.Show (LocalizationManager.GetLocalizedString (possibleLocalizationKey), ErrorMessageDialog.Enum.ErrorMessageButton.Continue);
                }
                _previousBatchLastScannedPhotoId = _lastScannedPhotoId;
                StartScanRoutine ();
            }
            else
            {
                ErrorMessageDialog.ErrorMessageDialog.Show(string.Format(LocalizationManager.GetLocalizedString(localizationKey), possibleLocalizationKey),
                                            ErrorMessageDialog.Enum.ErrorMessageButton.Ok);

                End();
            }
		}

		/// <summary>
		/// Collects data source names with GETFIRST, then GETNEXT until ENDOFLIST or FAILURE,
		/// skipping null names. It keeps the first name that contains ConfigManager.twainID and
		/// returns false when GETFIRST fails or nothing matches.
		/// </summary>
		private bool EnumerateSources ()
		{
			bool scannerFound = false;
			var dsList = new List<string> ();

			var twainRequest = new TwainRequest
			{
				dg = TWAIN.DG.CONTROL,
				dat = TWAIN.DAT.IDENTITY,
				msg = TWAIN.MSG.GETFIRST
			};
			var twainResponse = SendTwainMessage (twainRequest);
			if (twainResponse.sts != TWAINCSToolkit.STS.SUCCESS)
			{
				return false;
			}
			Log.Debug ("scanning", "GET FIRST DS:  {0}", twainResponse.sz_memRef);
			dsList.Add (twainResponse.sz_memRef);

			while (!(twainResponse.sts == TWAINCSToolkit.STS.ENDOFLIST || twainResponse.sts == TWAINCSToolkit.STS.FAILURE))
			{
				twainRequest.dg = TWAIN.DG.CONTROL;
				twainRequest.dat = TWAIN.DAT.IDENTITY;
				twainRequest.msg = TWAIN.MSG.GETNEXT;
				twainResponse = SendTwainMessage (twainRequest);
				Log.Debug ("scanning", "GET NEXT DS:  {0}", twainResponse.sz_memRef);
                if (twainResponse.sz_memRef != null)
                {
				    dsList.Add (twainResponse.sz_memRef);
                }
			}

			foreach (var itDS in dsList.Where(itDS => itDS.Contains(ConfigManager.twainID)))
			{
				_currentScanner = itDS;
				Log.Debug ("scanning", "current scanner is {0}", _currentScanner);
				scannerFound = true;
				break;
			}

			return scannerFound;
		}
		
		//Sends a twain messgae synchronously. Its suych way because we have to wait a result before continuing.
		private TwainResponse SendTwainMessage (TwainRequest request)
		{
			// The response reaches this method only through the callback, so it stays default
			// unless the callback ran before SendMessageSync returned.
			TwainResponse resultMessage = default(TwainResponse);
			_transportServer.SendMessageSync (request, xObj =>
			 {
				 resultMessage = (TwainResponse)xObj;
			 }, 0);
			return resultMessage;
		}

        /// <summary>
        /// Runs on the thread from StartScanRoutine: it waits for the helper, finds and opens the
        /// scanner, then enables it, after which pages arrive as ScanUpdate messages. Any failure
        /// before enabling shows a dialog and calls End, except a CANCEL reply to OPENDS, which
        /// goes to FinishScanning.
        /// </summary>
        private void ScanRoutine()
        {
            TwainWindowSuppressor.shouldSuppress = true;

            _isScanning = true;

            _viewScanProgress.UpdateProgress(_dictPhotoIdToFramesCount.Count);

            // Polled every 100 ms with no timeout; IsConnected is checked only once a client
            // exists.
            while (_transportServer.tcpClient == null)
            {
                Thread.Sleep(100);
            }

            if (!_transportServer.IsConnected ())
            {
                Log.Error ("scanning", "Could not connect tot ScanService. Cannot continue");
                ErrorMessageDialog.ErrorMessageDialog.Show(LocalizationManager.GetLocalizedString("scanner_encountered_unknown_problem"), ErrorMessageDialog.Enum.ErrorMessageButton.Ok);
                End ();
                return;
            }

            if (!EnumerateSources())
            {
                ErrorMessageDialog.ErrorMessageDialog.Show(LocalizationManager.GetLocalizedString("cannot_find_driver_mac"), ErrorMessageDialog.Enum.ErrorMessageButton.Ok);
                End();
                return;
            }

            if(File.Exists(_epsonScan2UtilityPath))
            {
                var utilityProcess = new Process();
                utilityProcess.StartInfo.FileName = _epsonScan2UtilityPath;
                utilityProcess.StartInfo.Arguments = $"-TEMP DNAME {ConfigManager.twainID} IP {ConfigManager.ipAddress}";
                utilityProcess.StartInfo.UseShellExecute = false;
                utilityProcess.Start();
                utilityProcess.WaitForExit();
                utilityProcess.Dispose();
            }

            var twainRequest = new TwainRequest {
                dg = TWAIN.DG.CONTROL,
				dat = TWAIN.DAT.IDENTITY,
				msg = TWAIN.MSG.OPENDS,
				sz_memRef = _currentScanner
			};
			TwainResponse twainResponse = SendTwainMessage (twainRequest);
            if (twainResponse.sts != TWAINCSToolkit.STS.SUCCESS)
            {
                if (twainResponse.sts == TWAINCSToolkit.STS.CANCEL)
                {
                    FinishScanning();
                    return;
                }
                else if (twainResponse.sts == TWAINCSToolkit.STS.MAXCONNECTIONS)
                {
                    ErrorMessageDialog.ErrorMessageDialog.Show(LocalizationManager.GetLocalizedString("maxconnections"), ErrorMessageDialog.Enum.ErrorMessageButton.Ok);
                }
                else
                {
                    ErrorMessageDialog.ErrorMessageDialog.Show(LocalizationManager.GetLocalizedString("cannot_comunicate_with_scanner"), ErrorMessageDialog.Enum.ErrorMessageButton.Ok);
                    _eventOnComminucationError.Invoke();
                }

                End();
                return;
            }

            twainRequest.dg = TWAIN.DG.CONTROL;
            twainRequest.dat = TWAIN.DAT.USERINTERFACE;
            twainRequest.msg = TWAIN.MSG.ENABLEDS;
            twainRequest.sz_memRef = "0,0";
            // Sent without waiting; the routine ends here, and the scan continues through
            // HandleMessage.
            _transportServer.SendMessageAsync(twainRequest, 0);
        }
      
        /// <summary>
        /// Starts with an empty handler so End can raise it with no subscribers; because it is
        /// static, a handler stays attached across jobs.
        /// </summary>
        public static event Action<IList<string>> scanJobDoneEvent = newPathsToSavedFotos => {};

        #endregion private methods
    }//:class
}//:namespace
