/*
 * Reads a named value from the current request's combined Params collection and converts it to T
 * through a TypeConverter, turning missing or unconvertible values into WorkflowException. Every
 * overload ends in the three-argument version, and the default converter comes from TypeDescriptor
 * for T.
 */
using System.ComponentModel;
using System.Globalization;
using System.Web;

namespace VALNOLIA.SharePoint.Workflow
{

    internal static class QueryStringParser
    {
        /// <summary>
        /// Get form parameter that cannot be null or empty.
        /// </summary>
        internal static T GetParameter<T>(string name)
        {
            // Required form: a null or empty value throws before any conversion is attempted.
            return GetParameter<T>(name, false); 
        }

        /// <summary>
        /// Get form parameter that can be null or empty.
        /// </summary>
        /// <param name="name"></param>
        internal static T GetParameterAllowNull<T>(string name)
        {
            // Null or empty values are passed to the converter, so the result for them depends on
            // that converter's handling of null and empty strings.
            return GetParameter<T>(name, true); 
        }

        /// <summary>
        /// Get form parameter that cannot be null or empty with user-specified TypeConverter
        /// </summary>
        /// <param name="name"></param>
        /// <param name="converter"></param>
        internal static T GetParameter<T>(string name, TypeConverter converter)
        {
            return GetParameter<T>(name, false, converter);
        }

        internal static T GetParameter<T>(string name, bool allowNull)
        {
            // Uses the converter registered for T, for example Int32Converter when T is int.
            return GetParameter<T>(name, allowNull, TypeDescriptor.GetConverter(typeof(T)));        
        }

        internal static T GetParameter<T>(string name, bool allowNull, TypeConverter converter)
        {
            // Requires a live HttpContext. Params merges query string, form, cookies and server
            // variables, so a same-named cookie or form field can supply the value.
            string value = HttpContext.Current.Request.Params[name];

            T result;
            // Example: a required parameter absent from the request gives null here, skips
            // conversion, and reaches the final throw.
            if (allowNull || !string.IsNullOrEmpty(value))
            {
                // A converter that cannot read strings fails here for every call, even when the
                // value would be valid.
                if (!converter.CanConvertFrom(typeof(string)))
                {
                    throw new WorkflowException(
                       string.Format(CultureInfo.CurrentCulture,
                       "Specified TypeConverter cannot convert a System.String to {0}.", typeof(T)));
                }
                try
                {
                    // Invariant culture keeps parsing independent of the server's culture, so
                    // "1.5" reads as one and a half everywhere.
                    result = (T)converter.ConvertFromInvariantString(value);
                }
                catch (System.NotSupportedException)
                {
                    // Unsupported and badly formatted values share the missing-parameter message.
                    // Exception types not caught here propagate unchanged.
                    throw new WorkflowException(
                       string.Format(CultureInfo.CurrentCulture,
                       "Missing or invalid form parameter '{0}'", name));
                }
                catch (System.FormatException)
                {
                    throw new WorkflowException(
                       string.Format(CultureInfo.CurrentCulture,
                       "Missing or invalid form parameter '{0}'", name));
                }    
            }
            else
            {
                throw new WorkflowException(
                   string.Format(CultureInfo.CurrentCulture,
                   "Missing or invalid form parameter '{0}'", name));
            }
            return result; 
        }
    }


}
