// Stand-in for NGUI: NGUITools and NGUIMath (the helpers the scripts call; no sound is played).
using UnityEngine;

public static class NGUITools
{
    public static Vector2 screenSize
    {
        get { return new Vector2(Screen.width, Screen.height); }
    }

    /// <summary>The camera of the first enabled UICamera, or null: each sends events to every layer.</summary>
    public static Camera FindCameraForLayer(int layer)
    {
        foreach (var uiCamera in Object.FindObjectsOfType<UICamera>())
            if (uiCamera.enabled)
            {
                var cam = uiCamera.GetComponent<Camera>();
                if (cam != null) return cam;
            }
        return null;
    }

    /// <summary>The first T on the object or one of its parents.</summary>
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        if (go == null) return null;
        for (var t = go.transform; t != null; t = t.parent)
        {
            var c = t.GetComponent<T>();
            if (c != null) return c;
        }
        return null;
    }

    /// <summary>A copy of the prefab under the parent, at the parent's origin, on the parent's layer.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        var go = (GameObject)Object.Instantiate(prefab);
        if (parent != null)
        {
            go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    /// <summary>A random integer from min to max, both included.</summary>
    public static int RandomRange(int min, int max)
    {
        if (min == max) return min;
        return Random.Range(min, max + 1);
    }

    /// <summary>Would play the clip for the UI; nothing is heard here, so it returns no source.</summary>
    public static AudioSource PlaySound(AudioClip clip)
    {
        return null;
    }
}

public static class NGUIMath
{
    /// <summary>Slows the velocity down by the strength per second, frame-rate independently.</summary>
    public static void SpringDampen(ref Vector3 velocity, float strength, float deltaTime)
    {
        velocity *= Mathf.Exp(-strength * deltaTime);
    }
}
