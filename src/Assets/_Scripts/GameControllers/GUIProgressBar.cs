using UnityEngine;

// A bar of the battle GUI (hp, paint): the filled part, its colour, and the value labels.
public class GUIProgressBar : MonoBehaviour {
	public UISlider bar;
	public UISprite barSprite;		// the filled part, coloured by SetColor
	public UILabel label;			// the current value
	public UILabel maxLabel;		// the maximum value
	public Animation anim;			// shakes the bar

	public void SetMinLabelVal( int val ) { label.text = val.ToString(); }
	public void SetMaxLabelVal( int val ) { maxLabel.text = val.ToString(); }
	public void UpdateDisplay( float fraction ) { bar.sliderValue = Mathf.Clamp( fraction, 0.0f, 1.0f ); }
	public void SetColor( Color col ) { barSprite.color = col; }
}
