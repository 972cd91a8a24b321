/*
 * Tests for several UI widgets: a lifebar with a lagging damage trail, level stars, a slider that
 * recolours when full, buttons that call a target by message name, and chart bars. Each test
 * creates GameObjects by hand, fills the component's public fields, and activates the object where
 * needed. It then drives the component by direct calls, sent messages or EngineLoop time steps and
 * asserts on what is visible. NewBar builds the chart-bar fixture that the last two tests share.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WidgetsTests : Scene
{
	static Slider NewSlider(string name, float value) {
		var slider = new GameObject(name).AddComponent<Slider>();
		slider.value = value;
		return slider;
	}

	[Fact]
	public void LifebarDamageTrailCatchesUpOverFrames() {
		GameObject go;
		// The drop from 1 to 0.95 is 0.05, below minDamageForDamageBar (0.1), so the trail is
		// expected to snap at once. The later drop to 0.5 is 0.45, so the trail should lag: at 0.4
		// s it still sits at 0.95 because timeBetweenDecrease (0.5 s) has not passed. At 0.7 s it
		// has moved partway, and by 1.2 s it has reached 0.5.
		var bar = Build<LifebarController>("Lifebar", out go);
		bar.lifebar = NewSlider("life", 1f);
		bar.damageBar = NewSlider("damage", 1f);
		bar.minDamageForDamageBar = 0.1f;
		bar.timeBetweenDecrease = 0.5f;
		bar.speedDecrease = 1f;
		go.SetActive(true);

		bar.updateLifeBar(0.95f);
		Assert.Equal(0.95f, bar.damageBar.value);

		bar.updateLifeBar(0.5f);
		EngineLoop.Seconds(0.4f);
		Assert.Equal(0.95f, bar.damageBar.value);
		EngineLoop.Seconds(0.3f);
		Assert.InRange(bar.damageBar.value, 0.6f, 0.94f);
		EngineLoop.Seconds(0.5f);
		Assert.Equal(0.5f, bar.damageBar.value);

		// Passing true is expected to skip the delay and move the trail straight to 0.2.
		bar.updateLifeBar(0.2f, true);
		Assert.Equal(0.2f, bar.damageBar.value);
	}

	[Fact]
	public void StarsLightFromTheStart() {
		var stars = new GameObject("Stars").AddComponent<LevelStarController>();
		stars.starOff = new Renderer[3];
		stars.star = new Renderer[3];
		for (int i = 0; i < 3; i++) {
			stars.starOff[i] = new GameObject("off" + i).AddComponent<Renderer>();
			stars.star[i] = new GameObject("on" + i).AddComponent<Renderer>();
		}
		// With 2 stars, the first two lit renderers should be on and their off renderers hidden,
		// and the third star the reverse.
		stars.activeStars(2);
		Assert.Equal(new[] { true, true, false }, System.Array.ConvertAll(stars.star, r => r.enabled));
		Assert.Equal(new[] { false, false, true }, System.Array.ConvertAll(stars.starOff, r => r.enabled));
	}

	[Fact]
	public void SliderTakesItsColourWhenFull() {
		GameObject go;
		// The sprite starts blue so the test can check that the original colour comes back once
		// the slider is no longer full.
		var full = Build<SliderColorWhenFull>("Gauge", out go);
		UISlider slider = go.AddComponent<UISlider>();
		full.sprite = go.AddComponent<UISprite>();
		full.sprite.color = Color.blue;
		full.fullColor = Color.green;
		go.SetActive(true);

		slider.sliderValue = 1f;
		EngineLoop.Frame();
		Assert.Equal(Color.green, full.sprite.color);
		slider.sliderValue = 0.5f;
		EngineLoop.Frame();
		Assert.Equal(Color.blue, full.sprite.color);
	}

	/// <summary>
	/// Records which message arrived. SendMessage reaches these methods by name even though they
	/// are private.
	/// </summary>
	class Receiver : MonoBehaviour
	{
		public string got;

		void open() {
			got = "open";
		}

		void openWith(string value) {
			got = "openWith " + value;
		}
	}

	[Fact]
	public void ButtonsCallTheirTargetByName() {
		var receiver = new GameObject("Popup").AddComponent<Receiver>();
		var button = new GameObject("Button").AddComponent<ButtonMessageParam>();
		button.target = receiver.gameObject;
		button.methodToCall = "open";
		// With no paramToSend set, the named method is expected to be called without an argument.
		button.SendMessage("OnClick");
		Assert.Equal("open", receiver.got);

		button.methodToCall = "openWith";
		button.paramToSend = "shop";
		button.SendMessage("OnClick");
		Assert.Equal("openWith shop", receiver.got);

		var close = new GameObject("Close").AddComponent<CloseCallback>();
		close.target = receiver.gameObject;
		close.callback = "open";
		// Cleared first, so the assert can only pass if onClose really called the method again.
		receiver.got = null;
		close.onClose();
		Assert.Equal("open", receiver.got);
	}

	// A bar prefab: a point holding a hidden value template, as the chart's prefab holds it.
	static AnalyticsGraphicPoint NewBar() {
		GameObject barGo;
		var bar = Build<AnalyticsGraphicPoint>("Bar", out barGo);
		bar.points = new GameObject("Points");
		bar.points.transform.SetParent(barGo.transform);
		bar.higherSymbol = new GameObject("Higher");
		bar.higherSymbol.SetActive(false);
		bar.higherSymbols = new[] { bar.higherSymbol };
		// Half-alpha black, so the overflow test can check that recolouring keeps the alpha.
		bar.higherSymbol.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0.5f);

		GameObject template = new GameObject("Value");
		// The template stays inactive under the bar, and setValues is expected to draw an active
		// copy of it under points.
		template.SetActive(false);
		template.transform.SetParent(barGo.transform);
		var value = template.AddComponent<AnalyticsGraphicPointValue>();
		template.AddComponent<LayoutElement>();
		value.foreground = new GameObject("Fg").AddComponent<Image>();
		value.foreground.transform.SetParent(template.transform);
		value.note = new GameObject("Note");
		value.note.transform.SetParent(template.transform);
		value.textXLabel = value.note.AddComponent<Text>();
		value.textYLabel = new GameObject("Y").AddComponent<Text>();
		value.textX3DLabel = new GameObject("X3D").AddComponent<Text>();
		value.textY3DLabel = new GameObject("Y3D").AddComponent<Text>();
		foreach (Text t in new[] { value.textYLabel, value.textX3DLabel, value.textY3DLabel }) {
			t.transform.SetParent(value.note.transform);
		}
		bar.pointValue = template;
		barGo.SetActive(true);
		return bar;
	}

	[Fact]
	public void BarDrawsItsValueInThePaletteColour() {
		AnalyticsGraphicPoint bar = NewBar();
		// A 0.75 value on a 200-high bar should give a foreground 150 high (0.75 × 200), with the
		// note placed at 220, above it. The colour should be halfway between yellow and green.
		bar.setValues(0.75f, 200f, "Mon", "42", "Day", "Users");

		Assert.Equal(1, bar.points.transform.childCount);
		GameObject drawn = bar.points.transform.GetChild(0).gameObject;
		Assert.True(drawn.activeSelf);
		var value = drawn.GetComponent<AnalyticsGraphicPointValue>();
		Assert.NotSame(bar.pointValue.GetComponent<AnalyticsGraphicPointValue>(), value);
		Assert.True(value.foreground.transform.IsChildOf(drawn.transform));
		Assert.Equal(Color.Lerp(Color.yellow, Color.green, 0.5f), value.foreground.color);
		Assert.Equal(200f, drawn.GetComponent<LayoutElement>().preferredHeight);
		Assert.Equal(new Vector2(0f, 150f), value.foreground.rectTransform.sizeDelta);
		Assert.Equal(new Vector2(0f, 220f), value.note.GetComponent<RectTransform>().anchoredPosition);
		Assert.Equal(("Day : Mon", "Users: 42"), (value.textXLabel.text, value.textYLabel.text));
		Assert.False(bar.higherSymbol.activeSelf);
		// The template's label stays empty, which shows that the drawn copy was edited and not the
		// template.
		Assert.Equal(string.Empty, bar.pointValue.GetComponent<AnalyticsGraphicPointValue>().textXLabel.text);
	}

	[Fact]
	public void BarPastTheTopShowsTheOverflowMarkKeepingItsAlpha() {
		AnalyticsGraphicPoint bar = NewBar();
		// A value of -1.5 is out of range, so the overflow mark should show and turn red while
		// keeping its 0.5 alpha.
		bar.setValues(-1.5f, 100f, "x", "y");
		Assert.True(bar.higherSymbol.activeSelf);
		Assert.Equal(new Color(1f, 0f, 0f, 0.5f), bar.higherSymbol.GetComponent<Image>().color);

		bar.AddNew3DPoint(0.2f, 0.5f, 100f, Color.blue, "x", "y", false, "z", "7");
		var first = bar.points.transform.GetChild(0).GetComponent<AnalyticsGraphicPointValue>();
		Assert.Equal(("Z : z", "Count : 7"), (first.textX3DLabel.text, first.textY3DLabel.text));
		// The preferred height is 0.2 × 100 = 20.
		Assert.Equal(20f, first.GetComponent<LayoutElement>().preferredHeight);
	}
}
