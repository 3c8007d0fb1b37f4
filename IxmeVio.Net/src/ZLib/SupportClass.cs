using System;
using System.IO;
using System.Text;

namespace IxmeVio.Net.ZLib
{
    [System.Runtime.InteropServices.ComVisible(false)]
public class SupportClass
	{
        /*******************************/
        /// <summary>
		/// This method returns the literal value received
		/// </summary>
		/// <param name="literal"></param>
		/// <returns></returns>
		public static long Identity(long literal)
		{
			return literal;
		}

		/// <summary>
		/// This method returns the literal value received
		/// </summary>
		/// <param name="literal"></param>
		/// <returns></returns>
		public static ulong Identity(ulong literal)
		{
			return literal;
		}

		/// <summary>
		/// This method returns the literal value received
		/// </summary>
		/// <param name="literal"></param>
		/// <returns></returns>
		public static float Identity(float literal)
		{
			return literal;
		}

		/// <summary>
		///  This method returns the literal value received
		/// </summary>
		/// <param name="literal"></param>
		/// <returns></returns>
		public static double Identity(double literal)
		{
			return literal;
		}

        /*******************************/
        ///<summary>
        ///Performs an unsigned bitwise right shift with the specified number
        ///</summary>
        ///<param name="number">Number to operate on</param>
        ///<param name="bits">Ammount of bits to shift</param>
        ///<returns>The resulting number from the shift operation</returns>
        public static int URShift(int number, int bits)
        {
            // For a negative number, the arithmetic shift drags copies of the sign bit in from the
            // left; adding 2 << ~bits puts back the value of the bit pattern as if zeros had been
            // shifted in. For bits = 4, ~bits is -5, which C# masks to 27, so 2 << 27 = 2^28.
            if (number >= 0)
                return number >> bits;
            else
                return (number >> bits) + (2 << ~bits);
        }

        ///<summary>
        ///Performs an unsigned bitwise right shift with the specified number
        ///</summary>
        ///<param name="number">Number to operate on</param>
        ///<param name="bits">Ammount of bits to shift</param>
        ///<returns>The resulting number from the shift operation</returns>
        public static int URShift(int number, long bits)
        {
            // Only the low bits of the count matter, since C# masks an int shift count to 0 to 31.
            return URShift(number, (int)bits);
        }

        ///<summary>
        ///Performs an unsigned bitwise right shift with the specified number
        ///</summary>
        ///<param name="number">Number to operate on</param>
        ///<param name="bits">Ammount of bits to shift</param>
        ///<returns>The resulting number from the shift operation</returns>
        public static long URShift(long number, int bits)
        {
            // Same correction for 64 bits; for bits = 4, ~bits is masked to 59, so 2L << 59 =
            // 2^60.
            if (number >= 0)
                return number >> bits;
            else
                return (number >> bits) + (2L << ~bits);
        }

        ///<summary>
        ///Performs an unsigned bitwise right shift with the specified number
        ///</summary>
        ///<param name="number">Number to operate on</param>
        ///<param name="bits">Ammount of bits to shift</param>
        ///<returns>The resulting number from the shift operation</returns>
        public static long URShift(long number, long bits)
        {
            // The long count is truncated to int, and C# then masks it to 0 to 63.
            return URShift(number, (int)bits);
        }

		/*******************************/
		/// <summary>
		/// Reads a number of characters from the received input stream into
		/// the given character array. It returns the actual number of characters
		/// read or -1 if the end of the stream is reached.
		/// </summary>
		/// <param name="sourceStream">Input stream to be read.</param>
		/// <param name="target">Characters buffer or array to store the chars read.</param>
		/// <returns>Returns an int with the actual number characters read.</returns>
		public static int ReadInput(System.IO.Stream sourceStream, byte[] target, int start, int count)
		{
			if (target.Length == 0)
				return 0;
			
			// The scratch buffer has the same length as target, so start + count must fit within
			// target.Length or Read throws.
			byte[] receiver = new byte[target.Length];
			int bytesRead = sourceStream.Read(receiver, start, count);
			
			// Returns -1 if we are at the end of the stream.
			if (bytesRead == 0)
				return -1;
			
			// Only the bytes just read are copied, at the same offsets, so target outside start to
			// start + bytesRead keeps its contents.
			for (int i = start; i < start + bytesRead; i++)
				target[i] = (byte)receiver[i];
			
			return bytesRead;
		}
		
		/// <summary>
		/// Reads a number of characters from the received text reader into
		/// the given byte array.
		/// </summary>
		/// <param name="sourceTextReader"></param>
		/// <param name="target"></param>
		/// <param name="start"></param>
		/// <param name="count"></param>
		/// <returns></returns>
		public static int ReadInput(System.IO.TextReader sourceTextReader, byte[] target, int start, int count)
		{
			if (target.Length == 0)
				return 0;

			char[] charArray = new char[target.Length];
			int bytesRead = sourceTextReader.Read(charArray, start, count);

			// Returns -1 if we are at the end of the stream.
			if (bytesRead == 0)
				return -1;

			// Each char is truncated to its low 8 bits, so characters above 255 lose data.
			for (int index=start; index < start+bytesRead; index++)
				target[index] = (byte)charArray[index];

			return bytesRead;
		}

        /*******************************/
        /// <summary>
        /// Converts a string to an array of bytes
        /// </summary>
        /// <param name="sourceString">The string to be converted</param>
        /// <returns>The new array of bytes</returns>
        public static byte[] ToByteArray(System.String sourceString)
        {
            // Text becomes UTF-8 bytes, so non-ASCII characters take several bytes each.
            return System.Text.UTF8Encoding.UTF8.GetBytes(sourceString);
        }

        /*******************************/
        /// <summary>
        /// Converts a array of bytes into an array of characters
        /// </summary>
        /// <param name="byteArray">The array to process</param>
        /// <returns>The array of characters</returns>
        public static char[] ToCharArray(byte[] byteArray)
        {
            return System.Text.UTF8Encoding.UTF8.GetChars(byteArray);
        }
	}
}
