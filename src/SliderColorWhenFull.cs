using UnityEngine;

public class SliderColorWhenFull : MonoBehaviour {

    public Color fullColor;

    public UISprite sprite;
    UISlider slider;
    public Color defaultColor;

	// Use this for initialization
	void Start () {
	    slider = GetComponent<UISlider>();
        // Keeps the starting colour so it can be restored when the slider drops below full.
        defaultColor = sprite.color;
	}
	
	// Update is called once per frame
	void Update () {
        if(slider.sliderValue == 1)
            sprite.color = fullColor;
        else
            sprite.color = defaultColor;
	}
}
