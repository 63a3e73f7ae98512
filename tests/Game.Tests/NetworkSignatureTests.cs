using System.Collections;
using System.Security.Cryptography;
using System.Text;
using Xunit;

public class NetworkSignatureTests
{
    // The request signature is an HMAC-SHA1 over the headers sorted without regard to case,
    // keyed by app version, unix time and secret.
    [Fact]
    public void RequestSignatureSortsHeadersAndKeysByVersionTimeAndSecret()
    {
        var app = new Hashtable { ["appver"] = "1.0", ["unixtime"] = "100", ["secret"] = "s" };
        var head = new Hashtable { ["b"] = "2", ["A"] = "1" };
        var expected = System.Convert.ToBase64String(new HMACSHA1(Encoding.UTF8.GetBytes("1.0100s")).ComputeHash(Encoding.UTF8.GetBytes("A=\"1\",b=\"2\",")));
        Assert.Equal(expected, new NetworkSignature().createRequestSig(app, head));
    }
}
