/*
 * Carries one downloadable asset bundle's name, minimum version, URL, size and MD5 hash, and
 * derives Name from BundleName.
 */
using System.Collections.Generic;

public class AssetBundleDTO
{
    public string BundleName { get; set; }
    public string MinimumVersion { get; set; }
    public string Name
    {
        get
        {
            // Drops the last eight characters of BundleName; for example, a twenty-character
            // BundleName gives its first twelve.
            return BundleName.Remove(BundleName.Length - 8, 8);
        }
    }
    public string URL { get; set; }
    public int Filesize { get; set; }
    public string MD5Hash { get; set; }
}
