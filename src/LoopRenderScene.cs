/// <summary>
/// Thin wrapper that turns the trainer background looper on and off; the looper starts disabled and
/// only runs while this is shown.
/// </summary>
public class LoopRenderScene: MonoBehaviourExt
{
    // Members definitions

    public TrainerSceneLooper SceneLooper;
	// Constructors	
    public LoopRenderScene()
    {
    }
    
	//Methods
	//Awake is only called if the script instance is enabled.
    protected void Awake()
    {
        // Only touches the looper when it is assigned; Show and Hide do not check again.
        if (this.CheckProperty(this.SceneLooper, "SceneLooper"))
        {
            this.SceneLooper.Disable = true;
        }
    }
    
    public void Show()
    {
        this.SceneLooper.Disable = false;
    }
    
    public void Hide()
    {
        this.SceneLooper.Disable = true;
    }
}
