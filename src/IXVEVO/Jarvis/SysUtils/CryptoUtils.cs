/*
 * Reads one claim from a JWT. When validation is requested, the claim is read only after the leaf
 * certificate in the token's x5c header chains to a root in HpDeviceRootCertRegister and the
 * token's signature verifies against that leaf. Tokens that fail the chain check are recorded in
 * the register. The class also provides RSA-OAEP encryption with a public key given as bare base64
 * text, secure random bytes, base64url encoding and SHA-256 hashing.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Claims;
using System.Security.Cryptography.X509Certificates;
using System.IdentityModel.Tokens.Jwt;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json.Linq;
using System.Linq;
using IXVEVO.Jarvis.Logger;
using System.IO;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;

namespace IXVEVO.Jarvis.SysUtils
{
	public class CryptoUtils : ICryptoUtils
	{

		private readonly ILogHelper _logger;

		public CryptoUtils(ILogHelper logger)
		{
			_logger = logger;
		}

		/// <summary>
		/// Returns null on every failure path. Any exception, including a bad signature thrown by
		/// VerifySignature, is logged and swallowed. When validateCert is true and the header has
		/// no x5c entry, neither branch runs and the result is null.
		/// </summary>
		public string GetClaimFromJwt(string jwt, string claimName, bool validateCert = true) {
			_logger?.LogEnter();
			string claimVal = null;

			try {
				var decoded = new JwtSecurityToken(jwt);
				if(validateCert && decoded.Header.ContainsKey("x5c")) {
					// The first x5c entry is taken as the signing certificate in base64 DER form.
					var der = JArray.FromObject(decoded.Header["x5c"])?.FirstOrDefault()?.ToString();
					if(der == null)
						return claimVal;

					var certValidated = false;
					using (var cert = new X509Certificate2(Convert.FromBase64String(der))) {
						// With no roots registered, certValidated stays false, so no claim is
						// returned and the token is recorded as failed.
						if (HpDeviceRootCertRegister.Singleton.IsEmpty) {
							_logger?.LogInfo(LogLevel.Warning, "Warning: not validating as no registered root certs found");
						}
						else {
							foreach (var certificate in HpDeviceRootCertRegister.Singleton.GetCertificates())
							{
								if (ValidateCertificate(cert, certificate))
								{
									certValidated = true;
									break;
								}
							}
						}

						if(certValidated) {
							var claims = VerifySignature(der, jwt);
							var claim = claims?.FirstOrDefault(c => c.Type == claimName);
							if(claim != null)
								claimVal = claim.Value;

						}
						else {
							// The register keeps the leaf subject for this token, and
							// IsFailedValidateJwt can later return it; a token already recorded is
							// not added again.
							HpDeviceRootCertRegister.Singleton.AddFailedValidateJwt(jwt, cert.Subject);
						}
					}
				} else if (!validateCert) {
					claimVal = decoded.Claims?.FirstOrDefault(c => c.Type == claimName)?.Value;
				}
			}
			catch (Exception ex) {
				_logger?.LogException("", ex);
			}
			_logger?.LogExit("claimVal:" + claimVal);
			return claimVal;
		}

		/// <summary>
		/// Chain building accepts an unknown root through AllowUnknownCertificateAuthority and does
		/// no revocation check. For that reason the thumbprint match below is what ties success to
		/// this particular root.
		/// </summary>
		bool ValidateCertificate(X509Certificate2 certTarget, string derRoot, bool ignoreExpiry=false) {
			_logger?.LogEnter();

			using (var certRoot = new X509Certificate2(Convert.FromBase64String(derRoot)))
			{
				using (var chain = new X509Chain())
				{
					chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
					chain.ChainPolicy.RevocationFlag = X509RevocationFlag.ExcludeRoot;
					chain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;

					if (ignoreExpiry) {
						chain.ChainPolicy.VerificationFlags |= X509VerificationFlags.IgnoreCtlNotTimeValid | X509VerificationFlags.IgnoreNotTimeValid;
					}

					chain.ChainPolicy.VerificationTime = DateTime.Now;
					chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0);
					chain.ChainPolicy.ExtraStore.Add(certRoot);
					bool certsChained = chain.Build(certTarget);

					if (certsChained)
					{
						// Build can succeed through another root, so the chain must actually
						// contain certRoot.
						certsChained = chain.ChainElements.Cast<X509ChainElement>().Any(
							x => x.Certificate.Thumbprint == certRoot.Thumbprint);
					}
					_logger?.LogInfo(LogLevel.Debug, $"Validate postcard against {certRoot.Subject} = {certsChained}");
					_logger?.LogExit($"success:{certsChained}");

					return certsChained;
				}
			}
		}

		/// <summary>
		/// ValidateToken throws when the signature does not match the certificate's key. Lifetime,
		/// audience and issuer are not checked, and trailing newlines are trimmed first.
		/// </summary>
		IEnumerable<Claim> VerifySignature(String derKey, String jwt)
		{
			_logger?.LogEnter();

			using (var cert = new X509Certificate2(Convert.FromBase64String(derKey)))
			{
				var tokenHandler = new JwtSecurityTokenHandler();
				var principal = tokenHandler.ValidateToken(jwt.TrimEnd('\n'),
					new TokenValidationParameters
					{
						IssuerSigningKey = new X509SecurityKey(cert),
						ValidateLifetime = false,
						ValidateAudience = false,
						ValidateIssuer = false,
					}, out SecurityToken token);

				_logger?.LogInfo(LogLevel.Debug, $"Signature verified successfully for certificate {cert.Subject}");
				
				_logger?.LogExit($"claims:{principal?.Claims}");
				return principal?.Claims;
			}
		}

		public byte[] Encrypt(string pemText, byte[] data)
		{
			// When the text begins with this 32-character prefix, those 32 characters are dropped
			// before the rest is wrapped as a PEM key.
			if (pemText.StartsWith("MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8A"))
			{
				//there seems to be a weirdness with pem encoding.  It sometimes includes a header that
				//openssl wants nothing to do with
				pemText = pemText.Substring(32);
			}

			using (StringReader sr = new StringReader("-----BEGIN RSA PUBLIC KEY-----\n" + pemText + "\n-----END RSA PUBLIC KEY-----\n"))
			{
				PemReader pr = new PemReader(sr);
				// The as-cast yields null for a PEM object that is not an RSA key, and reading
				// Modulus then throws NullReferenceException.
				RsaKeyParameters publicKey = pr.ReadObject() as RsaKeyParameters;

				// Convert to .Net Core RSAParameters.
				// Export it out can be imported again using RSA.Create()
				// export the contents of publicKey in to RSAParameters object
				// and initialize the RSA provider/service
				var rsa = RSA.Create();
				// BigInteger.ToByteArray is big-endian but may add a leading zero sign byte, for
				// example 257 bytes for a 2048-bit modulus, so the modulus uses the unsigned form.
				var rsaParams = new RSAParameters()
				{
					Modulus = publicKey.Modulus.ToByteArrayUnsigned(),
					Exponent = publicKey.Exponent.ToByteArray()
				};

				rsa.ImportParameters(rsaParams);
				// With OAEP SHA-1, the data can be at most the key size minus 42 bytes, for
				// example 214 bytes for a 2048-bit key, or Encrypt throws.
				return rsa.Encrypt(data, RSAEncryptionPadding.OaepSHA1);
			}

		}

		/// <summary>
		/// A zero count or a generator failure both return an empty array, so callers must check
		/// the length.
		/// </summary>
		public byte[] GenerateSecureRandomBytes(uint numBytes)
		{
			if (numBytes == 0)
				return Array.Empty<byte>();

			try
			{
				using (var rng = new RNGCryptoServiceProvider())
				{
					var rndArry = new byte[numBytes];
					rng.GetBytes(rndArry);
					return rndArry;
				}
			}
			catch (Exception e)
			{
				_logger?.LogException("", e);
				return Array.Empty<byte>();
			}
		}

		/// <summary>
		/// Produces URL-safe base64 with '-' and '_' in place of '+' and '/' and with no '='
		/// padding.
		/// </summary>
		public string Base64UrlEncode(byte[] bytes)
		{
            return Microsoft.IdentityModel.Tokens.Base64UrlEncoder.Encode(bytes);
        }

		public byte[] ComputeSha256Hash(byte[] inputBytes)
		{
			using (var sha256Hash = SHA256.Create())
			{
				return sha256Hash.ComputeHash(inputBytes);
			}
		}
	}
}
