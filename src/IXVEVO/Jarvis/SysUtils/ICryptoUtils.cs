namespace IXVEVO.Jarvis.SysUtils
{
    public interface ICryptoUtils
    {
        /// <summary>
        /// The value of a claim in a JWT; with validateCert, only when the token's certificate
        /// chains to a registered root and its signature holds.
        /// </summary>
        string GetClaimFromJwt(string jwt, string claimName, bool validateCert = true);

        byte[] Encrypt(string pemText, byte[] data);

        byte[] GenerateSecureRandomBytes(uint numBytes);

        string Base64UrlEncode(byte[] bytes);

        byte[] ComputeSha256Hash(byte[] inputBytes);
    }
}
