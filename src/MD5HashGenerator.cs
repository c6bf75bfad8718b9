using System;
using System.Text;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace DRARERIA
{
    /// <summary>
    /// Builds an uppercase hex MD5 of an object's binary serialization. Objects that serialize to
    /// the same bytes get the same key.
    /// </summary>
    public class MD5HashGenerator
    {
        private static readonly object locker = new object();

        public static string GenerateKey(object sourceObject)
        {
            // Calling method did not provide an object
            if (sourceObject == null)
            {
                throw new ArgumentNullException("Null as parameter is not allowed");
            }

            string hashString;

            // For a non-serializable object, ObjectToByteArray returns null. ComputeHash then
            // turns that into a null key instead of throwing.
            try
            {
                // Make sure sourceObject fullfills all conditions
                hashString = ComputeHash(ObjectToByteArray(sourceObject));
            }
            catch (System.Reflection.AmbiguousMatchException aex)
            {
                // Throw exception if provided object is not serializable
                throw new ApplicationException("Could not definitly decide if object is serializable.", aex);
            }

            return hashString;
        }

        // Method uses for computing the Hash
        private static string ComputeHash(byte[] objectAsBytes)
        {
            // instance of md5 object
            using MD5 md5 = new MD5CryptoServiceProvider();
            try
            {
                // Compute the Hash, returns an array of Bytes
                byte[] result = md5.ComputeHash(objectAsBytes);

                // Build the final String by converting each byte into hex and appending it
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < result.Length; i++)
                {
                    // "X2" writes each byte as two uppercase hex digits, so 10 becomes "0A" and
                    // the 16-byte digest yields 32 characters.
                    sb.Append(result[i].ToString("X2"));
                }

                // return computed string hash
                return sb.ToString();
            }
            catch (ArgumentNullException)
            {
                //If something occured during serialization, this method is called with a null argument. 
                Console.WriteLine("Hash has not been generated.");
                return null;
            }
        }

        // method uses to convert Object parameter into a Byte Array, using binary serialization.
        private static byte[] ObjectToByteArray(object objectToSerialize)
        {
            MemoryStream fs = new MemoryStream();
            BinaryFormatter formatter = new BinaryFormatter();

            try
            {
                // One static lock makes serialization calls run one at a time across threads. The
                // stream and the formatter are still created per call.
                lock (locker)
                {
                    formatter.Serialize(fs, objectToSerialize);
                }

                return fs.ToArray();
            }
            catch (System.Runtime.Serialization.SerializationException sx)
            {
                Console.WriteLine("Error occured during serialization. Message: " + sx.Message);
                return null;
            }
            finally
            {
                // ToArray has already copied the bytes before the stream is closed here.
                fs.Close();
            }
        }
    }

}
