using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays effects from prefabs and pools the players: a finished effect is switched off and handed
/// out again for the next play of the same effect name. The battle scene holds one instance, which
/// gives the common effects.
/// </summary>
public class EffectsManager : MonoBehaviour
{
    public static EffectsManager Instance { get; private set; }

    public CommonEffectsHolder CommonEffects;

    private static readonly Dictionary<string, EffectPlayerBase> Prefabs = new Dictionary<string, EffectPlayerBase>();
    private static readonly Dictionary<string, Stack<EffectPlayerBase>> FreePlayers = new Dictionary<string, Stack<EffectPlayerBase>>();
    private static readonly HashSet<EffectPlayerBase> FreeSet = new HashSet<EffectPlayerBase>();

    protected void Awake()
    {
        Instance = this;
        if (!CommonEffects)
            CommonEffects = GetComponent<CommonEffectsHolder>();
    }

    protected void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    /// <summary>
    /// Registers a prefab under its effect name; the first prefab of a name is kept.
    /// </summary>
    public static void AddEffectPrefab(EffectPlayerBase prefab)
    {
        if (!prefab)
        {
            Debug.LogError("EffectsManager.AddEffectPrefab: prefab is null!");
            return;
        }
        if (!Prefabs.ContainsKey(prefab.EffectName))
        {
            Prefabs.Add(prefab.EffectName, prefab);
        }
    }

    public static EffectPlayerBase PlayEffect(EffectPlayerBase prefab, Vector3 position, EffectPlayerBase.EffectParamsBase prms = null)
    {
        if (!prefab)
        {
            Debug.LogError("EffectsManager.PlayEffect: prefab is null!");
            return null;
        }
        AddEffectPrefab(prefab);
        return PlayEffect(prefab.EffectName, position, prms);
    }

    /// <summary>
    /// Null, with an error, for a name no prefab was registered under.
    /// </summary>
    public static EffectPlayerBase PlayEffect(string effectName, Vector3 position, EffectPlayerBase.EffectParamsBase prms = null)
    {
        EffectPlayerBase prefab;
        if (effectName == null || !Prefabs.TryGetValue(effectName, out prefab) || !prefab)
        {
            Debug.LogError("EffectsManager.PlayEffect: unknown effect '" + effectName + "'!");
            return null;
        }

        var player = TakeFreePlayer(effectName);
        if (player)
        {
            player.transform.position = position;
            player.transform.rotation = prefab.transform.rotation;
            player.transform.localScale = prefab.transform.localScale;
            player.gameObject.SetActive(true);
        }
        else
        {
            player = (EffectPlayerBase)Instantiate(prefab, position, prefab.transform.rotation);
        }

        player.Initialize(prms);
        return player;
    }

    /// <summary>
    /// Switches a finished effect off and keeps it for reuse; freeing one twice keeps it once.
    /// </summary>
    public static void FreeEffectPlayer(EffectPlayerBase player)
    {
        if (!player || FreeSet.Contains(player))
            return;

        player.StopAllCoroutines();
        player.transform.parent = null;
        player.gameObject.SetActive(false);

        Stack<EffectPlayerBase> free;
        if (!FreePlayers.TryGetValue(player.EffectName, out free))
        {
            free = new Stack<EffectPlayerBase>();
            FreePlayers.Add(player.EffectName, free);
        }
        free.Push(player);
        FreeSet.Add(player);
    }

    /// <summary>
    /// Forgets every prefab and destroys the pooled players, e.g. when the battle is left.
    /// </summary>
    public static void ClearAllCache()
    {
        foreach (var player in FreeSet)
        {
            if (player)
                Destroy(player.gameObject);
        }
        FreeSet.Clear();
        FreePlayers.Clear();
        Prefabs.Clear();
    }

    private static EffectPlayerBase TakeFreePlayer(string effectName)
    {
        Stack<EffectPlayerBase> free;
        if (!FreePlayers.TryGetValue(effectName, out free))
            return null;

        while (free.Count > 0)
        {
            var player = free.Pop();
            FreeSet.Remove(player);
            // Players destroyed with their scene are dropped.
            if (player)
                return player;
        }
        return null;
    }
}
