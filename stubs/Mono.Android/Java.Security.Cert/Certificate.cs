// Stand-in for the Android platform (Mono.Android): certificates as the web view reports them.
// A test makes one by deriving from X509Certificate and returning its encoded bytes.
namespace Java.Security.Cert
{
    public abstract class Certificate : Java.Lang.Object
    {
        /// <exception cref="CertificateEncodingException">when the certificate cannot be encoded</exception>
        public abstract byte[] GetEncoded();
    }

    public abstract class X509Certificate : Certificate
    {
    }

    public class CertificateEncodingException : Java.Lang.Throwable
    {
        public CertificateEncodingException(string message) : base(message)
        {
        }
    }
}
