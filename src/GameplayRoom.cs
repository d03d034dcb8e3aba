/*
 * Controls the hand-off from one room to the next. Awake turns the NavMesh area names into bit
 * masks and disables the component. Prepare opens the bridge and room areas to the player and
 * henchmen, makes the camera collider a trigger, shows the move-on indicator and swaps in a
 * narrower camera rest rectangle. Update then waits for the heroes to enter the room and the
 * camera to pass it, and calls GameLoader.Game.ActivateNewRoom. Activate restricts walking to the
 * room area and restores the rectangle saved by Prepare, so Prepare must run first.
 */
using UnityEngine;

public class GameplayRoom : MonoBehaviour
{
    public int RoomIndex = 0;
    public string BridgeLayerName;
    public string RoomLayerName;
    public int BridgeLayer { get; private set; }
    public int RoomLayer { get; private set; }

    public BoxCollider CameraCollider;
    public BoxCollider RoomTrigger;
    public Transform RoomCenter;

    public EnemySpawnController EnemySpawner { get; private set; }

    public void InitializeWaves()
    {
        EnemySpawner.InitializeWaves(RoomIndex);
    }

    public bool HasWaves
    {
        get
        {
            return EnemySpawner.WavesCounts > 0;
        }
    }

    /// <summary>
    /// Camera rest rectangle saved by Prepare and put back by Activate.
    /// </summary>
    protected Rect CamRect;

    public void Prepare()
    {
        enabled = true;
        CameraCollider.isTrigger = true;
        GameLoader.Game.SpawnedPlayer.AddWalkableLayers(BridgeLayer);
        GameLoader.Game.SpawnedPlayer.AddWalkableLayers(RoomLayer);
        foreach (var henchman in GameLoader.Game.spawnedHenchmen)
        {
            henchman.AddWalkableLayers(BridgeLayer);
            henchman.AddWalkableLayers(RoomLayer);
        }
        GameLoader.Game.UI.HUD.ShowMoveNextRoomIndicator(true);
        CamRect  =  SceneCameraController.Instance.RestScreenSpace;
        SceneCameraController.Instance.RestScreenSpace = new Rect(0.15f, 0, 0.1f, 1);
    }

    public void Activate()
    {
        enabled = false;
        CameraCollider.isTrigger = false;
        GameLoader.Game.SpawnedPlayer.SetWalkableLayers(RoomLayer);
        foreach (var henchman in GameLoader.Game.spawnedHenchmen)
        {
            henchman.SetWalkableLayers(RoomLayer);
        }
        GameLoader.Game.UI.HUD.ShowMoveNextRoomIndicator(false);
        SceneCameraController.Instance.RestScreenSpace = CamRect;
    }

    protected void Awake()
    {
        if (BridgeLayerName != null)
        {
            // Each mask holds one bit per NavMesh area index, ready for the heroes' walkable-layer
            // calls.
            BridgeLayer = 1 << NavMesh.GetAreaFromName(BridgeLayerName);
        }
        RoomLayer = 1 << NavMesh.GetAreaFromName(RoomLayerName);
        EnemySpawner = GetComponent<EnemySpawnController>();
        // Update stays off until Prepare enables it.
        enabled = false;
    }

    protected void Update()
    {
        if (GameLoader.Game && GameLoader.Game.IsGameInProgress)
        {

            //if any heroes not in trigger, skip
            if (!RoomTrigger.bounds.Contains(GameLoader.Game.SpawnedPlayer.Position))
            {
                return;
            }

            foreach (BaseHeroController hench in GameLoader.Game.spawnedHenchmen)
            {
                if (!hench.IsDead())
                {
                    if (!RoomTrigger.bounds.Contains(hench.Position))
                    {
                        return;
                    }
                }
            }

            //if not in left side of the camera, skip
            if (!CameraCollider.bounds.Intersects(SceneCameraController.Instance.GetComponent<Collider>().bounds))
            {
                if (CameraCollider.bounds.center.x < SceneCameraController.Instance.GetComponent<Collider>().bounds.center.x)
                {
                    enabled = false;
                    GameLoader.Game.ActivateNewRoom();
                }
            }
        }
    }
}
