/*
 * Wraps one RSA key held in RsaCps and maps every provider failure to an RsaException carrying a
 * fixed code (901 to 905) plus the original message. The key comes either from a fresh provider or
 * from an XML string. Encrypt, decrypt and export all act on that same key, and a later
 * LoadRsaParameters call replaces it.
 */
using System;
using System.Security.Cryptography;
using PelviLix.Exception;

namespace PelviLix.Encryption
{
    public class GgEncryption
    {
        /// <summary>
        /// Replaced only by the two key-setup methods; a loaded public-only key still encrypts and
        /// exports public XML but cannot decrypt.
        /// </summary>
        internal RSACryptoServiceProvider RsaCps;

        #region Constructor

        public GgEncryption(string rsaParameters)
        {
            LoadRsaParameters(rsaParameters);
        }

        public GgEncryption()
        {
            GenerateRsaParameters();
        }
        #endregion
        
        #region Methods

        internal void GenerateRsaParameters()
        {
            try
            {
                // A new provider creates its own key pair, so each parameterless instance gets a
                // different key.
                RsaCps = new RSACryptoServiceProvider();
            }
            catch(System.Exception ex)
            {
                throw new RsaException("901", ex.Message);
            }
        }

        public void LoadRsaParameters(string rsaParameters)
        {
            RSACryptoServiceProvider rsaServiceProvider = null;
            try
            {
                rsaServiceProvider = new RSACryptoServiceProvider();
                rsaServiceProvider.FromXmlString(rsaParameters);
                // The old provider is disposed only after the import succeeds, so a bad XML string
                // leaves the current key usable.
                RsaCps?.Dispose();
                RsaCps = rsaServiceProvider;
            }
            catch (System.Exception ex)
            {
                // Frees the half-built provider before rethrowing as code 902.
                rsaServiceProvider?.Dispose();
                throw new RsaException("902", ex.Message);
            }
        }
        
        /// <summary>
        /// RSA Encryption method
        /// </summary>
        /// <param name="plainPayLoad"></param>
        /// <returns></returns>
        public byte[] RsaEncrypt(byte[] plainPayLoad)
        {
            try
            {
                // Passing false selects PKCS#1 v1.5 padding instead of OAEP.
                return RsaCps.Encrypt(plainPayLoad, false);
            }
            catch (System.Exception ex)
            {
                throw new RsaException("903", ex.Message);
            }
        }

        /// <summary>
        /// RSA Decryption Method
        /// </summary>
        /// <param name="encryptedPayload"></param>
        /// <returns></returns>
        public byte[] RsaDecrypt(byte[] encryptedPayload)
        {
            try
            {
                // The padding flag must match the one used to encrypt.
                return RsaCps.Decrypt(encryptedPayload, false);
            }
            catch (System.Exception ex)
            {
                throw new RsaException("904", ex.Message);
            }
        }

        /// <summary>
        /// Get the current Parameters
        /// By default it returns the public parameters
        /// If exportPrivateKey is true then private parameters are also returned
        /// </summary>
        /// <param name="exportPrivateKey"></param>
        /// <returns></returns>
        public string GetRsaParameters(bool exportPrivateKey = false)
        {
            try
            {
                // Asking for private parameters from a public-only key throws, which surfaces as
                // code 905.
                return RsaCps.ToXmlString(exportPrivateKey);
            }
            catch (System.Exception ex)
            {
                throw new RsaException("905", ex.Message);
            }
        }
        #endregion
    }
}
