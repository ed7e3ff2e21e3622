/*
 * Runs as a process that carries out TWAIN commands for a client connected on the port given as
 * the first argument, and streams scan progress back to it. Main sets up the Cocoa application,
 * starts a polling timer that brings a modal driver window to the front, and hands the port to a
 * ScannerService. That service links transport messages to the toolkit. Each TwainRequest passes
 * through SendDat, which forwards it to the driver, sets capabilities after a successful OPENDS,
 * and acts on a pending cancel at OPENDS or ENABLEDS. Images come back through ReportImage, which
 * sends a ScanUpdate per file and closes the batch. The cancel, error and count fields are shared
 * by these paths and reset at batch boundaries.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Timers;
using FastFotoCore;
using FastFotoCore.Config;
using FastFotoCore.ModelInfo;
using FastFotoCore.ScanJob.Protocols;
using FastFotoCore.TransportClientServer;
using AppKit;
using Foundation;
using TWAINWorkingGroup;
using TWAINWorkingGroupToolkit;
using Log = FastFotoCore.Log;

namespace ScanService
{
    static class Program
    {
        /// <summary>
        /// Returns without starting anything when there is no argument or the port does not parse.
        /// The working directory is set to the application-data folder first, so relative paths
        /// resolve there.
        /// </summary>
        static void Main(string[] args)
        {
            ConfigManager.Init();
            Environment.CurrentDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            if (args.Length < 1)
            {
                Log.Debug("scan_service", "Scan service was launched with no parameters");
                return;
            }

            int port;
            bool success = Int32.TryParse(args[0], out port);
            if (success)
            {
                NSApplication.Init();
                NSApplication application = NSApplication.SharedApplication;

                // Every 50 ms the check is posted to the main thread. Once a modal window exists,
                // the app is activated above other apps and the timer stops, so this happens for
                // the first modal window only.
                Timer timer = new Timer(50);
                timer.Elapsed += delegate(Object sender, ElapsedEventArgs e)
                                 {
                                     application.BeginInvokeOnMainThread(() =>
                                                                         {
                                                                             if (application.ModalWindow != null)
                                                                             {
                                                                                 Log.Debug("modal_window_check",
                                                                                           "Ordering to front");
                                                                                 application.ActivateIgnoringOtherApps(
                                                                                     true);
                                                                                 timer.Stop();
                                                                             }
                                                                         });
                                 };
                timer.Start();
                ScannerService service = new ScannerService();
                service.Init(port);
            }
            else
            {
                Log.Error("scan_service", "Could not parse port passes as argument: {0}", args[0]);
            }
        }
    }

    /// <summary>
    /// Keeps the state of one client connection across requests and toolkit callbacks.
    /// </summary>
    public sealed class ScannerService
    {
        private TWAINCSToolkit _toolkit;
        private TransportClient _transportClient;
        /// <summary>
        /// Set by ErrorDelegate. It suppresses ScanDone at batch end, and it is cleared at each
        /// ENABLEDS and at batch end.
        /// </summary>
        private bool _isError = false;
        /// <summary>
        /// Set by a CancelScan message and cleared once a cancel path consumes it.
        /// </summary>
        private bool _cancelPending = false;
        /// <summary>
        /// Reset to 0 on a successful OPENDS and overwritten with the page number of each reported
        /// image.
        /// </summary>
        private int _photosScanned = 0;

        public ScannerService()
        {
        }

        /// <summary>
        /// The toolkit is built before the transport connects, so an incoming TwainRequest already
        /// finds _toolkit set. The TWAIN thread is started last.
        /// </summary>
        public void Init(int port)
        {
            CreateToolkit();
            _transportClient = new TransportClient();
            _transportClient.handleMessageDelegate += HandleMessage;
            _transportClient.onDisconnectDelegate += OnDisconnect;
            _transportClient.InitializeConnection(port);
            _transportClient.BeginReading("read thread");
            _toolkit.Twain().RunTwainThread();
        }

        /// <summary>
        /// Dispatches on the runtime type of the payload. Replies to TwainRequest and Ping reuse
        /// the incoming message number so the client can pair them. The request, not the response,
        /// is then stored in responsesQueue under that number, and an incoming Pong is stored the
        /// same way. Any other type throws.
        /// </summary>
        void HandleMessage(TransportMessage transportMessage)
        {
            object message = transportMessage.message;
            if (message is TwainRequest)
            {
                TwainResponse response = SendDat((TwainRequest)message);
                _transportClient.SendMessageAsync(response, transportMessage.messageNumber);
                _transportClient.responsesQueue[transportMessage.messageNumber] = message;
            }
            else if (message is CancelScan)
            {
                HandleCancel((CancelScan)message);
            }
            else if (message is Ping)
            {
                Pong resultMessage = new Pong();
                _transportClient.SendMessageAsync(resultMessage, transportMessage.messageNumber);
            }
            else if (message is Pong)
            {
                _transportClient.responsesQueue[transportMessage.messageNumber] = message;
            }
            else
            {
                throw new Exception(String.Format("can't handle message of type: {0}", message.GetType()));
            }
        }

        /// <summary>
        /// Losing the client ends the whole process with exit code 0.
        /// </summary>
        void OnDisconnect()
        {
            Environment.Exit(0);
        }

        /// <summary>
        /// Only sets the flag. The cancel takes effect at the next OPENDS or ENABLEDS in SendDat,
        /// or at the next image callback in ReportImage.
        /// </summary>
        void HandleCancel(CancelScan message)
        {
            _cancelPending = true;
        }

        /// <summary>
        /// Forwards one request to the driver and builds the response from the request's dg, dat
        /// and msg, plus the status and the ref fields the driver may update. A pending cancel is
        /// used up by the first OPENDS or ENABLEDS that arrives, so it applies once.
        /// </summary>
        TwainResponse SendDat(TwainRequest protocol)
        {
            // Cancel before enabling: the session is closed and ScanDone reports the count so far.
            // The returned response is empty, with dg, dat, msg and sts left at their defaults.
            if (protocol.msg == TWAIN.MSG.ENABLEDS && _cancelPending)
            {
                _toolkit.StopSession();
                _toolkit.CloseDriver();
                ScanDone resultMessage = new ScanDone();
                resultMessage.scannedCount = _photosScanned;
                _transportClient.SendMessageAsync(resultMessage, 0);
                _cancelPending = false;
                return new TwainResponse();
            }

            TwainResponse result = new TwainResponse();
            result.dat = protocol.dat;
            result.dg = protocol.dg;
            result.msg = protocol.msg;

            // Cancel at open: the driver is never called and the client gets a CANCEL status.
            if (protocol.msg == TWAIN.MSG.OPENDS && _cancelPending)
            {
                result.sts = TWAINCSToolkit.STS.CANCEL;
                _cancelPending = false;
                return result;
            }

            // A batch starts clean even when the one before failed to enable, where no end-of-batch
            // callback came to clear the error flag.
            if (protocol.msg == TWAIN.MSG.ENABLEDS)
            {
                _isError = false;
            }

            // sz_memRef and sz_status are passed by ref and copied into the response below, so
            // values the driver writes reach the client.
            result.sts = _toolkit.Send(protocol.dg, protocol.dat, protocol.msg, ref protocol.sz_memRef,
                                       ref protocol.sz_status);

            // A newly opened source starts its count at zero and gets the configured settings
            // before any ENABLEDS.
            if (protocol.msg == TWAIN.MSG.OPENDS && result.sts == TWAINCSToolkit.STS.SUCCESS)
            {
                _photosScanned = 0;
                NegotiateCapabilities();
            }

            // A failed enable reports its status through ErrorDelegate, which also sets _isError,
            // and then closes the session.
            if (protocol.msg == TWAIN.MSG.ENABLEDS && result.sts != TWAINCSToolkit.STS.SUCCESS)
            {
                ErrorDelegate((TWAIN.STS)result.sts, "");
                _toolkit.StopSession();
                _toolkit.CloseDriver();
            }

            result.sz_memRef = protocol.sz_memRef;
            result.sz_status = protocol.sz_status;

            return result;
        }

        /// <summary>
        /// Toolkit callback for transferred images. An empty a_szFile is treated as the end of the
        /// batch. The returned MSG steers the toolkit: ENDXFER after a reported image, RESET when
        /// the batch is ended or cancelled.
        /// </summary>
        private TWAINCSToolkit.MSG ReportImage(string a_layout, string a_szDg, string a_szDat, string a_szMsg, TWAINCSToolkit.STS a_sts,
                        Bitmap a_bitmap,
                        string a_szFile, string a_szTwimageinfo,
                        byte[] a_abImage, int a_iImageOffset)
        {
            Log.Debug("twain", "Got callback from twain with image: path: {0}: cancel pending: {1}, STS: {2}",
                      a_szFile, _cancelPending, a_sts);

            if (!String.IsNullOrEmpty(a_szFile) && !_cancelPending)
            {
                int pageNumber = 0;
                int frameNumber = 0;
                // The layout is split on commas and its last two fields are read as page and
                // frame. For example, a layout ending in ",3,1" gives page 3, frame 1. Fewer than
                // two fields, or a non-numeric field, throws.
                String[] layout = a_layout.Split(',');
                frameNumber = Int32.Parse(layout[layout.Length - 1]);
                pageNumber = Int32.Parse(layout[layout.Length - 2]);

                // The running count is replaced by the page number from the layout, not
                // incremented, so ScanDone reports the last page number seen.
                _photosScanned = pageNumber;
                ScanUpdate scanUpdateProgress = new ScanUpdate();
                scanUpdateProgress.pathToScannedFoto = a_szFile;
                scanUpdateProgress.frameNumber = frameNumber;
                scanUpdateProgress.pageNumber = pageNumber;
                _transportClient.SendMessageAsync(scanUpdateProgress, 0);
                // The flag is read again after sending, so a cancel that arrived in the meantime
                // ends the transfer with RESET instead of ENDXFER.
                if (_cancelPending)
                {
                    return TWAINCSToolkit.MSG.RESET;
                }

                return TWAINCSToolkit.MSG.ENDXFER;
            }
            else if (!String.IsNullOrEmpty(a_szFile))
            {
                // With a cancel pending, the image file is deleted without being reported, and the
                // code falls through to end the batch.
                File.Delete(a_szFile);
            }

            // Reached for an empty file name or a pending cancel; in both cases the driver is
            // closed.
            _toolkit.CloseDriver();
            // ScanDone is sent on a clean finish or on cancel; after an error only the
            // ErrorMessage already sent reaches the client. The error and cancel flags are cleared
            // next so the following scan starts clean.
            if (!_isError || _cancelPending)
            {
                ScanDone resultMessage = new ScanDone();
                resultMessage.scannedCount = _photosScanned;
                _transportClient.SendMessageAsync(resultMessage, 0);
            }

            _isError = false;
            _cancelPending = false;
            return TWAINCSToolkit.MSG.RESET;
        }

        /// <summary>
        /// Routes both the TWAIN library log and the toolkit log to Log.Debug under the "twain"
        /// tag. It registers ReportImage as the image callback, writes image files to the system
        /// temp folder, and sends toolkit error events to ErrorDelegate.
        /// </summary>
        private void CreateToolkit()
        {
            TWAINWorkingGroup.Log.logger = delegate(String xString) { Log.Debug("twain", xString); };
            _toolkit = new TWAINCSToolkit(IntPtr.Zero,
                                                      delegate(String xString) { Log.Debug("twain", xString); },
                                                      ReportImage,
                                                      delegate(Boolean e)
                                                      {
                                                          // Nothing
                                                      },
                                                      "TWAIN Working Group",
                                                      "TWAIN Sharp",
                                                      "TWAIN Sharp Test App",
                                                      2,
                                                      1,
                                                      new string[] { "DF_APP2", "DG_CONTROL", "DG_IMAGE" },
                                                      "USA",
                                                      "testing...",
                                                      "ENGLISH_USA",
                                                      1,
                                                      0,
                                                      false,
                                                      true,
                                                      null,
                                                      null);
            _toolkit.SetImagePath(Path.GetTempPath(), 0);
            _toolkit.eventTwainError += ErrorDelegate;
        }

        /// <summary>
        /// Marks the batch as failed and tells the client with message number 0, as an unsolicited
        /// message. While _isError is set, ReportImage sends no ScanDone at batch end unless a
        /// cancel is pending.
        /// </summary>
        private void ErrorDelegate(TWAIN.STS errorCode, String message)
        {
            _isError = true;

            ErrorMessage resultMessage = new ErrorMessage();
            resultMessage.errorCode = errorCode;
            resultMessage.additionalInfo = message;
            _transportClient.SendMessageAsync(resultMessage, 0);
        }

        /// <summary>
        /// Called right after a successful OPENDS. All capabilities are reset, then each setting is
        /// sent as its own SET. The settings that depend on ConfigManager and ModelInfo use the
        /// values read at this moment.
        /// </summary>
        void NegotiateCapabilities()
        {
            // The config is read again, so the settings changed since this helper started apply.
            ConfigManager.Init();
            TwainRequest protocol = new TwainRequest();

            protocol.dat = TWAIN.DAT.CAPABILITY;
            protocol.dg = TWAIN.DG.CONTROL;
            protocol.msg = TWAIN.MSG.RESETALL;
            // RESETALL goes through SendDat, but it is neither OPENDS nor ENABLEDS, so it only
            // reaches the driver and changes no flags.
            SendDat(protocol);

            TWAIN.TW_CAPABILITY twCapability = new TWAIN.TW_CAPABILITY();
            String sContainerData = "";
            // A GET on the transfer mechanism is sent before any SET. ICAP_XFERMECH is then set
            // further down the list.
            _toolkit.Twain().CsvToCapability(ref twCapability, ref sContainerData, "ICAP_XFERMECH,TWON_ONEVALUE,TWTY_UINT16,1");
            _toolkit.Twain().DatCapability(TWAIN.DG.CONTROL, TWAIN.MSG.GET, ref twCapability);

            SetCapability("CAP_EP_DESKEWTYPE,TWON_ONEVALUE,TWTY_UINT16,1");//enhanced deskew type
            SetCapability("ICAP_EP_EDGEFILL,TWON_ONEVALUE,TWTY_BOOL,0"); //enhanced edge fill      
            SetCapability("ICAP_AUTOMATICBORDERDETECTION,TWON_ONEVALUE,TWTY_BOOL,0"); // Automatic borderDetection      
            SetCapability("ICAP_AUTOSIZE,TWON_ONEVALUE,TWTY_UINT16,1"); // Automatic size
            // Both axes get the same value, 600 when high resolution is configured, otherwise 300.
            int resolution = !ConfigManager.shouldScanInHighResolution ? 300 : 600;
            SetCapability("ICAP_XRESOLUTION,TWON_ONEVALUE,TWTY_FIX32," + resolution); // X resolution 
            SetCapability("ICAP_YRESOLUTION,TWON_ONEVALUE,TWTY_FIX32," + resolution); // Y resolution 
            SetCapability("ICAP_PIXELTYPE,TWON_ONEVALUE,TWTY_UINT16,2"); // Pixel type color
            SetCapability("ICAP_IMAGEFILEFORMAT,TWON_ONEVALUE,TWTY_UINT16,0"); // Image file format TIFF
            SetCapability("ICAP_XFERMECH,TWON_ONEVALUE,TWTY_UINT16,2"); // Transfer mechanism
            SetCapability("ICAP_BITORDER,TWON_ONEVALUE,TWTY_UINT16,1"); // Bit order MSBFIRST
            SetCapability("ICAP_AUTOMATICDESKEW,TWON_ONEVALUE,TWTY_BOOL,1"); // Enable Deskew

            SetCapability("ICAP_EP_COLORRESTORATION,TWON_ONEVALUE,TWTY_BOOL,0"); // Color restoration filter
            SetCapability("ICAP_EP_COLORCORRECTION,TWON_ONEVALUE,TWTY_UINT16,0"); // Color restoration level
            SetCapability("CAP_EP_SUPPRESSDEVICEERROR,TWON_ONEVALUE,TWTY_BOOL,1");
            
            SetCapability("ICAP_AUTOMATICROTATE,TWON_ONEVALUE,TWTY_BOOL,0"); // Auto rotation
            SetCapability("CAP_INDICATORS,TWON_ONEVALUE,TWTY_BOOL,0");

            // The value is 0 without back scanning. Otherwise it is 3 minus the configured
            // sensitivity, so sensitivity 1 gives 2 and a higher sensitivity gives a lower value.
            SetCapability("ICAP_EP_BLANKPAGESKIP,TWON_ONEVALUE,TWTY_UINT16," +
                          (!ConfigManager.shouldScanPhotoBack
                               ? 0
                               : (3 - (int)ConfigManager.blankPageRemovalScanSensitivity)));

            // Duplex follows the back-scanning setting.
            if (ConfigManager.shouldScanPhotoBack)
            {
                SetCapability("CAP_DUPLEXENABLED,TWON_ONEVALUE,TWTY_BOOL,1");
            }
            else
            {
                SetCapability("CAP_DUPLEXENABLED,TWON_ONEVALUE,TWTY_BOOL,0");
            }

            if (ConfigManager.shouldReduceWhiteStreaks)
            {
                SetCapability("ICAP_EP_VERTICALNOISEREDUCTION,TWON_ONEVALUE,TWTY_BOOL,1");
            }
            else
            {
                SetCapability("ICAP_EP_VERTICALNOISEREDUCTION,TWON_ONEVALUE,TWTY_BOOL,0");
            }

            if (ConfigManager.isPanoramaPhoto)
            {
                SetCapability("ICAP_EP_AUTOSIZETYPE,TWON_ONEVALUE,TWTY_UINT16,1"); // Panorama flag
            }
            else
            {
                SetCapability("ICAP_EP_AUTOSIZETYPE,TWON_ONEVALUE,TWTY_UINT16,0"); // Panorama flag
            }
            
            // The first matching branch wins, so isPoraloidPhoto forces value 0 even on models
            // where photoDoubleFeedDetectionSupported is true.
            if (ConfigManager.isPoraloidPhoto)
            {
                // Single feed
                SetCapability("ICAP_EP_DOUBLEFEEDDETECTION,TWON_ONEVALUE,TWTY_UINT16,0");
            }
            else if(ModelInfo.photoDoubleFeedDetectionSupported)
            {
                // Dual feed
                SetCapability("ICAP_EP_DOUBLEFEEDDETECTION,TWON_ONEVALUE,TWTY_UINT16,3");
            }
            else
            {
                // Multi feed
                SetCapability("ICAP_EP_DOUBLEFEEDDETECTION,TWON_ONEVALUE,TWTY_UINT16,2");
            }

            if (ConfigManager.isUnevennessCorrection)
            {
                SetCapability("ICAP_EP_UNEVENNESSCORRECTION,TWON_ONEVALUE,TWTY_BOOL,1"); // Fold flatten
            }
            else
            {
                SetCapability("ICAP_EP_UNEVENNESSCORRECTION,TWON_ONEVALUE,TWTY_BOOL,0"); // Fold flatten
            }

            // Gamma 1.8 is set only when ModelInfo.photoLutSupprted is true; otherwise the value
            // left by RESETALL stays.
            if (ModelInfo.photoLutSupprted)
            {
                SetCapability("ICAP_GAMMA,TWON_ONEVALUE,TWTY_FIX32,1.8");
            }
        }

        /// <summary>
        /// Parses one CSV description (name, container, item type, value) into a capability and
        /// sends it as a SET. The status returned by DatCapability is not read, so negotiation goes
        /// on with the next setting.
        /// </summary>
        void SetCapability(String value)
        {
            TWAIN.TW_CAPABILITY twCapability = new TWAIN.TW_CAPABILITY();
            String sContainerData = "";
            _toolkit.Twain().CsvToCapability(ref twCapability, ref sContainerData, value);
            _toolkit.Twain().DatCapability(TWAIN.DG.CONTROL, TWAIN.MSG.SET, ref twCapability);
        }
    }
}
