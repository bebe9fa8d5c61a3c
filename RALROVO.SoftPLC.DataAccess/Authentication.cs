/*
 * Implements a challenge–response login. One side sends a random challenge from GenerateChallenge,
 * and each side hashes the same name, password and challenge with GenerateResponse. CheckChallenge
 * then compares the received hash with the one computed locally.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace RALROVO.SoftPLC.DataAccess
{
    public abstract class Authentication
    {
        //This count of bytes is directly related to SHA1
        private static Int32 HASH_LEN_BYTES = 20; 

        public static byte[] GenerateChallenge()
        {
            var challenge = new Byte[HASH_LEN_BYTES];
            // The challenge bytes come from the platform's cryptographic random generator, which
            // is disposed right after filling them.
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(challenge);
            }
            return challenge;
        }
        public static byte[] GenerateResponse(string name, string password, byte[] challenge, AuthenticationType authentication_type)
        {
            {
                using (SHA1CryptoServiceProvider sha = new SHA1CryptoServiceProvider())
                {
                    // Encoding.GetBytes throws ArgumentNullException for a null name or password.
                    var name_bytes = System.Text.Encoding.UTF8.GetBytes(name);
                    var password_bytes = System.Text.Encoding.UTF8.GetBytes(password);
                     // The hash input is the UTF-8 name, then the password, then the challenge.
                     // For name "ab", password "cd" and a 20-byte challenge the buffer is 24
                     // bytes.
                     var combined = new byte[name_bytes.Length + password_bytes.Length + challenge.Length];
                    name_bytes.CopyTo(combined, 0);
                    password_bytes.CopyTo(combined, name_bytes.Length);
                    challenge.CopyTo(combined, name_bytes.Length + password_bytes.Length);
                    return sha.ComputeHash(combined);
                }
            }
        }
        public static bool CheckChallenge(byte[] response, byte[] correct_response)
        {
            // A null array is reported as a failed check rather than an exception.
            if ((response == null) || (correct_response == null))
            {
                return false;
            }
            if ((response.Length != HASH_LEN_BYTES) || (correct_response.Length != HASH_LEN_BYTES))
            {
                return false;
            }

            // Returns false at the first differing byte, so true means every one of the 20 bytes
            // matched.
            for (var i = 0; i < HASH_LEN_BYTES; i++)
            {
                if (response[i] != correct_response[i])
                {
                    return false;
                }
            }
            return true;
        }

        protected Authentication()
        {
        }
    }
}
