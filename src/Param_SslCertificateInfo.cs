/*
 * JsonParamBase subclass holding a certificate hash, two dates and an issuer, all as strings.
 */
using UnityEngine;

public class Param_SslCertificateInfo : JsonParamBase
{
	public string CertHash;
	public string EffectiveDate;
	public string ExpirationDate;
	public string Issuer;
}
