using System;
using System.Text;
using System.IO;

namespace Pelmemex.VelnoRia.Common
{
    /// <summary>
    /// Turns characters into numbers with modular exponentiation and back again. The files written
    /// by WriteEncodedFile can only be read back by the matching Decode, so each exponent and
    /// modulus pair must be changed together or not at all.
    /// </summary>
    public class Cipher
    {
        /************************************************************* 
         *      Modular Exponentiation Algorithm to encode and decode
         *                      VelnoRia scheme
         *
         */

        public static class Scheme2
        {
            /// <summary>
            /// Raises the character code to the 347th power modulo 29143, one multiply at a time so
            /// the value stays small.
            /// </summary>
            public static UInt16 Encode(char ch)
            {
                UInt32 tmp = 1;
                UInt32 c = (UInt32)347;

                for (UInt32 i = 0; i < c; ++i)
                {
                    // tmp is always below 29143 and a char is at most 65535, so the product stays
                    // under about 1.91e9 and fits in UInt32.
                    tmp = (UInt32)ch * tmp;
                    tmp %= 29143;

                }
                tmp %= 29143;

                return (UInt16)tmp;
            }

            /// <summary>
            /// Raises the value to the 83rd power modulo 29143. The result is always below 29143.
            /// </summary>
            public static Char Decode(UInt16 ch)
            {
                UInt32 tmp = 1;
                UInt32 c = (UInt32)83;
                for (UInt32 i = 0; i < c; ++i)
                {
                    tmp = (UInt32)ch * tmp;
                    tmp %= 29143;
                }
                tmp %= 29143;

                return (Char)tmp;
            }

        }// End of  VelnoRia Scheme class

        /*    END     VelnoRia Scheme    
         * 
         *************************************************************/

        /************************************************************* 
         *      Modular Exponentiation Algorithm to encode and decode
         *                      DNA_XP Topaz Scheme
         *
         */

        public class Scheme1
        {
            /// <summary>
            /// Raises the character code to the 497th power modulo 110549, so the result can need
            /// more than 16 bits.
            /// </summary>
            public static UInt32 Encode(char ch)
            {
                UInt64 tmp = 1;
                UInt64 c = (UInt64)497;
                for (UInt64 i = 0; i < c; ++i)
                {
                    // The product can reach about 110549 * 65535, roughly 7.2e9. That is more than
                    // UInt32 holds, so the arithmetic uses UInt64.
                    tmp = (UInt64)ch * tmp;
                    tmp %= 110549;
                }
                tmp %= 110549;

                return (UInt32)tmp;
            }

            /// <summary>
            /// Raises the value to the 221st power modulo 110549. This is the partner of
            /// Scheme1.Encode.
            /// </summary>
            public static Char Decode(UInt32 ch)
            {
                UInt64 tmp = 1;
                UInt64 c = (UInt64)221;
                for (UInt64 i = 0; i < c; ++i)
                {
                    tmp = (UInt64)ch * tmp;
                    tmp %= 110549;
                }
                tmp %= 110549;

                return (Char)tmp;
            }

        }// End of  DNA_XP Scheme class

        /*    END     Topaz Scheme    
         * 
         *************************************************************/
        /// <summary>
        /// Encoding Scheme 
        /// </summary>
        public enum Scheme
        {
            TopazScheme,    //Encoded string using method Scheme1
            VelnoriaScheme,  //Encoded string using method Scheme2
            AES,
            DES
        };


        /// <summary>
        /// Encode string using the method Scheme2
        /// The encoded string is in ushort array
        /// </summary>
        /// <param name="input">Intput string</param>
        /// <param name="output">Output string in array of ushort</param>
        public static void EncodeString(string input, ref UInt16[] output)
        {
            // One encoded value per UTF-16 char, so the output length equals input.Length.
            output = new UInt16[input.Length];

            for (int i = 0; i < input.Length; ++i)
            {
                output[i] = Cipher.Scheme2.Encode(input[i]);
            }
        }

        /// <summary>
        /// Decode from array of ushort to string
        /// </summary>
        /// <param name="input"> Intput is in array of ushort</param>
        /// <param name="output">Retun decoded string</param>
        public static void DecodeString(UInt16[] input, ref string output)
        {
            // Appends to whatever output already holds rather than replacing it. A null output
            // starts out as empty.
            for (int i = 0; i < input.Length; ++i)
            {
                output += Cipher.Scheme2.Decode((UInt16)input[i]);
            }

        }


