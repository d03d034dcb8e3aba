/*
 * Scrolls two background parts to the left at Speed local units per second and sends each one back
 * to Part2's start position once it passes endX. Disable turns the whole GameObject off or on.
 */
using UnityEngine;

public class TrainerSceneLooper: MonoBehaviourExt
{
    // Members definitions

    public GameObject Part1;
    
    public GameObject Part2;
    
    public float Speed = 1.0f;
    
    private Vector3 part1StartPosition;
    
    private Vector3 part2StartPosition;
    
    private float endX;
    
    private bool disable = false;
	
	// Properties

    public bool Disable
    {
        get { return this.disable; }
        set
        {
            // Setting the same value returns early, so the GameObject is not toggled again.
            if (this.Disable == value)
            {
                return;
            }
            this.disable = value;
            base.gameObject.SetActive(!this.disable);
        }
    }
    
    //Methods
    protected void Awake()
    {
        if (this.CheckProperty(this.Part1, "Part1"))
        {
            this.part1StartPosition = this.Part1.transform.localPosition;
        }
        
        if (this.CheckProperty(this.Part2, "Part2"))
        {
            this.part2StartPosition = this.Part2.transform.localPosition;
        }
        
        // Example: Part1 at x 0 and Part2 at x 10 give an endX of -10.
        this.endX = this.part1StartPosition.x - this.part2StartPosition.x;
    }
    
    protected void Update()
    {
        if (this.Disable)
        {
            return;
        }
        
        this.MovePart(Part1);
        this.MovePart(Part2);
    }
    
    private void MovePart( GameObject part )
    {
        Vector3 p = part.transform.localPosition;
        // Multiplying by Time.deltaTime makes the scroll speed independent of the frame rate.
        part.transform.localPosition = new Vector3(p.x - this.Speed * Time.deltaTime, p.y, p.z);
        if (part.transform.localPosition.x < this.endX)
        {
            // Both parts wrap to Part2's start position.
            part.transform.localPosition = this.part2StartPosition;
        }
    }
}
