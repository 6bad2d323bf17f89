using System;
using System.Collections.Generic;
using System.Globalization;

namespace TORSATRA.Framework
{
    /// <summary>
    /// This class implements Base32 encoding and decoding.
    /// </summary>
    internal static class Base32
    {
        #region Valid characters

        /// <summary>
        /// This string contains all valid Base32 character - used
        /// to convert Index to a character and to determine if a character
        /// is a valid Base32 character.
        /// </summary>
        static string ValidBase32Chars = "AQZ2WSVPEGC4RFX9TDB6YHN7UJM8K5L3";

        /// <summary>
        /// Determines if the specified string is a valid Base32 character
        /// </summary>
        /// <param name="character">
        /// String to check
        /// </param>
        /// <returns>
        /// True if character valid
        /// </returns>
        public static bool IsValidChar(string character)
        {
            // Checks substring containment, so an empty string or a run of neighbouring characters
            // such as "AQ" also returns true.
            return ValidBase32Chars.Contains(character);
        } // function IsValidChar

        /// <summary>
        /// Determines if the specified string is a valid Base32 character
        /// </summary>
        /// <param name="character">
        /// Character to check
        /// </param>
        /// <returns>
        /// True if character valid
        /// </returns>
        public static bool IsValidChar(char character)
        {
            return ValidBase32Chars.Contains(character.ToString());
        } // function IsValidChar

        /// <summary>
        /// This function converts a value to a valid Base32 character
        /// from the character set above.  Values outside of the range 0-31
        /// are reduced to their lowest five bits.
        /// </summary>
        /// <param name="value">
        /// Integer value in range 0-31 inclusive.
        /// </param>
        /// <returns>
        /// One character Base32 encoded replacement for the original int.
        /// </returns>
        public static char IntegerToBase32Char(int value)
        {
            // Masking with 31 keeps the index in the 32-character table. For example, 33 gives the
            // same character as 1.
            return ValidBase32Chars[value & 31];
        } // function IntegerToBase32Char 

        #endregion

        #region Get5BitValue

        /// <summary>
        /// Reads the 5 bits starting at bitPosition, least significant bit first, and may span into
        /// the next byte. For example, bit position 5 takes bits 5 to 7 of byte 0 and bits 0 to 1
        /// of byte 1.
        /// </summary>
        private static int Get5BitValue(byte[] bytes, int bitPosition)
        {
            int value = 0;

            int bytePosition = bitPosition / 8;
            int intraBytePosition = bitPosition % 8;
            int negIntraBytePosition = 8 - intraBytePosition;

            value = bytes[bytePosition] >> intraBytePosition;
            // When the span runs past the last byte, the missing high bits read as zero.
            if (bytePosition + 1 < bytes.Length)
            {
                value = value + (bytes[bytePosition + 1] << negIntraBytePosition);
            }
            value = value & 31;

            return value;
        } // function Get5BitValue

        #endregion

        #region Base32StringToBytes

        public static byte[] Base32StringToBytes(string base32String, int maxBytes)
        {
            List<int> parts = new List<int>();
            int value;

            // Characters are packed two at a time into 10-bit values, first character low.
            // Characters outside the table give IndexOf -1 and corrupt the value.
            for (int i = 0; i < base32String.Length; i = i + 2)
            {
                value = Base32.ValidBase32Chars.IndexOf(base32String[i]);
                if (i + 1 < base32String.Length)
                {
                    value = value + (Base32.ValidBase32Chars.IndexOf(base32String[i + 1]) * 32);
                }
                parts.Add(value);
            }

            int[] values = parts.ToArray();
            int bitPosition = 0;
            List<byte> bytes = new List<byte>();
            // Each character carries 5 bits, rounded up to whole bytes. For example, 26 characters
            // give 130 bits, or 17 bytes, capped at maxBytes.
            int arrayLength = base32String.Length * 5 / 8;
            if (base32String.Length * 5 % 8 > 0)
            {
                arrayLength++;
            }
            arrayLength = Math.Min(maxBytes, arrayLength);

            // Each byte takes 8 bits from the stream of 10-bit groups, reading into the next group
            // when the bits span two.
            while (bitPosition < arrayLength * 8)
            {
                int bytePosition = bitPosition / 10;
                int intraBytePosition = bitPosition % 10;
                int negIntraBytePosition = 10 - intraBytePosition;

                byte currentByte = (byte)(values[bytePosition] >> intraBytePosition);
                if (bytePosition + 1 < values.Length)
                {
                    // A shift left of the next group supplies the high bits. The byte cast then
                    // keeps only the low 8 bits.
                    currentByte = (byte)(currentByte + (values[bytePosition + 1] << negIntraBytePosition));
                }
                currentByte = (byte)(currentByte & 255);
                bytes.Add(currentByte);

                bitPosition = bitPosition + 8;
            }

            return bytes.ToArray();
        }

        #endregion

        #region BytesToBase32String

        public static string BytesToBase32String(byte[] bytes)
        {
            string base32String = string.Empty;

            // Encodes 5 bits per character, with the last character padded with zero bits. For
            // example, 16 bytes give 26 characters.
            for (int bitPosition = 0; bitPosition < bytes.Length * 8; bitPosition = bitPosition + 5)
            {
                base32String = base32String + ValidBase32Chars[Get5BitValue(bytes, bitPosition)];                
            }

            return base32String;
        }

        #endregion

        #region GuidStringToBytes

        public static byte[] GuidStringToBytes(string GuidString)
        {
            // Dashes are removed and each hex pair becomes a byte in text order, not in
            // Guid.ToByteArray order. An odd length makes Substring throw.
            string guid = GuidString.Replace("-", string.Empty);
            List<byte> bytes = new List<byte>();
                        
            for (int i = 0; i < guid.Length; i = i + 2)
            {
                bytes.Add(byte.Parse(guid.Substring(i, 2), NumberStyles.HexNumber));
            }

            return bytes.ToArray();
        }

        #endregion
    }
}
