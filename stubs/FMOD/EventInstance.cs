// Stand-in for FMOD Studio: an event instance; there is no sound device, so it plays nothing and keeps its state.
namespace FMOD.Studio
{
  public enum STOP_MODE
  {
    ALLOWFADEOUT,
    IMMEDIATE
  }

  public class EventInstance
  {
    public EventInstance(string path)
    {
      Path = path;
      Volume = 1f;
    }

    public string Path { get; private set; }
    public bool Playing { get; private set; }
    public bool Paused { get; private set; }
    public float Volume { get; private set; }

    public void start()
    {
      Playing = true;
    }

    public void stop(STOP_MODE mode)
    {
      Playing = false;
    }

    public void setPaused(bool paused)
    {
      Paused = paused;
    }

    public void setVolume(float volume)
    {
      Volume = volume;
    }
  }
}
