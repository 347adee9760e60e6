using System;
using System.Security.Cryptography;

namespace PhotoBooth.Base.Utils
{
    /// <summary>
    /// Password salts and hashes.
    /// </summary>
    public static class AuthUtil
    {
        private const int _saltBytes = 32;
        private const int _hashBytes = 32;
        private const int _iterations = 10000;

        /// <summary>
        /// A new random salt as Base64 text.
        /// </summary>
        public static string GenerateSalt()
        {
            var salt = new byte[_saltBytes];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(salt);
            }

            return Convert.ToBase64String(salt);
        }

        /// <summary>
        /// PBKDF2 of the password with the salt, as Base64 text; the same input gives the same hash.
        /// </summary>
        public static string ComputeHash(byte[] password, byte[] salt)
        {
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, salt, _iterations))
            {
                return Convert.ToBase64String(pbkdf2.GetBytes(_hashBytes));
            }
        }
    }
}
