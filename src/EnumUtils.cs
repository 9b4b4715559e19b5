/*
 * Parses a string into an enum value by exact name; null or empty input returns the default value,
 * and a name the enum does not define throws WorkflowException.
 */
using System;

namespace VALNOLIA.SharePoint.Workflow
{
    internal static class EnumUtils
    {
        internal static TEnum SafeParseEnum<TEnum>(string stringValue)
        {
            TEnum result = default(TEnum);
            if (!string.IsNullOrEmpty(stringValue))
            {
                // With a string argument, Enum.IsDefined matches names case-sensitively, so a
                // numeric string such as "1" throws here.
                if (!Enum.IsDefined(typeof (TEnum), stringValue))
                {
                    throw new WorkflowException(
                        string.Format("{0} {1} not defined", typeof (TEnum).Name, stringValue));
                }
                result = (TEnum) Enum.Parse(typeof (TEnum), stringValue);
            }

            return result;
        }
    }
}
