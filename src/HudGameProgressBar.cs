/*
 * Room-based progress slider. Init places a marker at each boundary between rooms and resets to
 * zero, SetProgress stores the current room and fraction, and Update moves the slider toward that
 * target.
 */
using UnityEngine;

public class HudGameProgressBar : MonoBehaviour
{
    public UISlider Slider;
    public UIWidget[] RoomsBouys;

    int CurrentRoom = 0;
    float CurrentValue = 0;

    public float AnimationSpeed = 1;

    float RoomBouyOffset = 1;

    public void Init(int roomsCount)
    {
        // Each room spans this share of the slider: 4 rooms give 0.25, and zero or fewer rooms
        // fall back to 1.
        RoomBouyOffset = roomsCount > 0 ? 1f / roomsCount : 1f;

        for (int i = 0, imax = RoomsBouys.Length; i < imax; i++)
        {
            UIWidget widget = RoomsBouys[i];

            if (i < roomsCount-1)
            {
                // The slider is moved temporarily so its thumb marks where the marker goes; for 4
                // rooms, markers land at 0.25, 0.5 and 0.75.
                Slider.value = RoomBouyOffset * (i+1);
                widget.transform.position = Slider.thumb.transform.position;
                widget.gameObject.SetActive(true);
            }
            else
            {
                widget.gameObject.SetActive(false);

            }
        }

        Slider.value = 0;

        CurrentRoom = 0;
        CurrentValue = 0;
    }

    public void SetProgress(int room, float value)
    {
        CurrentValue = value;
        CurrentRoom = room;

        if (value < Mathf.Epsilon)
        {
            Slider.value = room * RoomBouyOffset + value;
        }
    }

	// Update is called once per frame
	void Update () 
    {
        float sliderVal = (CurrentRoom + CurrentValue) * RoomBouyOffset;

        float currentSliderValue = Slider.value;
        if (sliderVal != currentSliderValue)
        {
            // Rises at AnimationSpeed per second but snaps straight down when the target is lower
            // than the current value.
            Slider.value = Mathf.Clamp(currentSliderValue + Time.deltaTime * AnimationSpeed, 0, sliderVal);
        }
	}
}
