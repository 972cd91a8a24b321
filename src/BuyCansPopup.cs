/*
 * Runs the popup for buying cans with diamonds. The slider runs from 0 to 1 as a fraction of
 * cansMax. Start snaps the lowest choice to the first step above the cans already owned.
 * OnSliderChange keeps the slider at or above that step and prices only the added part. confirm
 * checks the diamond balance, then either sends the purchase to the server or shows the
 * missing-diamonds popup. The popup closes in both cases.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class BuyCansPopup : MonoBehaviour
{
    public UILabel diamondCost;
    public UISlider boostSlider;
    public GameObject minBar;
    public GameObject minGauge;
    public UILabel cansCount;
    public UILabel cansMaxCount;
    /// <summary>
    /// Owned cans divided by cansMax, set in Start and used as the baseline for pricing.
    /// </summary>
    public float currentSliderValue; //Between 0 and 1
	public float minSliderValue; //Minimum value for the slider
    public int boostedQuantity;
	/// <summary>
	/// Index of the lowest step the slider may take. It is always at least one step above the
	/// current fill.
	/// </summary>
	public int minStep; //Buy by step
	public float stepValue; //Value between 2 steps
	public int numberOfSteps = 11;
	public double cansQuantity; //can in possession
    public int cansMax; //Max number of can
    public float diamondCostForCan;
    public float currentOffset;
    public float minOffset;
    public float floatCost;
    public int cost;
    public float completion;

    /// <summary>
    /// Both offsets start as the full foreground width. Start later scales them down by the current
    /// and minimum fractions, so Awake has to run first.
    /// </summary>
    void Awake()
    {
        currentOffset = boostSlider.foreground.transform.localScale.x;
        minOffset = boostSlider.foreground.transform.localScale.x;
        
    }

    void Start()
    {
        diamondCostForCan = ShopManager.instance.getItem("koaluitem1").diamondPrice;

        //Quantity possessed
        cansQuantity = Player.instance.getItem("koaluitem1").quantity;

        //Set slider value
        currentSliderValue = (float)(cansQuantity / cansMax);

		// With 11 steps the step is 0.1, so the slider stops at 0.0, 0.1, ... 1.0.
		stepValue = 1f / (numberOfSteps-1);

		// Example: 25 of 100 cans gives 0.25, 0.25 / 0.1 = 2.5, floor 2, plus 1 gives step 3. A
		// full stock gives step 11, which the next line clamps to 10 (a value of 1.0).
		minStep = Mathf.FloorToInt( currentSliderValue / stepValue) +1;

		//Security minimum step
		minStep = Mathf.Min(numberOfSteps-1 , minStep);

		//New min value (current value of slide with min step)
		minSliderValue = (float)minStep * stepValue;

        currentOffset *= currentSliderValue;
        minOffset *= minSliderValue;

        minBar.transform.localPosition = Vector3.right*(currentOffset);
        // The small 0.0001 keeps the gauge's x scale above zero when minOffset is zero.
        minGauge.transform.localScale = new Vector3((minOffset) +.0001f, minGauge.transform.localScale.y, minGauge.transform.localScale.z);

        cansMaxCount.text = "/ " + cansMax.ToString("### ### ### ### ##0").Trim(' ');
        boostSlider.numberOfSteps = numberOfSteps;

		// The popup opens with the slider at its maximum, which means filling up completely.
		boostSlider.sliderValue = 1f;
    }

    void OnSliderChange()
    {
		//val minStep correspond to the nb of min step use
		int nbStep = Mathf.RoundToInt(boostSlider.sliderValue / stepValue);

		// Any position below the minimum step is pushed back up to it.
		if ( nbStep < minStep )
		{
			boostSlider.sliderValue = (float) minStep * stepValue;
		}

        boostedQuantity = Mathf.CeilToInt(boostSlider.sliderValue * cansMax);

        float addCompletion = boostSlider.sliderValue - currentSliderValue;

        // Only the fraction above the current stock is charged. Example: slider 0.5, current 0.25,
        // cansMax 100, price 2 gives 0.25 * 100 * 2 = 50 diamonds, and 50 boosted cans.
        floatCost = addCompletion  * cansMax * diamondCostForCan;
        cost = Mathf.CeilToInt(floatCost);

        if (diamondCost != null)
        {
            diamondCost.text = cost.ToString("### ### ### ### ##0").Trim(' ');
        }

        if (cansCount != null)
        {
            cansCount.text = boostedQuantity.ToString("### ### ### ### ##0").Trim(' ');
        }

    }

    public void confirm()
    {
        float oldCansQuantity = Player.instance.getItem("koaluitem1").quantity;

		//There is the enough diamonds?
		if ( TipPopupReceiver.instance.isEnoughResources(0, 0, cost ) )
		{
            // Requests only the difference between the target total and what is owned now.
            ServerManager.instance.sendBuyShopItem( "koaluitem1", Mathf.CeilToInt(boostedQuantity - oldCansQuantity));
        }
        else
		{
			//Display a pop up not-enough diamonds
			TipPopupReceiver.instance.displayResourceMissing ( 0, 0, cost, null, null, false);
        }

        close();

    }

    public void close()
    {
        GUIManager.instance.hideUIElement(gameObject.name, false, false);
    }

}
