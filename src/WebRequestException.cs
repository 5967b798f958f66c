/*
 * Carries an error code and an error description as separate strings. The message joins them as
 * "code : description". The second constructor also keeps the exception that caused it.
 */
using System;

namespace AxLDD2
{
    public class WebRequestException : Exception
    {
        private string errorCode = null;
        private string errorDescription = null;

        /// <summary>
        /// For example, ("500", "Server error") gives the message "500 : Server error". A null part
        /// becomes empty in the message, but its getter still returns null.
        /// </summary>
        public WebRequestException(string errorCode, string errorDescription)
            : base(errorCode + " : " + errorDescription)
        {
            this.errorCode = errorCode;
            this.errorDescription = errorDescription;
        }

        public WebRequestException(string errorCode, string errorDescription, Exception inner)
            : base(errorCode + " : " + errorDescription, inner)
        {
            this.errorCode = errorCode;
            this.errorDescription = errorDescription;
        }

        public string getErrorCode()
        {
            return this.errorCode;
        }

        public string getErrorDescription()
        {
            return this.errorDescription;
        }
    }
}
