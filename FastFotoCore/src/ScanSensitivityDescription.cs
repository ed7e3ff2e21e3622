/*
 * Turns a ScanSensitivity value into localized title and description text. The static constructor
 * maps each of the four enum values to a resource key in two tables. Each getter looks up the key
 * for its level and passes it to LocalizationManager.GetLocalizedString.
 */
using System.Collections.Generic;
using FastFotoCore.Localization;

namespace FastFotoCore {
    public static class ScanSensitivityDescription {
        static ScanSensitivityDescription ( ) {
            // A new enum member needs an entry in both tables, or the getters throw
            // KeyNotFoundException for it.
            _dictKeysTitles = new Dictionary <ScanSensitivity, string> ( ) {
                { ScanSensitivity.Low, "title_sensitivity_low" },
                { ScanSensitivity.Medium, "title_sensitivity_medium" },
                { ScanSensitivity.High, "title_sensitivity_high" },
                { ScanSensitivity.All, "title_sensitivity_all" }
            };

            _dictKeysDescriptions = new Dictionary <ScanSensitivity, string> ( ) {
                { ScanSensitivity.Low, "description_sensitivity_low" },
                { ScanSensitivity.Medium, "description_sensitivity_medium" },
                { ScanSensitivity.High, "description_sensitivity_high" },
                { ScanSensitivity.All, "description_sensitivity_all" }
            };
        }


        static Dictionary <ScanSensitivity, string> _dictKeysTitles;

        static Dictionary <ScanSensitivity, string> _dictKeysDescriptions;

        /// <summary>
        /// For example, High yields the key title_sensitivity_high, and its localized text is
        /// returned.
        /// </summary>
        public static string GetSensitivityTitle ( ScanSensitivity scanSensitivityLevel ) {
            return LocalizationManager.GetLocalizedString( _dictKeysTitles[scanSensitivityLevel] );
        }

        public static string GetSensitivityDescription ( ScanSensitivity scanSensitivityLevel ) {
            return LocalizationManager.GetLocalizedString( _dictKeysDescriptions[scanSensitivityLevel] );
        }
    }
}
