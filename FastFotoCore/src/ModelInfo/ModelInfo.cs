/*
 * Maps each TWAIN ID to a table of scanner capability strings and exposes the current scanner's
 * capabilities as typed static properties. The static constructor fills modelInfoDict_ once. Each
 * property then calls GetModelInfo, which picks the inner table by ConfigManager.twainID at the
 * moment of the call, and indexes that table with a ModelInfoKey constant. Boolean values go
 * through TryParseOrDefault with bool.TryParse, so text that fails to parse yields the property's
 * own fallback, while a missing TWAIN ID or key throws instead.
 */
using System;
using System.Collections.Generic;
using FastFotoCore.Config;

namespace FastFotoCore.ModelInfo {
    /// <summary>
    /// Keys of the capability values stored per scanner model
    /// </summary>
    public class ModelInfoKey {
        /// <summary>
        /// Every key here is read by a ModelInfo property and must exist in each inner dictionary
        /// of the static constructor; a model lacking one makes that property throw
        /// KeyNotFoundException rather than use its fallback.
        /// </summary>
        public const string panoramaSupported = "panorama_photo_supported";
        public const string poraloidSupported = "poraloid_photo_supported";
        public const string photoDoubleFeedDetectionSupported = "photo_doublefeed_detection_supported";
        public const string faceupSupported = "faceup_photo_supported";
        public const string photoLutSupprted = "photo_lut_supported";
        public const string documentCaptureSupported = "document_capture_supported";
        public const string scanSmartSupported = "scanSmart_supported";
        public const string fineReaderSupported = "fineReader_supported";
        public const string paperJamGuidance = "paperJam_Guidance";
        public const string modelID = "modelID";
    }

    /// <summary>
    /// Only allTwainIDs is an instance member; every capability property is static and read through
    /// the type.
    /// </summary>
    public class ModelInfo {
        /// <summary>
        /// Builds a new list on each read, so a caller that edits it leaves the table untouched;
        /// unlike the capability properties it does not depend on ConfigManager.twainID.
        /// </summary>
        public List <string> allTwainIDs {
            get {
                var allTwainIDs = new List <string> ( );
                foreach ( var twainID in modelInfoDict_.Keys ) {
                    allTwainIDs.Add( twainID );
                }

                return allTwainIDs;
            }
        }

        /// <summary>
        /// The fallback true applies only when the stored text is not a boolean, for instance
        /// "yes", since bool.TryParse accepts "true" or "false" in any letter case. The properties
        /// below follow the same pattern with their own key and fallback.
        /// </summary>
        public static bool panoramaSupported {
            get {
                return TryParseOrDefault( bool.TryParse, GetModelInfo( )[ModelInfoKey.panoramaSupported], true );
            }
        }

        public static bool poraloidSupported {
            get {
                return TryParseOrDefault( bool.TryParse, GetModelInfo( )[ModelInfoKey.poraloidSupported], true );
            }
        }

        public static bool photoDoubleFeedDetectionSupported {
            get {
                return TryParseOrDefault( bool.TryParse, GetModelInfo( )[ModelInfoKey.photoDoubleFeedDetectionSupported], true );
            }
        }

        public static bool faceupSupported {
            get {
                return TryParseOrDefault( bool.TryParse, GetModelInfo( )[ModelInfoKey.faceupSupported], true );
            }
        }

        public static bool photoLutSupprted {
            get {
                return TryParseOrDefault( bool.TryParse, GetModelInfo( )[ModelInfoKey.photoLutSupprted], true );
            }
        }

        /// <summary>
        /// Unlike the photo capabilities above, this property and the next two fall back to false
        /// when the stored text does not parse.
        /// </summary>
        public static bool documentCaptureSupported {
            get {
                return TryParseOrDefault( bool.TryParse, GetModelInfo( )[ModelInfoKey.documentCaptureSupported], false );
            }
        }
        
        public static bool scanSmartSupported {
            get {
                return TryParseOrDefault( bool.TryParse, GetModelInfo( )[ModelInfoKey.scanSmartSupported], false );
            }
        }

