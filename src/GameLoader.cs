/*
 * Boot-scene loader that lowers quality on weak devices, shows a progress bar and loads the Map
 * scene asynchronously once the navigation bar is hidden. LoadMap holds scene activation while it
 * blanks the main camera and applies a minimum resolution. Update copies the loader's progress
 * into the bar. DownloadObb polls for the main expansion file, loads it through the WWW cache and
 * then starts the same loading path.
 */
using System.Collections;
using UnityEngine;

public class GameLoader : MonoBehaviour
{
    private enum ProcessType
    {
        None,
        ExternalStorageNotFound,
        FetchingObb,
        CachingObb,
        LoadingLevel
    }

    private ProcessType _currentProcessType;
    private string _expPath;
    private AsyncOperation _levelLoader;

    public UIProgressBar LoadProgress;

    private int _newWidth;
    private int _newHeight;

    private void Awake()
    {
        int memSize = SystemInfo.systemMemorySize;
        int cpuCoresCount = SystemInfo.processorCount;

        // Devices with under 700 MB of system memory or fewer than two cores drop to quality level
        // 2, with expensive changes applied.
        if ((memSize < 700) || (cpuCoresCount < 2))
        {
            QualitySettings.SetQualityLevel(2, true);
        }
    }

    private void Start()
    {
        HideProgress();
        StartGame();
    }

    private void FetchObb()
    {
        _expPath = GooglePlayDownloader.GetExpansionFilePath();
        if (_expPath == null)
        {
            _currentProcessType = ProcessType.ExternalStorageNotFound;
            return;
        }

        string mainPath = GooglePlayDownloader.GetMainOBBPath(_expPath);
        if (mainPath == null)
        {
            _currentProcessType = ProcessType.FetchingObb;
            GooglePlayDownloader.FetchOBB();
        }

        StartCoroutine(DownloadObb());
    }

    private void StartGame()
    {
        ShowProgress();
        _currentProcessType = ProcessType.LoadingLevel;
        // Loading starts only in the callback, after the navigation bar has been hidden.
        ImmersiveModeEnabler.Instance.HideNavigationBar(() => StartCoroutine(LoadMap()));
    }

    private IEnumerator LoadMap()
    {
        _levelLoader = Application.LoadLevelAsync("Map");
        // Activation is held so the scene does not switch before the camera and resolution steps
        // below finish. While it is held, Unity reports progress only up to 0.9.
        _levelLoader.allowSceneActivation = false;
        int normalCullingMask = Camera.main.cullingMask;
        // A culling mask of 0 makes the main camera draw no layers during the resolution change;
        // the saved mask comes back two frames after it.
        Camera.main.cullingMask = 0;

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        InGameData.SetMinResoulution(out _newWidth, out _newHeight);

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        Camera.main.cullingMask = normalCullingMask;

         _levelLoader.allowSceneActivation = true;
        yield return _levelLoader;
    }

    private IEnumerator DownloadObb()
    {
        _currentProcessType = ProcessType.CachingObb;
        string mainPath;

        do
        {
            // Checks every half second until the main expansion file path becomes available.
            yield return new WaitForSeconds(0.5f);
            mainPath = GooglePlayDownloader.GetMainOBBPath(_expPath);
        } while (mainPath == null);

        string uri = "file://" + mainPath;
        WWW www = WWW.LoadFromCacheOrDownload(uri, 0);
        yield return www;

        StartGame();
    }

    private void Update()
    {
        UpdateLoadProgress();
    }

    private void HideProgress()
    {
        if (LoadProgress == null)
        {
            return;
        }

        NGUITools.SetActive(LoadProgress.gameObject, false);
    }

    private void ShowProgress()
    {
        if (LoadProgress == null)
        {
            return;
        }

        NGUITools.SetActive(LoadProgress.gameObject, true);
    }

    private void UpdateLoadProgress()
    {
        // Progress is only copied once loading has started and a bar is assigned.
        if ((LoadProgress == null) || (_levelLoader == null))
        {
            return;
        }

        LoadProgress.value = _levelLoader.progress;
    }
}
