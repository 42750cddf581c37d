/*
 * User-facing message texts kept as string constants. The ones containing {0} or {1} are composite
 * format strings that need that many arguments from string.Format.
 */
using System;

namespace Neurotec
{
    public class NMessages
    {
        /// <summary>
        /// Being const, these values are compiled into every assembly that uses them, so a changed
        /// text appears only after those assemblies are rebuilt.
        /// </summary>
        public const String NotApplicable = "N/A";
        public const String NoInternetConnection = "No internet connection detected.";
        public const String ResponceParsingFailed = "Activation failed. Response from server was not valid.";
        public const String ActivationMethodIsNotSupported = "Application does not support this type of activation.";
        public const String ActivationIsNotPermitted = "Activation of this serial number is not permitted.";
        /// <summary>
        /// Callers must supply two format arguments, for {0} and {1}.
        /// </summary>
        public const String ActivationFailed = "Activation failed. Error: {0} ({1})";
        public const String InvalidLicenseFormat = "Invalid license format";
        public const String SerialNumberValidationFailed = "Provided serial number is invalid. Please check the serial number and retry.";

        public const String FailedToReadFile = "Failed to read file. File does not exist.";
        public const String FailedToParseResponce = "Failed to parse responce. Please try again.";
        public const String IdGenApplicationNotFound = "ID generation application not found";
        public const String DeactivationNotFound = "Deactivation is not allowed for this id.";

        /// <summary>
        /// {0} receives the reason text.
        /// </summary>
        public const String FailedToRunDeactivation = "Failed to run deactivation. Reason: {0}";

        public const String IdGenerationFailedSerial = "Failed to generate ID. Please check if you entered serial number correctly";
        public const String IdGenerationFailedIdLength = "Bad ID length";
    }
}