        public static bool fineReaderSupported {
            get {
                return TryParseOrDefault( bool.TryParse, GetModelInfo( )[ModelInfoKey.fineReaderSupported], false );
            }
        }

        /// <summary>
        /// Falls back to true on unparsable text, like the photo capabilities.
        /// </summary>
        public static bool paperJamGuidance {
            get {
                return TryParseOrDefault( bool.TryParse, GetModelInfo( )[ModelInfoKey.paperJamGuidance], true );
            }
        }

        /// <summary>
        /// Returns the raw stored string with no parsing or fallback; a model whose table lacks
        /// this key makes the read throw.
        /// </summary>
        public static string modelID {
            get {
                return GetModelInfo( )[ModelInfoKey.modelID];
            }
        }


        /// <summary>
        /// Runs any try-parse style delegate and returns its output on success, or defaultVal on
        /// failure, ignoring whatever the delegate wrote to output in that case. For example, with
        /// bool.TryParse, input "false" and default true the result is false, while input "abc"
        /// gives true.
        /// </summary>
        public static TValue TryParseOrDefault <T, TValue> ( TryParse <T, TValue> tryParse, T input, TValue defaultVal ) {
            // Checked up front because invoking a null delegate would throw NullReferenceException
            // instead of naming the argument.
            if ( tryParse == null )
                throw new ArgumentNullException( "tryParse" );

            TValue output;

            return tryParse( input, out output )
                 ? output
                 : defaultVal;
        }

        /// <summary>
        /// Its shape matches bool.TryParse(string, out bool), which lets the properties pass that
        /// method group with T as string and TValue as bool.
        /// </summary>
        public delegate bool TryParse <T, TValue> ( T input, out TValue output );


