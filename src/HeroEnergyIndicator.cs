using UnityEngine;
using System;

/// <summary>
/// Hero energy indicator.
/// </summary>
public class HeroEnergyIndicator : MonoBehaviour
{
    /// <summary>
    /// The energy points as label control.
    /// </summary>
    public UILabel EnergyPointsLabel;
    /// <summary>
    /// The remaining time label.
    /// </summary>
    public UILabel EnergyTimeLabel;

    protected void Start()
    {
        UpdateEnergy();
    }

    protected void Update()
    {
        UpdateEnergy();
    }

    /// <summary>
    /// Updates the energy indicator with active hero.
    /// </summary>
    private void UpdateEnergy()
    {
        if (PlayerInfo.Instance != null && PlayerInfo.ActiveHero != null)
        {
            int remainingSeconds = (int)(PlayerInfo.ActiveHero.EnergyRefreshTime - DateTime.Now).TotalSeconds;
            int currentEnergyPoints = PlayerInfo.ActiveHero.EnergyPoints;
            int maxEnergyPoints = PlayerInfo.ActiveHero.MaxEnergyPoints;
            EnergyPointsLabel.text = string.Format("{0}/{1}", currentEnergyPoints, maxEnergyPoints);
            // The countdown label is shown only while energy is below its maximum.
            EnergyTimeLabel.gameObject.SetActive(currentEnergyPoints < maxEnergyPoints);
            EnergyTimeLabel.text = string.Format("({0})", Utility.TimeToString(remainingSeconds, false));
        }
    }
}
