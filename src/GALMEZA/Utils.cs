namespace GALMEZA
{
    #region

    using System;
    using System.Security.Cryptography;
    using System.Text;
    using System.Text.RegularExpressions;
    using UnityEngine;

    #endregion

    /// <summary>
    ///     Some helper functions.
    /// </summary>
    public static class Utils
    {
        private static RijndaelManaged _aes;

        /// <summary>
        ///     Converted CRYPT_KEY.
        /// </summary>
        private static byte[] _cryptKey;

        /// <summary>
        ///     Converted INITIALIZATION_VECTOR.
        /// </summary>
        private static string _initializationVector;

        private const string CRYPT_KEY = "REPLACE_WITH_KEY";

        private const string INITIALIZATION_VECTOR = "REPLACE_WITH_IV_";

        /// <summary>
        ///     Removes bracketed parts from text fields.
        /// </summary>
        /// <param name="txt">The input string.</param>
        /// <returns>Returns input string without (BLAH).</returns>
        public static string RemoveBracketsInText(this string txt)
        {
            return Regex.Replace(txt, @"\(.*?\)", string.Empty).TrimEnd(' ');
        }

        /// <summary>
        ///     Removes bracketed parts from the name of the game object.
        /// </summary>
        /// <param name="go">The game object.</param>
        public static void RemoveBracketsFromName(GameObject go)
        {
            go.name = RemoveBracketsInText(go.name);
        }

        /// <summary>
        ///     Encrypts a clear command.
        /// </summary>
        /// <param name="command">The clear command.</param>
        /// <returns>Returns the encrypted command, ending with '\n'.</returns>
        public static byte[] EncryptCommand(this byte[] command)
        {
            if (_aes != null)
            {
                return ValidatedEncryptCommand(command);
            }

            CreateAes();
            return ValidatedEncryptCommand(command);
        }

        private static void CreateAes()
        {
            _cryptKey = Encoding.UTF8.GetBytes(CRYPT_KEY);
            _initializationVector = INITIALIZATION_VECTOR;
            if (_cryptKey.Length > 0)
            {
                _aes = new RijndaelManaged();
                _aes.BlockSize = 128;
                _aes.KeySize = 256;
                _aes.Mode = CipherMode.CBC;
                _aes.Padding = PaddingMode.PKCS7;
                _aes.Key = _cryptKey;
                _aes.IV = Encoding.UTF8.GetBytes(_initializationVector);
            }
        }

        /// <param name="command">The clear command.</param>
        /// <returns>Returns the encrypted command.</returns>
        private static byte[] ValidatedEncryptCommand(byte[] command)
        {
            ICryptoTransform encryptor = _aes.CreateEncryptor();
            byte[] res = encryptor.TransformFinalBlock(command, 0, command.Length);
            string resString = Convert.ToBase64String(res);

            resString += '\n';
            return Encoding.UTF8.GetBytes(resString);
        }

        /// <param name="encryptedBytes">The encrypted bytes.</param>
        /// <returns>Returns the decrypted bytes.</returns>
        public static byte[] DecryptCommandBytes(byte[] encryptedBytes)
        {
            if (_aes != null)
            {
                return ValidatedDecryptCommandBytes(encryptedBytes);
            }

            CreateAes();
            return ValidatedDecryptCommandBytes(encryptedBytes);
        }

        /// <param name="encryptedBytes">The encrypted bytes.</param>
        /// <returns>Returns the decrypted bytes.</returns>
        private static byte[] ValidatedDecryptCommandBytes(byte[] encryptedBytes)
        {
            string b64string = Encoding.UTF8.GetString(encryptedBytes);
            byte[] res1 = Convert.FromBase64String(b64string);
            ICryptoTransform decryptor = _aes.CreateDecryptor();
            byte[] res2 = decryptor.TransformFinalBlock(res1, 0, res1.Length);
            return res2;
        }

        /// <summary>
        ///     Writes the log with a time stamp.
        /// </summary>
        /// <param name="str">The log.</param>
        public static void WriteLog(string str)
        {
            var timeStamp = DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss ");
            Debug.Log("###### " + timeStamp + str);
        }

        /// <summary>
        ///     Parses an enum value from its name.
        /// </summary>
        /// <typeparam name="T">Undefined Enum.</typeparam>
        /// <param name="s">Name of the enum field.</param>
        /// <returns>Returns the enum value.</returns>
        public static T GetEnum<T>(string s)
        {
            if (!typeof(T).IsEnum)
            {
                throw new ArgumentException("class not enumerable");
            }

            return (T)Enum.Parse(typeof(T), s);
        }
    }
}
