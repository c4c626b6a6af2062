/*
 * Holds a bundle's name, download URL, version number and first-download flag.
 */
using System;

public class AssetBundlesInfoDTO
{
    public string Name;
    public string DownloadURL;
    public int Version;
    public bool FirstDownload;
}