        /// <summary>
        /// Runs once before the first use of ModelInfo. Adding a model means adding an outer entry
        /// keyed by its TWAIN ID that holds all ten ModelInfoKey values. A repeated key in either
        /// initializer makes Add throw, which surfaces as TypeInitializationException on first
        /// access to the class.
        /// </summary>
        static ModelInfo ( ) {
            modelInfoDict_ =
                new Dictionary <string, Dictionary <string, string>> {
                    {
                        "MIVOLIX FF-640", new Dictionary <string, string> {
                            { ModelInfoKey.panoramaSupported, "false" },
                            { ModelInfoKey.poraloidSupported, "false" },
                            { ModelInfoKey.faceupSupported, "false" },
                            { ModelInfoKey.photoLutSupprted, "false" },
                            { ModelInfoKey.documentCaptureSupported, "true" },
                            { ModelInfoKey.scanSmartSupported, "false" },
                            { ModelInfoKey.fineReaderSupported, "true" },
                            { ModelInfoKey.paperJamGuidance, "false" },
                            { ModelInfoKey.photoDoubleFeedDetectionSupported, "false" },
                            { ModelInfoKey.modelID, "12B" }
                        }
                    },
                    {
                        "MIVOLIX FF-680W", new Dictionary <string, string> {
                            { ModelInfoKey.panoramaSupported, "true" },
                            { ModelInfoKey.poraloidSupported, "true" },
                            { ModelInfoKey.faceupSupported, "true" },
                            { ModelInfoKey.photoLutSupprted, "true" },
                            { ModelInfoKey.documentCaptureSupported, "false" },
                            { ModelInfoKey.scanSmartSupported, "true" },
                            { ModelInfoKey.fineReaderSupported, "true" },
                            { ModelInfoKey.paperJamGuidance, "true" },
                            { ModelInfoKey.photoDoubleFeedDetectionSupported, "true" },
                            { ModelInfoKey.modelID, "170" }
                        }
                    },
                    {
                        "MIVOLIX ES-400", new Dictionary <string, string> {
                            { ModelInfoKey.panoramaSupported, "true" },
                            { ModelInfoKey.poraloidSupported, "true" },
                            { ModelInfoKey.faceupSupported, "true" },
                            { ModelInfoKey.photoLutSupprted, "true" },
                            { ModelInfoKey.documentCaptureSupported, "false" },
                            { ModelInfoKey.scanSmartSupported, "true" },
                            { ModelInfoKey.fineReaderSupported, "true" },
                            { ModelInfoKey.paperJamGuidance, "true" },
                            { ModelInfoKey.photoDoubleFeedDetectionSupported, "true" },
                            { ModelInfoKey.modelID, "128" }
                        }
                    },
                    {
                        "MIVOLIX DS-530", new Dictionary <string, string> {
                            { ModelInfoKey.panoramaSupported, "true" },
                            { ModelInfoKey.poraloidSupported, "true" },
                            { ModelInfoKey.faceupSupported, "true" },
                            { ModelInfoKey.photoLutSupprted, "true" },
                            { ModelInfoKey.documentCaptureSupported, "false" },
                            { ModelInfoKey.scanSmartSupported, "true" },
                            { ModelInfoKey.fineReaderSupported, "true" },
                            { ModelInfoKey.paperJamGuidance, "true" },
                            { ModelInfoKey.photoDoubleFeedDetectionSupported, "true" },
                            { ModelInfoKey.modelID, "127" }
                        }
                    },
                    {
                        "MIVOLIX DS-570W", new Dictionary <string, string> {
                            { ModelInfoKey.panoramaSupported, "true" },
                            { ModelInfoKey.poraloidSupported, "true" },
                            { ModelInfoKey.faceupSupported, "true" },
                            { ModelInfoKey.photoLutSupprted, "true" },
                            { ModelInfoKey.documentCaptureSupported, "false" },
                            { ModelInfoKey.scanSmartSupported, "true" },
                            { ModelInfoKey.fineReaderSupported, "true" },
                            { ModelInfoKey.paperJamGuidance, "true" },
                            { ModelInfoKey.photoDoubleFeedDetectionSupported, "true" },
                            { ModelInfoKey.modelID, "129" }
                        }
                    },
                    {
                        "MIVOLIX ES-500W", new Dictionary <string, string> {
                            { ModelInfoKey.panoramaSupported, "true" },
                            { ModelInfoKey.poraloidSupported, "true" },
                            { ModelInfoKey.faceupSupported, "true" },
                            { ModelInfoKey.photoLutSupprted, "true" },
                            { ModelInfoKey.documentCaptureSupported, "false" },
                            { ModelInfoKey.scanSmartSupported, "true" },
                            { ModelInfoKey.fineReaderSupported, "true" },
                            { ModelInfoKey.paperJamGuidance, "true" },
                            { ModelInfoKey.photoDoubleFeedDetectionSupported, "true" },
                            { ModelInfoKey.modelID, "129" }
                        }
                    },
                    {
                        "MIVOLIX DS-770", new Dictionary <string, string> {
                            { ModelInfoKey.panoramaSupported, "true" },
                            { ModelInfoKey.poraloidSupported, "true" },
                            { ModelInfoKey.faceupSupported, "true" },
                            { ModelInfoKey.photoLutSupprted, "true" },
                            { ModelInfoKey.documentCaptureSupported, "false" },
                            { ModelInfoKey.scanSmartSupported, "true" },
                            { ModelInfoKey.fineReaderSupported, "true" },
                            { ModelInfoKey.paperJamGuidance, "true" },
                            { ModelInfoKey.photoDoubleFeedDetectionSupported, "true" },
                            { ModelInfoKey.modelID, "14D" }
                        }
                    }
                };
        }


        /// <summary>
        /// The outer key is the TWAIN ID and the inner key is a ModelInfoKey constant; the field is
        /// assigned only in the static constructor.
        /// </summary>
        private static Dictionary <string, Dictionary <string, string>> modelInfoDict_;

        /// <summary>
        /// Retrieves the capability dictionary of the scanner with the current TWAIN ID
        /// </summary>
        private static Dictionary <string, string> GetModelInfo ( ) {
            // An ID not in the table throws KeyNotFoundException and a null ID throws
            // ArgumentNullException, so ConfigManager.twainID has to hold one of the listed IDs
            // before any capability is read.
            return modelInfoDict_[ConfigManager.twainID];
        }
    }
}
