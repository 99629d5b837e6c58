using System;

namespace Evvovik.Cryptography
{
    /// <summary>
    /// Decrypts encrypted logging configurations. The key of those files is not part of this
    /// build, so every call fails and the caller falls back to an empty configuration.
    /// </summary>
    internal static class RijndaelCrypt
    {
        public static string Decrypt(byte[] data)
        {
            throw new NotSupportedException("Encrypted logging configurations can't be read by this build: its key is not available.");
        }
    }
}
