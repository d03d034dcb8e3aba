/*
 * Holds the horsefly's effects and adds the sting projectile to the cache on Awake. A counter
 * keeps the blood-heal object active while at least one caller has started it and not yet stopped
 * it.
 */
using UnityEngine;

public class HorseflyEffects: BaseEffectsHolder {
    public HorseFlyStingEffect Sting;
    public GameObject[] Electrics;
    public GameObject BloodHeal;
    public GameObject InRageIndicator;

    protected override void Awake()
    {
        base.Awake();
        Sting.AddToCache();
    }

    /// <summary>
    /// Counts PlayBloodHeal calls not yet matched by StopBloodHeal. The object turns on only at 0→1
    /// and off only at 1→0, so overlapping drains keep it visible.
    /// </summary>
    int BloodHealCount;
    public void PlayBloodHeal()
    {
        if (BloodHealCount == 0)
        {
            BloodHeal.SetActive(true);
        }
        ++BloodHealCount;
    }
    
    public void StopBloodHeal()
    {
        --BloodHealCount;
        if (BloodHealCount == 0)
        {
            BloodHeal.SetActive(false);
        }
    }
}
