/// <summary>
/// Called by AssetBundles.LoadAsset with the loaded asset, or with null when it could not be loaded.
/// </summary>
public delegate void LoadedAssetComplete(UnityEngine.Object asset);
