using UnityEngine;

using ParticlePlayground;

/// <summary>
/// Holds brush settings only. The component declares no Unity callbacks.
/// </summary>
public class PlaygroundBrushPresetC : MonoBehaviour
{
    public string presetName = "Brush"; //Name of this preset
    //Settings
    public Texture2D texture; //Brush texture
    public BRUSHDETAILC detail; //Painted density
								//Particle preset
    public float scale = 1f; //Particle size
    public float distance = 10000f; //Distance a stroke can reach
    /// <summary>
    /// A smaller spacing places more stamps along a stroke of the same length.
    /// </summary>
    public float spacing = 0.1f; //The amount of space between each stamp
    public bool exceedMaxStopsPaint = false; //Should exceeding the max amount of particles stop the stroke
}
