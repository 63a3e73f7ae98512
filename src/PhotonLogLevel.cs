/// <summary>
/// Log verbosity, where ErrorsOnly is 0, so default(PhotonLogLevel) means errors only.
/// </summary>
public enum PhotonLogLevel
{
    Informational = 1,
    Full = 2,
    ErrorsOnly = 0
}
