/*
 * Checks method arguments against an expected type, an exact value, an inclusive range, null,
 * zero, the empty string or enum membership, and reports each mismatch as a formatted message
 * through EventManager.TraceError. The Check methods report a mismatch by returning false rather
 * than throwing, so the caller decides whether to go on. Fail and UnexpectedEnum only trace and
 * return nothing. No state is kept between calls, so the methods can be used in any order.
 */
using System;

namespace TORSATRA.Framework.SDK
{
    internal static class ArgumentValidation
    {
        /// <summary>
        /// Types are compared for exact identity, so an argument of a derived type or of an
        /// interface implementation fails the check and is traced.
        /// </summary>
        internal static bool CheckType(Type expectedType, Type argumentType, string argumentName)
        {
            // The result starts valid and only the mismatch branch clears it; every Check method
            // below follows this pattern.
            bool isValid = true;

            if (expectedType != argumentType)
            {
                string reportMessage = 
                    string.Format("The argument {0} is of type {1} but was expected to be of type {2}.",
                                  argumentName,
                                  argumentType.ToString(),
                                  expectedType.ToString());
                
                // Tracing is the only side effect: the argument is left unchanged and execution
                // continues in the caller.
                EventManager.TraceError(reportMessage);

                isValid = false;
            }

            return isValid;
        }

        internal static bool CheckValue(int expectedValue, int argumentValue, string argumentName)
        {
            bool isValid = true;

            if (expectedValue != argumentValue)
            {
                string reportMessage = 
                    string.Format("The argument {0} has a value of {1} but was expected to have a value of {2}.",
                                  argumentName,
                                  argumentValue.ToString(),
                                  expectedValue.ToString());
                
                EventManager.TraceError(reportMessage);

                isValid = false;
            }

            return isValid;
        }

        /// <summary>
        /// Compares with exact equality and no tolerance, so two values that differ only in their
        /// last bits are reported as a mismatch.
        /// </summary>
        internal static bool CheckValue(double expectedValue, double argumentValue, string argumentName)
        {
            bool isValid = true;

            if (expectedValue != argumentValue)
            {
                string reportMessage =
                    string.Format("The argument {0} has a value of {1} but was expected to have a value of {2}.",
                                  argumentName,
                                  argumentValue.ToString(),
                                  expectedValue.ToString());

                EventManager.TraceError(reportMessage);

                isValid = false;
            }

            return isValid;
        }

        internal static bool CheckValue(bool expectedValue, bool argumentValue, string argumentName)
        {
            bool isValid = true;

            if (expectedValue != argumentValue)
            {
                string reportMessage =
                    string.Format("The argument {0} has a value of {1} but was expected to have a value of {2}.",
                                  argumentName,
                                  argumentValue.ToString(),
                                  expectedValue.ToString());

                EventManager.TraceError(reportMessage);

                isValid = false;
            }

            return isValid;
        }

        internal static bool CheckRange(
            int expectedLowValue, 
            int expectedHighValue, 
            int argumentValue, 
            string argumentName)
        {
            bool isValid = true;

            // Both bounds are inclusive: with a low of 1 and a high of 7, a value of 7 passes,
            // while 0 or 8 is traced.
            if (argumentValue < expectedLowValue || argumentValue > expectedHighValue)
            {
                string reportMessage = 
                    string.Format("The argument {0} has a value of {1} but was expected to be between {2} and {3}.",
                                  argumentName,
                                  argumentValue.ToString(),
                                  expectedLowValue.ToString(),
                                  expectedHighValue.ToString());
                
                EventManager.TraceError(reportMessage);
                
                isValid = false;
            }

            return isValid;
        }

        internal static bool CheckNull(object argument, string argumentName)
        {
            bool isValid = true;

            if (argument == null)
            {
                string reportMessage = 
                    string.Format("The argument {0} is null and should not have been.",
                    argumentName);

                EventManager.TraceError(reportMessage);

                isValid = false;
            }

            return isValid;
        }

        internal static bool CheckNonZero(int argument, string argumentName)
        {
            bool isValid = true;

            if (argument == 0)
            {
                string reportMessage = 
                    string.Format("The argument {0} has a value of zero (0) and should not have.",
                    argumentName);

                EventManager.TraceError(reportMessage);

                isValid = false;
            }

            return isValid;
        }

        internal static bool CheckNonEmpty(string argument, string argumentName)
        {
            bool isValid = true;

            // Only the empty string fails here. Null compares unequal to string.Empty and passes,
            // so a caller that must also reject null calls CheckNull as well.
            if (argument == string.Empty)
            {
                string reportMessage = 
                    string.Format("The argument {0} has a value of empty string and should not have.",
                    argumentName);

                EventManager.TraceError(reportMessage);

                isValid = false;
            }

            return isValid;
        }

        internal static void Fail(string message, params object[] args)
        {
            // The caller's message becomes part of the format string, so its {0}-style
            // placeholders take values from args, and any literal brace in it must be doubled.
            message = string.Format(
                "An internal logic error occurred--this should not have happened.  \n\n" + message, 
                args);

            EventManager.TraceError(message);

        }

        /// <summary>
        /// Traces unconditionally and returns nothing, so the caller chooses how to carry on after
        /// an unmatched enum value.
        /// </summary>
        internal static void UnexpectedEnum(Type enumType, object value)
        {
            string reportMessage = 
                string.Format("Unexpected value {0} encountered for enum {1}.", 
                value.ToString(), 
                enumType.ToString());

            EventManager.TraceError(reportMessage);

        }

        internal static bool CheckEnum(Type enumType, object value)
        {
            bool validEnum = true;

            // Enum.IsDefined accepts only named values, so a combination of flags with no name of
            // its own fails. It throws if value is neither of the enum type nor of its underlying
            // type.
            if (!Enum.IsDefined(enumType, value))
            {
                string reportMessage = 
                    string.Format("The value {0} is not defined in the enum {1}.",
                    value.ToString(), 
                    enumType.ToString());

                EventManager.TraceError(reportMessage);

                validEnum = false;
            }

            return validEnum;
        }
    }
}