        /// <summary>
        /// Encode string using the method Scheme1
        /// The encoded string is in uint array
        /// </summary>
        /// <param name="input">Intput string</param>
        /// <param name="output">Output string in array of uint</param>
        public static void EncodeString(string input, ref UInt32[] output)
        {
            output = new UInt32[input.Length];

            for (int i = 0; i < input.Length; ++i)
            {
                output[i] = Cipher.Scheme1.Encode(input[i]);
            }
        }

        /// <summary>
        /// Decode from array of uint to string
        /// </summary>
        /// <param name="input"> Intput is in array of uint</param>
        /// <param name="output">Retun decoded string</param>
        public static void DecodeString(UInt32[] input, ref string output)
        {
            for (int i = 0; i < input.Length; ++i)
            {
                output += Cipher.Scheme1.Decode(input[i]);
            }

        }


        /// <summary>
        /// Encoded the input string to a binary filename given
        /// </summary>
        /// <param name="input">String to be encoded</param>
        /// <param name="outputFilePath"> encoded binary output filename</param>
        /// <param name="scheme">Encoding Scheme</param>
        public static void WriteEncodedFile(string input, string outputFilePath, Scheme scheme)
        {
            // FileMode.Create overwrites an existing file. The file holds only the encoded values,
            // with no header giving the scheme, so the reader must be told which scheme was used.
            FileStream fs = new FileStream(outputFilePath, FileMode.Create);
            BinaryWriter bw = new BinaryWriter(fs);


            for (int i = 0; i < input.Length; ++i)
            {
                char ch = input[i];
                // BinaryWriter writes little-endian values: 2 bytes per char for VelnoriaScheme and
                // 4 for TopazScheme. For example, "AB" becomes 4 or 8 bytes.
                if (scheme == Scheme.VelnoriaScheme)
                {
                    UInt16 c = Scheme2.Encode(ch);
                    bw.Write(c);
                }
                else if (scheme == Scheme.TopazScheme)
                {
                    UInt32 c = Scheme1.Encode(ch);
                    bw.Write(c);
                }
            }
            // Closing the writer also closes fs.
            bw.Close();
            fs.Close();
        }


        /// <summary>
        /// Decoded the encoded binary file to a string
        /// </summary>
        /// <param name="filepath">Encode binary filename</param>
        /// <param name="scheme">Encoding Scheme</param>
        /// <returns>Return the decoded string</returns>
        public static string ReadEncodedFile(string filepath, Scheme scheme)
        {

            FileStream fs = new FileStream(filepath, FileMode.Open, FileAccess.Read);

            string str = ReadEncodedFile(fs, scheme);

            fs.Close();

            return str;
        }

        /// <summary>
        /// Decoding a File stream from current position
        /// </summary>
        /// <param name="fs"></param>
        /// <param name="scheme"></param>
        /// <returns>Return decoding string</returns>
        public static string ReadEncodedFile(FileStream fs, Scheme scheme)
        {
            // Reading starts at the current position of fs. Closing this reader at the end also
            // closes fs, so the caller cannot use the stream afterwards.
            BinaryReader br = new BinaryReader(fs);

            string data = "";
            string tmp = "";
            bool eof = true;
            while (eof)
            {
                // Reads in batches of 256 values. The exits are an unknown scheme and the end-of-stream exception, so
                // a trailing byte count that does not fill a whole value is dropped.
                for (int i = 0; i < 256; ++i)
                {
                    if (scheme == Scheme.VelnoriaScheme)
                    {
                        try
                        {
                            UInt16 c = br.ReadUInt16();
                            char ch = Scheme2.Decode((UInt16)c);
                            data += ch;
                        }
                        catch (System.IO.EndOfStreamException)
                        {
                            // Despite its name, eof is true while there is still data to read.
                            eof = false;
                            break;
                        }
                    }
                    else if (scheme == Scheme.TopazScheme)
                    {
                        try 
                        {
                            UInt32 c = br.ReadUInt32();
                            char ch = Scheme1.Decode((UInt32)c);
                            data += ch;
                        }
                        catch (System.IO.EndOfStreamException)
                        {
                            eof = false;
                            break;
                        }
  
                    }
                    else
                    {
                        // No decoder for this scheme: nothing is read.
                        eof = false;
                        break;
                    }
                }

                tmp += data;
                data = "";

            }

            br.Close();

            return tmp;
        }
    }
}
