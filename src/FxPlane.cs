using UnityEngine;

/// <summary>
/// Плоскость для эффектов и получения хитов. Хитов нет чтобы не блочить выстрелы, а создавать фоновые эффекты
/// Можно отключить чтобы не ломать FPS
/// </summary>
public class FxPlane : MonoBehaviour
{
    // Use this for initialization
    private void Start()
    {

    }

    // Update is called once per frame
    private void Update()
    {

    }
}
