/*
 * Loot drop animation. Play clears any earlier run, places the item 1.5 units above the start
 * point with a random launch speed, loads the item's icon prefab and shows its rarity frame.
 * FixedUpdate moves it ballistically and bounces it off the ground plane y = 0 with damping. After
 * the bounces run out, it plays the end particles, removes the icon after a delay, and once the
 * particles die it calls OnFinish and deactivates itself. Stop cancels a run without calling
 * OnFinish.
 */
using System;
using UnityEngine;

public class DropItemEffectPlayer : MonoBehaviour
{
    public GameObject ItemContainer;
    public GameObject[] RatityFrames;
    public GameObject SlotBackRoot;
    public ParticleSystem ParticlesStart;
    public ParticleSystem ParticlesEnd;
    public float MaxStartSpeed = 1f;
    public float MaxStartSpeedY = 1f;
    public float Gravity = -9.8f;
    public float BouncingAmplifier = 0.8f;
    public float MaxBouncingCount = 3;
    public float IconDisappearTimeSeconds = 1;
    public Action<DropItemEffectPlayer> OnFinish;
    private Vector3 Speed;
    private float BouncingCount;

    private float IconDisappearDelay;

    public Vector3 WorldPosition { get { return transform.position; } }

    public void Play(Vector3 startPosition, string itemId, ItemsDB.Rarity rarity)
    {
        cleanup();
        init(startPosition, itemId, rarity);
        gameObject.SetActive(true);
    }

    public void Stop()
    {
        cleanup();
        // Clearing the callback means a stopped drop never reports finishing. Play does not clear
        // it, so a callback stays in place across runs.
        OnFinish = null;
        gameObject.SetActive(false);
    }

    private void init(Vector3 startPosition, string itemId, ItemsDB.Rarity rarity)
    {
        transform.position = startPosition + new Vector3(0, 1.5f, 0);
        // The horizontal direction is a unit vector with z never negative. Example: x 0.6 gives z
        // 0.8.
        float x = UnityEngine.Random.Range(-1f,1f);
        float z = Mathf.Sqrt(1f - x*x);
        float y = UnityEngine.Random.Range(0f, MaxStartSpeedY);
        Speed = new Vector3(x, y, z);
        BouncingCount = MaxBouncingCount;
        ParticlesStart.gameObject.SetActive(true);
        ParticlesStart.Play();
        
        // UI icon
        this.removeIcon();
        var path = string.Format("Equipment/LootPrefabs/{0}", itemId);
        var itemPrefab = (GameObject)Resources.Load(path);
        // A missing prefab falls back to the Unknown icon. If that also fails, no icon, rarity
        // frame or slot back is shown, but the drop still flies.
        if (itemPrefab == null)
        {
            Debug.LogError("Missed icon prefab for item '"+itemId+"' (resource path: '"+path+"')");
            itemPrefab = (GameObject)Resources.Load("Equipment/LootPrefabs/Unknown");
            if (itemPrefab == null)
            {
                Debug.LogError("Failed to load icon prefab from '"+path+"'");
                return;
            }
        }
        GameObject icon = UnityEngine.Object.Instantiate(itemPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        // Setting transform.parent keeps the world transform, so the prefab's own local scale is
        // restored afterwards.
        Vector3 oldScale = icon.transform.localScale;
        icon.transform.parent = ItemContainer.transform;
        icon.transform.localScale = oldScale;
        icon.transform.localRotation = Quaternion.identity;
        icon.transform.localPosition = Vector3.zero;
        for (int i = 0, iLen = RatityFrames.Length; i < iLen; ++i)
        {
            // Only the frame whose index equals the rarity's integer value is active. A value
            // outside the array shows none.
            RatityFrames[i].SetActive(i == (int)rarity);
        }
        SlotBackRoot.SetActive(true);
    }

    void FixedUpdate()
    {
        // BouncingCount starts at MaxBouncingCount and drops on each ground hit. With 3, motion
        // runs through four hits.
        if(BouncingCount >= 0)
        {
            float deltaTime = Time.deltaTime;

            Vector3 currentPos = transform.position;
            Vector3 currentSpeed = Speed;
            float deltaGravity = Gravity * deltaTime;

            // y + v*dt + 0.5*g*dt*dt. Example: dt 0.02 and g -9.8 give a gravity term of about
            // -0.00196.
            float y = currentPos.y + currentSpeed.y * deltaTime + deltaGravity * deltaTime * 0.5f;
            float x = currentPos.x + currentSpeed.x * deltaTime;
            float z = currentPos.z + currentSpeed.z * deltaTime;
            Speed = Speed + Vector3.up * deltaGravity;

            // The ground is world y = 0. A hit reverses the vertical speed and damps every axis.
            // Example: vy -5 with amplifier 0.8 becomes 4.
            if(y <= 0)
            {
                y = 0;
                Speed.y *= -BouncingAmplifier;
                Speed.x *= BouncingAmplifier;
                Speed.z *= BouncingAmplifier;
                BouncingCount--;
            }
            transform.position = new Vector3(x, y, z);
            
            // Runs only on the tick the count drops below zero. Later ticks take the else branch.
            if (BouncingCount < 0)
            {
                ParticlesEnd.gameObject.SetActive(true);
                ParticlesEnd.Play();
                IconDisappearDelay = IconDisappearTimeSeconds;
            }
        }
        else
        {
        	bool forceToCleanup = false;
		    
            // The icon is removed once IconDisappearTimeSeconds have passed after the last bounce.
            // Setting -1 stops the countdown from running again.
            if (IconDisappearDelay > 0)
            {
				IconDisappearDelay -= Time.deltaTime;
                if (IconDisappearDelay <= 0)
                {
                    removeIcon();
                    IconDisappearDelay = -1;
                }
            }

            // Finishing depends only on the end particles. If they die before the icon delay runs
            // out, cleanup removes the icon early.
            if (forceToCleanup || !ParticlesEnd.IsAlive())
            {
                // The callback runs before cleanup, while the effect is still active and in place.
                if (OnFinish != null)
                    OnFinish(this);
                
                cleanup();
                gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Destroys every child of ItemContainer and hides all rarity frames and the slot back. Unity's
    /// Destroy takes effect at the end of the frame.
    /// </summary>
    void removeIcon()
    {
        foreach (Transform t in ItemContainer.transform)
        {
            if (t && t.gameObject)
                UnityEngine.Object.Destroy(t.gameObject);
        }
        for (int i = 0, iLen = RatityFrames.Length; i < iLen; ++i)
            RatityFrames[i].SetActive(false);
        SlotBackRoot.SetActive(false);
    }

    /// <summary>
    /// Clears the icon and stops and hides both particle systems, leaving motion state for init to
    /// reset.
    /// </summary>
    void cleanup()
    {
        removeIcon();

        ParticlesEnd.Stop();
        ParticlesEnd.gameObject.SetActive(false);
        ParticlesStart.Stop();
        ParticlesStart.gameObject.SetActive(false);
    }
}
