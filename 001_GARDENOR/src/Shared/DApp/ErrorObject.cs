/*
 * Defines the error data for validation failures. GTErrorObject holds an error number, a message
 * and a severity. GTValidationException builds one from its constructor arguments and also passes
 * the message to the base Exception. GTHasNoValidLicenseException carries only a message and an
 * optional inner exception. All types here are marked serializable.
 */
using System;
using System.Runtime.Serialization;

namespace Shared.DApp {
    [Serializable]
    public class GTErrorObject {
        public GTErrorObject(string number, string error, GTSeverity severity) {
            Error = error;
            ErrorNumber = number;
            Severity = severity;
        }

        internal string Error { get; }

        internal string ErrorNumber { get; }

        internal GTSeverity Severity { get; }

        [Serializable]
        public enum GTSeverity {
            NoError,
            Warning,
            Error,
            Fatal
        }
    }

    [Serializable]
    public class GTHasNoValidLicenseException : Exception {
        public GTHasNoValidLicenseException(string error) : base(error) { }

        public GTHasNoValidLicenseException(string error, Exception innerException) : base(error, innerException) { }

        public GTHasNoValidLicenseException() { }

        protected GTHasNoValidLicenseException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class GTValidationException : Exception {
        public GTErrorObject ErrorObject { get; }

        protected GTValidationException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        /// <summary>
        /// The same text ends up both in Exception.Message and in ErrorObject.Error.
        /// </summary>
        public GTValidationException(string number, string error, GTErrorObject.GTSeverity severity) : base(error) {
            ErrorObject = new GTErrorObject(number, error, severity);
        }

        public GTValidationException(string number, string error, GTErrorObject.GTSeverity severity, Exception innerException) : base(error, innerException) {
            ErrorObject = new GTErrorObject(number, error, severity);
        }
    }
}
