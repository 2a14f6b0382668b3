/*
 * Holds a reported error's stack trace, condition text, method name and error type as read-only
 * values set once in the constructor. It does not derive from System.Exception, so it is passed
 * around as data rather than thrown.
 */
using System;

namespace Assets.Code.Auxiliary
{
    public class Custom_Exception
    {
        private readonly string _stacktrace;
        private readonly string _condition;
        private readonly string _method;
        private readonly Error_Type _type;

        public Custom_Exception(string stacktrace, string condition, string method, Error_Type type)
        {
            _stacktrace = stacktrace;
            _condition = condition;
            _method = method;
            _type = type;
        }
        public String Stacktrace { get { return _stacktrace; } }
        public Auxiliary.Error_Type Type { get { return _type; } }
        public String Condition { get { return _condition; } }
        public String Method { get { return _method; } }

        /// <summary>
        /// Leaves the error type out of the text.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Stacktrace: {0}, Condition: {1}, Method: {2}", _stacktrace, _condition, _method);
        }
    }
}
