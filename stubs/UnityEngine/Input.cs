// Stand-in for the Unity engine: Input, set by the host for one frame at a time.
using System.Collections.Generic;

namespace UnityEngine
{
  public enum KeyCode
  {
    None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Asterisk = 42,
    Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
    A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
    UpArrow = 273, DownArrow, RightArrow, LeftArrow,
    F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
  }

  public class Gyroscope
  {
    public bool enabled { get; set; }
    public Vector3 gravity { get; internal set; }
  }

  public static class Input
  {
    private static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
    private static readonly HashSet<int> ButtonsDown = new HashSet<int>();
    private static readonly HashSet<int> ButtonsHeld = new HashSet<int>();
    private static readonly HashSet<int> ButtonsUp = new HashSet<int>();

    public static Vector3 mousePosition { get; set; }

    public static Gyroscope gyro { get; } = new Gyroscope();

    /// <summary>Host: key K goes down in the coming frame.</summary>
    public static void PressKey(KeyCode key)
    {
      KeysDown.Add(key);
    }

    /// <summary>Host: mouse button goes down in the coming frame at the given screen position.</summary>
    public static void PressMouse(int button, Vector3 position)
    {
      mousePosition = position;
      ButtonsDown.Add(button);
      ButtonsHeld.Add(button);
    }

    /// <summary>Host: mouse button goes up in the coming frame.</summary>
    public static void ReleaseMouse(int button)
    {
      ButtonsHeld.Remove(button);
      ButtonsUp.Add(button);
    }

    public static bool GetKeyDown(KeyCode key)
    {
      return KeysDown.Contains(key);
    }

    public static bool GetMouseButtonDown(int button)
    {
      return ButtonsDown.Contains(button);
    }

    public static bool GetMouseButton(int button)
    {
      return ButtonsHeld.Contains(button);
    }

    public static bool GetMouseButtonUp(int button)
    {
      return ButtonsUp.Contains(button);
    }

    internal static void EndFrame()
    {
      KeysDown.Clear();
      ButtonsDown.Clear();
      ButtonsUp.Clear();
    }
  }
}
