// Stand-in for the Google Play expansion-file downloader: there is no external storage or expansion file here.
using UnityEngine;

public static class GooglePlayDownloader
{
  public static string GetExpansionFilePath()
  {
    return null;
  }

  public static string GetMainOBBPath(string expansionFilePath)
  {
    return null;
  }

  public static void FetchOBB()
  {
    Debug.Log("[Downloader] no expansion file to fetch");
  }
}
