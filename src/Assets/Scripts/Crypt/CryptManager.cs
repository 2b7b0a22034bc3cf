/*
 * Encrypts strings with AES under a key taken from a serialized text field, and decrypts what it
 * produced. EncryptString makes a fresh IV on each call, writes it in front of the ciphertext and
 * Base64-encodes the whole. DecryptString splits the first 16 bytes back off as the IV. Both use
 * the Aes defaults of CBC mode with PKCS7 padding, so the layout and the key must match on both
 * sides.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

    public class CryptManager : MonoBehaviour
    {
        /// <summary>
        /// Its UTF-8 bytes are used as the AES key unchanged, so it must encode to 16, 24 or 32
        /// bytes or assigning Key throws; for example, 32 ASCII characters give a 256-bit key.
        /// </summary>
        [SerializeField] private string unityKey;
        void Start()
        {

        }
        void Update()
        {

        }

        public string EncryptString(string plainText)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes(unityKey);
                aes.GenerateIV();
                ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);
                using (MemoryStream ms = new MemoryStream())
                {
                    // The IV is written before the CryptoStream is attached, so it stays an
                    // unencrypted 16-byte prefix.
                    ms.Write(aes.IV, 0, aes.IV.Length);
                    using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                    {
                        using (StreamWriter sw = new StreamWriter(cs))
                        {
                            sw.Write(plainText);
                        }
                    }
                    // The array is read only after the writer and CryptoStream are disposed, which
                    // writes the final padded block; a 5-character ASCII text gives 16 IV bytes
                    // plus one 16-byte block, which is 44 Base64 characters.
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        public string DecryptString(string cipherText)
        {
            try
            {

                using (Aes aes = Aes.Create())
                {
                    aes.Key = Encoding.UTF8.GetBytes(unityKey);
                    byte[] fullCipher = Convert.FromBase64String(cipherText);
                    if (fullCipher.Length < 16)
                    {
                        Debug.LogError("Message chiffré trop court");
                        return "";
                    }
                    byte[] iv = new byte[16];
                    Array.Copy(fullCipher, 0, iv, 0, iv.Length);
                    byte[] cipherBytes = new byte[fullCipher.Length - iv.Length];
                    Array.Copy(fullCipher, iv.Length, cipherBytes, 0, cipherBytes.Length);

                    aes.IV = iv;
                    ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);
                    using (MemoryStream ms = new MemoryStream(cipherBytes))
                    {
                        using (CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                        {
                            using (StreamReader sr = new StreamReader(cs))
                            {
                                return sr.ReadToEnd();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Erreur lors du déchiffrement : " + ex.Message);
                return "";
            }
        }
    }
