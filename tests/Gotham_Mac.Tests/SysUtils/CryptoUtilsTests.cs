/*
 * Checks GetClaimFromJwt against certificates built in memory: MakeRoot makes a self-signed CA,
 * and MakeDeviceToken makes a JWT signed by a leaf certificate issued by that root, with the leaf
 * carried in x5c. The test drives HpDeviceRootCertRegister.Singleton and clears it before and
 * after, because the register is a single shared instance.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using IXVEVO.Jarvis.SysUtils;
using Microsoft.IdentityModel.Tokens;
using Xunit;

namespace Gotham_Mac.Tests.SysUtils
{
    [Collection("Program")]
    public class CryptoUtilsTests
    {
        private static X509Certificate2 MakeRoot(string name, out RSA key)
        {
            key = RSA.Create(2048);
            var request = new CertificateRequest("CN=" + name, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            // Basic constraints mark the certificate as a CA with no path length limit, so it can
            // issue the device certificate.
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            // Validity starts a day in the past, so the root is already valid when it is used.
            return request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
        }

        /// <summary>
        /// A printer's token: signed with the printer's key, whose certificate (issued by the root)
        /// travels in the x5c header.
        /// </summary>
        private static string MakeDeviceToken(X509Certificate2 root, RSA rootKey)
        {
            var deviceKey = RSA.Create(2048);
            var request = new CertificateRequest("CN=printer", deviceKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            // Create returns a certificate without a private key, and CopyWithPrivateKey attaches
            // the device key so the token can be signed; the byte array is the serial number.
            var device = request.Create(root, DateTimeOffset.Now.AddHours(-1), DateTimeOffset.Now.AddDays(30), new byte[] { 1, 2, 3, 4 }).CopyWithPrivateKey(deviceKey);
            var header = new JwtHeader(new X509SigningCredentials(device));
            // x5c holds the base64 DER of the device certificate, which the register checks
            // against its roots.
            header["x5c"] = new List<string> { Convert.ToBase64String(device.RawData) };
            var payload = new JwtPayload(new[] { new Claim("serial", "CN12345678") });
            return new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(header, payload));
        }

        [Fact]
        public void ClaimIsReadOnlyFromATokenThatChainsToARegisteredRoot()
        {
            var crypto = AppDelegate.SystemUtilities.GetCryptoUtils(AppDelegate.Logger);
            var root = MakeRoot("root", out var rootKey);
            var other = MakeRoot("other", out _);
            var jwt = MakeDeviceToken(root, rootKey);
            var register = HpDeviceRootCertRegister.Singleton;
            register.ClearCerts();
            register.ClearFailedValidateJwtList();

            // With only an unrelated root registered, validation fails: the claim is null and the
            // token is listed as failed. With validateCert false the chain is skipped and the
            // claim is still read.
            register.AddCerts(new[] { Convert.ToBase64String(other.RawData) });
            Assert.Null(crypto.GetClaimFromJwt(jwt, "serial"));
            Assert.True(register.IsFailedValidateJwt(jwt));
            Assert.Equal("CN12345678", crypto.GetClaimFromJwt(jwt, "serial", validateCert: false));

            // Adding the issuing root lets the same token pass, and a string that is not a JWT
            // gives null instead of throwing.
            register.AddCerts(new[] { Convert.ToBase64String(root.RawData) });
            Assert.Equal("CN12345678", crypto.GetClaimFromJwt(jwt, "serial"));
            Assert.Null(crypto.GetClaimFromJwt("not a token", "serial"));
            // Clears the register again so later tests start with no roots.
            register.ClearCerts();
        }
    }
}
