using System.Collections.Generic;

namespace Bralerio.AppServices.Exception
{
    /// <summary>
    /// What kind of fault an error is.
    /// </summary>
    public enum ErrorTypes
    {
        DBDependencyExist,
        FormException,
        App,
        Hard,
        Error,
        Message
    }

    /// <summary>
    /// How the business layer shows an error.
    /// </summary>
    public enum SeverityTypes
    {
        Error,
        Message,
        Window
    }

    /// <summary>
    /// One error for the user: its kind, severity, code, the field it points at and its text.
    /// </summary>
    public class Error
    {
        public Error(ErrorTypes errorType, SeverityTypes severity, int code, string field, string message)
        {
            ErrorType = errorType;
            Severity = severity;
            Code = code;
            Field = field;
            Message = message;
        }

        public ErrorTypes ErrorType { get; private set; }
        public SeverityTypes Severity { get; private set; }
        public int Code { get; private set; }
        public string Field { get; private set; }
        public string Message { get; private set; }
    }

    /// <summary>
    /// The errors collected for one call.
    /// </summary>
    public class ErrorCollection : List<Error>
    {
        /// <summary>
        /// Adds a form error of severity Error with the message.
        /// </summary>
        public void Add(string message)
        {
            Add(new Error(ErrorTypes.FormException, SeverityTypes.Error, 0, "", message));
        }

        /// <summary>
        /// The errors of that kind.
        /// </summary>
        public ErrorCollection Filter(ErrorTypes errorType)
        {
            ErrorCollection filtered = new ErrorCollection();
            filtered.AddRange(FindAll(error => error.ErrorType == errorType));
            return filtered;
        }
    }

    /// <summary>
    /// Carries the errors of a call to the business layer; its message is theirs, one a line.
    /// </summary>
    public class Exception : System.Exception
    {
        public Exception(ErrorCollection errors)
            : base(string.Join("\n", errors.ConvertAll(error => error.Message)))
        {
            Errors = errors;
        }

        public ErrorCollection Errors { get; private set; }
    }
}
