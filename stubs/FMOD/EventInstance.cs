// Stand-in for FMOD Studio: an event instance; there is no sound device, so it plays nothing.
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
    }

    public void start()
    {
    }

    public void stop(STOP_MODE mode)
    {
    }

    public void setPaused(bool paused)
    {
    }

    public void setVolume(float volume)
    {
    }
  }
}
