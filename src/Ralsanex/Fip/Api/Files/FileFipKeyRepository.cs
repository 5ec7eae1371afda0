using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Ralsanex.Fip.Api.FipKey.Models;

namespace Ralsanex.Fip.Api.Files
{
    /// <summary>
    /// Reads FIP key files (.mkey): an XML document
    /// <c>&lt;FipKey&gt;&lt;Key SerialNumber="..."&gt;&lt;Operation Name="..." Operation="add|remove"/&gt;&lt;/Key&gt;...&lt;Signature&gt;base64&lt;/Signature&gt;&lt;/FipKey&gt;</c>,
    /// whose signature (RSA, SHA-256, over the keys as written) must verify with the maker's public key.
    /// </summary>
    public class FileFipKeyRepository
    {
        /// <summary>
        /// The maker's public key (RSA, XML form). It is not part of this program's sources, so no key file verifies.
        /// </summary>
        private const string MakerPublicKeyXml = null;

        /// <summary>
        /// Throws when the file cannot be opened. The stream is closed after reading.
        /// </summary>
        public CMaxFipKeyData OpenFromAbsolutePath(string filePath)
        {
            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                return Read(stream);
            }
        }

        /// <summary>
        /// Reads a key file; null when it is not one.
        /// </summary>
        public CMaxFipKeyData Read(Stream stream)
        {
            XDocument document;
            try
            {
                document = XDocument.Load(stream);
            }
            catch (System.Xml.XmlException)
            {
                // Malformed XML is reported as "not a key file". Other exceptions propagate.
                return null;
            }

            var root = document.Root;
            if (root == null || root.Name.LocalName != "FipKey")
            {
                return null;
            }

            var data = new CMaxFipKeyData();
            foreach (var keyElement in root.Elements("Key"))
            {
                var key = new CMaxFipKey { SerialNumber = (string)keyElement.Attribute("SerialNumber") };
                key.Operations.AddRange(keyElement.Elements("Operation").Select(x => new CMaxFipKeyOperation
                {
                    Name = (string)x.Attribute("Name"),
                    Operation = (string)x.Attribute("Operation") ?? "add",
                }));
                data.Keys.Add(key);
            }

            // The signature covers the Key elements re-serialised without formatting and
            // concatenated, not the file bytes. Indentation dropped when loading does not affect
            // it.
            var signed = string.Concat(root.Elements("Key").Select(x => x.ToString(SaveOptions.DisableFormatting)));
            // Unverified when there are no keys, when a key lacks a serial number or operations,
            // or when an operation lacks a name. The signature is checked only after all these
            // pass.
            data.IsVerified = data.Keys.Count > 0
                && data.Keys.All(x => !string.IsNullOrEmpty(x.SerialNumber) && x.Operations.Count > 0 && x.Operations.All(o => !string.IsNullOrEmpty(o.Name)))
                && VerifySignature(signed, (string)root.Element("Signature"));
            return data;
        }

        private static bool VerifySignature(string signedText, string signature)
        {
            if (string.IsNullOrEmpty(MakerPublicKeyXml) || string.IsNullOrEmpty(signature))
            {
                return false;
            }

            // Malformed base64 and cryptographic failures report false rather than throw.
            try
            {
                using (var rsa = RSA.Create())
                {
                    rsa.FromXmlString(MakerPublicKeyXml);
                    return rsa.VerifyData(Encoding.UTF8.GetBytes(signedText), Convert.FromBase64String(signature), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                }
            }
            catch (FormatException)
            {
                return false;
            }
            catch (CryptographicException)
            {
                return false;
            }
        }
    }
}
