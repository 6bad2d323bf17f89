/*
 * Validates arguments by comparison and reports each failure as an error trace through
 * EventManager.TraceError instead of throwing. Each Check method returns true when the argument
 * passes and false when it fails, so the caller decides whether to go on; Fail and UnexpectedEnum
 * only report. Messages name the argument by the name the caller passes in.
 */
using System;

namespace TORSATRA.Framework {
	internal static class ArgumentValidation {
		public static bool CheckType(Type expectedType, Type argumentType, string argumentName) {
			bool retVal = true;
			if (expectedType != argumentType) {
				string s = String.Format("The argument {0} is of type {1} but was expected to be of type {2}.", argumentName, argumentType.ToString(), expectedType.ToString());
				EventManager.TraceError(s);
				retVal = false;
			}
			return retVal;
		}
		public static bool CheckValue(Int32 expectedValue, Int32 argumentValue, string argumentName) {
			bool retVal = true;
			if (expectedValue != argumentValue) {
				string s = String.Format("The argument {0} has a value of {1} but was expected to have a value of {2}.", argumentName, argumentValue.ToString(), expectedValue.ToString());
				EventManager.TraceError(s);
				retVal = false;
			}
			return retVal;
		}
		public static bool CheckValue(double expectedValue, double argumentValue, string argumentName) {
			bool retVal = true;
			// Exact floating-point equality: a value that differs only by rounding, such as 0.1 +
			// 0.2 against 0.3, fails.
			if (expectedValue != argumentValue) {
				string s = String.Format("The argument {0} has a value of {1} but was expected to have a value of {2}.", argumentName, argumentValue.ToString(), expectedValue.ToString());
				EventManager.TraceError(s);
				retVal = false;
			}
			return retVal;
		}
		public static bool CheckValue(bool expectedValue, bool argumentValue, string argumentName) {
			bool retVal = true;
			if (expectedValue != argumentValue) {
				string s = String.Format("The argument {0} has a value of {1} but was expected to have a value of {2}.", argumentName, argumentValue.ToString(), expectedValue.ToString());
				EventManager.TraceError(s);
				retVal = false;
			}
			return retVal;
		}
		public static bool CheckRange(Int32 expectedLowValue, Int32 expectedHighValue, Int32 argumentValue, string argumentName) {
			bool retVal = true;
			// Both bounds are inclusive: with low 1 and high 10, the values 1 and 10 pass and 0 or
			// 11 fail.
			if ((argumentValue < expectedLowValue) || (argumentValue > expectedHighValue)) {
				string s = String.Format("The argument {0} has a value of {1} but was expected to be between {2} and {3}.", argumentName, argumentValue.ToString(), expectedLowValue.ToString(), expectedHighValue.ToString());
				EventManager.TraceError(s);
				retVal = false;
			}
			return retVal;
		}
		public static bool CheckNull(object argument, string argumentName) {
			bool retVal = true;
			// Only null fails; any non-null object, including an empty string, passes.
			if (argument == null) {
				string s = String.Format("The argument {0} is null and should not have been.", argumentName);
				EventManager.TraceError(s);
				retVal = false;
			}
			return retVal;
		}
		public static bool CheckNonZero(Int32 argument, string argumentName) {
			bool retVal = true;
			if (argument == 0) {
				string s = String.Format("The argument {0} has a value of zero (0) and should not have.", argumentName);
				EventManager.TraceError(s);
				retVal = false;
			}
			return retVal;
		}
		public static bool CheckNonEmpty(string argument, string argumentName) {
			bool retVal = true;
			// Only a zero-length string fails; null and whitespace such as " " are not equal to
			// String.Empty and pass.
			if (argument == String.Empty) {
				string s = String.Format("The argument {0} has a value of empty string and should not have.", argumentName);
				EventManager.TraceError(s);
				retVal = false;
			}
			return retVal;
		}
		public static void Fail(string message, params object[] args) {
			// The header is prepended before formatting, so placeholders such as {0} in the
			// caller's message are filled from args; the header has no braces of its own to
			// disturb the format.
			message = "An internal logic error occurred--this should not have happened.  \n\n" + message;
			message = String.Format(message, args);
			EventManager.TraceError(message);
		}
		public static void UnexpectedEnum(System.Type enumType, object value) {
			// Reports only and returns nothing; value must be non-null because its ToString is
			// called.
			string s = String.Format("Unexpected value {0} encountered for enum {1}.", value.ToString(), enumType.ToString());
			EventManager.TraceError(s);
		}
		public static bool CheckEnum(System.Type enumType, object value) {
			bool retVal = true;
			// Enum.IsDefined checks against the named members, so a combination of flag values
			// that has no member of its own fails.
			if (Enum.IsDefined(enumType, value) == false) {
				string s = String.Format("The value {0} is not defined in the enum {1}.", value.ToString(), enumType.ToString());
				EventManager.TraceError(s);
				retVal = false;
			}
			return retVal;
		}
	}
}
