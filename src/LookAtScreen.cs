using UnityEngine;

/// <summary>
/// Скрипт для всегда смотрящего в камеру объекта.
/// </summary>
public class LookAtScreen : MonoBehaviourExt
{
    /// <summary>
    /// Must be assigned from outside; with none set, the rotation is left as it is.
    /// </summary>
    public Camera Camera;

    protected void Update()
    {
        if (Camera != null)
        {
            transform.LookAt(Camera.transform);
        }
    }
}
