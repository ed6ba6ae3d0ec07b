/*
 * A pooled catch-progress bar that shows a price and a percentage; FishBase fills it until its
 * value reaches 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class FishSlider : PoolObject
{
    [SerializeField]
    private Text TextGold;
    [SerializeField]
    private Text TextSlider;
    [SerializeField]
    private Slider Slider;

    public override void OnInit()
    {
        Slider.value = 0;
        TextSlider.text = "0%";
    }

    public void ResetValue()
    {
        Slider.value = 0;
        TextSlider.text = "0%";
    }

    public bool AddValue(float value)
    {
        Slider.value += value;
        // The percent is floored, so 0.456 shows 45%; the return value tells the caller the bar is
        // full.
        TextSlider.text = $"{Mathf.Floor(Slider.value * 100)}%";
        return Slider.value >= 1;
    }

    public void SetGold(float gold)
    {
        TextGold.text = gold.ToString();
    }
}
